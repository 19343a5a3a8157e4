/*
 * Runs the start page: it shows the assembly version in the footer, can show a message passed in
 * by the caller, and sends the two job buttons to the new-job flow or the saved-job picker. The
 * modal and other shared controls belong to the main window. They are fetched once for the type
 * through static fields, not once per page. The hover handlers swap paired images that sit on top
 * of each other.
 */
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;

namespace ELDALIA.CYTARIX.Batch.Configuration
{
    /// <summary>
    /// Interaction logic for mainmenu.xaml
    /// </summary>
    public partial class MainMenu : Page
    {

        /// <summary>
        /// Depends on Application.Current.MainWindow already being the loaded MainWindow.
        /// MainWindow's constructor creates its first MainMenu only after its own
        /// InitializeComponent, so the named controls below exist by then.
        /// </summary>
        static MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;
        private static MessagePassThrough MessagePass = mainWin.MsgPass;

        /// <summary>
        /// A null msg shows nothing. Otherwise success picks a success toaster over an error modal,
        /// so a caller can return here and report how the previous step ended.
        /// </summary>
        public MainMenu(string msg = null, bool success = false)
        {
            InitializeComponent();
            var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            footerVersion.Text = $"v. {version}";
            if(msg != null)
            {
                if (success)
                    Modal.Show(Modals.SuccessToaster(msg));
                else
                    Modal.Show(Modals.Error(msg));
            }
        }

        #region Mouse Events

        #region First Row

        private void BtnExecuteNew_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hides the idle image and shows the highlighted one; MouseLeave does the reverse so
            // exactly one is visible.
            New_MouseOff.Visibility = System.Windows.Visibility.Hidden;
            New_MouseOn.Visibility = System.Windows.Visibility.Visible;
        }

        private void BtnExecuteNew_MouseLeave(object sender, MouseEventArgs e)
        {
            New_MouseOff.Visibility = System.Windows.Visibility.Visible;
            New_MouseOn.Visibility = System.Windows.Visibility.Hidden;
        }

        private void BtnExecuteSaved_MouseEnter(object sender, MouseEventArgs e)
        {
            // Uses the same paired-image swap as the new-job button, with the images for the
            // saved-job button.
            Existing_MouseOff.Visibility = System.Windows.Visibility.Hidden;
            Existing_MouseOn.Visibility = System.Windows.Visibility.Visible;
        }

        private void BtnExecuteSaved_MouseLeave(object sender, MouseEventArgs e)
        {
            Existing_MouseOff.Visibility = System.Windows.Visibility.Visible;
            Existing_MouseOn.Visibility = System.Windows.Visibility.Hidden;
        }

        private void BtnScheduleJob_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void BtnScheduleJob_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        #endregion

        #region Second Row

        private void BtnHistory_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void BtnHistory_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void BtnEdit_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void BtnEdit_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        #endregion 

        #endregion

        #region Click Events

        #region First Row

        private void BtnExecuteNew_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // NavigateTo gets the application's main window and this page as the source, and loads
            // a fresh JobName page as the first step of creating a job.
            new NavigateTo(System.Windows.Application.Current.MainWindow).Page(this, new NewJob.JobName());
        }

        private void BtnExecuteSaved_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Counts the Jobs records that GetList returns for an empty Jobs model. The picker
            // only opens when at least one job exists.
            int jobCount = DataModelExtensions.GetList<Data.Models.SqliteSchema.Jobs>(new Data.Models.SqliteSchema.Jobs()).Count;
            if (jobCount <= 0)
            {
                // Zero jobs shows a warning and keeps the user on this page instead of opening an
                // empty selection list.
                Modal.Show(Modals.Warning("There are no existing jobs, create a job first!"));
            }
            else
            {
                new NavigateTo(System.Windows.Application.Current.MainWindow).Page(this, new ExeModJob.SelectJob());
            }
        }

        #endregion

        #endregion
    }
}
