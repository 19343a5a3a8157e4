/*
 * Hosts the application's pages in ContentFrame, starting with MainMenu, and draws its own
 * title-bar buttons for moving, resizing, closing, going home and opening settings. At startup it
 * shows the Windows user name and opens the SQLite database at the configured path. It probes one
 * settings table and recreates the database if that table or its columns can't be read. A static
 * flag records whether tooltips are on, and a toggle flips it together with its label and
 * indicator colour.
 */
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using ELDALIA.CYTARIX.Batch.Sqlite;
using System;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ELDALIA.CYTARIX.Batch.Configuration
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static, so every MainWindow and any other code reading it sees one value. It starts
        /// false, which matches the "Disabled" text and gray fill set in the constructor.
        /// </summary>
        public static bool TooltipsEnabled;

        public MainWindow()
        {
            InitializeComponent();
            //Initialize tooltips to disabled
            ToolTipMsg.Text = "ToolTips Disabled";
            BtnShowToolTips.Fill = App.NeutralBrush_Gray300;
            // Must follow InitializeComponent, because MainMenu takes Spinner, Modal and MsgPass
            // from this window the first time it is used.
            ContentFrame.Content = new MainMenu();
            Username.Text = AppSettings.WindowsUserName;
            // A database that cannot be opened or read, for example because it is locked, is
            // reported in the modal; any other exception from here escapes the constructor.
            try
            {
                // The using block closes the database after the probe, including when RecreateDB
                // throws into the outer catch.
                using (var sqliteDb = new Database(AppSettings.SqliteDBPath))
            {
                    try
                    {
                        // The query serves as a probe: if the CytarixApiSettings table or its columns
                        // can't be read, the catch rebuilds the database. Its result is not used.
                        string sqlApi = "SELECT URL,Username,ApiKey FROM CytarixApiSettings WHERE ID = 1";
                        sqliteDb.ExecuteNonQuery(sqlApi);
                    }
                    catch (SQLiteException ex) when (ex.ResultCode == SQLiteErrorCode.Error)
                    {
                        // Only a missing table or column recreates the whole database; a locked or
                        // unreadable file is reported below.
                        sqliteDb.RecreateDB();
                    }
                }
            }
            catch (Exception e) when (e is System.IO.IOException || e is SQLiteException)
            {
                // Modal is this window's own overlay, so the error appears over the MainMenu
                // already placed in the frame.
                Modal.Show(Modals.Error(e.Message));
            }

        }

        #region Window Button Events

        private void moveBtnClick(object sender, MouseButtonEventArgs e)
        {
            // DragMove lets the custom move button drag the window, since the window draws its own
            // title bar.
            this.DragMove();
        }

        private void maxBtnClick(object sender, RoutedEventArgs e)
        {
            // Toggles between maximized and normal. A minimized window also goes to maximized
            // here, because the only check is for Maximized.
            if (this.WindowState != WindowState.Maximized)
            {
                this.WindowState = WindowState.Maximized;
            }
            else
            {
                this.WindowState = WindowState.Normal;
            }
        }

        private void minBtnClick(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void closeBtnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BtnClose_MouseEnter(object sender, MouseEventArgs e)
        {
            // siteoforigin URIs load the SVG files from the folder the application runs from, not
            // from embedded resources. Each Enter/Leave pair swaps between the plain and _hover
            // image.
            BtnClose.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Close_hover.svg");
        }

        private void BtnClose_MouseLeave(object sender, MouseEventArgs e)
        {
            BtnClose.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Close.svg");
        }

        private void BtnMove_MouseLeave(object sender, MouseEventArgs e)
        {
            BtnMove.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Move.svg");
        }

        private void BtnMove_MouseEnter(object sender, MouseEventArgs e)
        {
            BtnMove.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Move_hover.svg");
        }

        private void BtnMax_MouseLeave(object sender, MouseEventArgs e)
        {
            BtnMax.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Max.svg");
        }

        private void BtnMax_MouseEnter(object sender, MouseEventArgs e)
        {
            BtnMax.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Max_hover.svg");
        }

        private void BtnMin_MouseEnter(object sender, MouseEventArgs e)
        {
            BtnMin.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Min_hover.svg");
        }
        private void BtnMin_MouseLeave(object sender, MouseEventArgs e)
        {
            BtnMin.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Min.svg");
        }

        #endregion

        private void BtnHome_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Always loads a new MainMenu, even when the home page is already showing. The unnamed
            // Page stands in as the source because no current page object is passed.
            new NavigateTo(this).Page(new Page { Name = "" }, new MainMenu());
        }

        private void BtnHome_MouseEnter(object sender, MouseEventArgs e)
        {
        }

        private void BtnHome_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        private void BtnSettings_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Compares against the Settings page's Name so a second click doesn't reload the page
            // that is already open.
            if((this.ContentFrame.Content as Page).Name != "pageSettings")
            {
                new NavigateTo(this).Page(new Page { Name = "" }, new Settings());
            }
        }

        private void BtnSettings_MouseEnter(object sender, MouseEventArgs e)
        {
            BtnSettings.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Gear_hover.svg");
        }

        private void BtnSettings_MouseLeave(object sender, MouseEventArgs e)
        {
            BtnSettings.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Gear.svg");
        }

        public bool IsTooltipsEnabled()
        {
            // Gives instance access to the static flag that the viewbox toggle changes.
            return TooltipsEnabled;
        }

        private void Viewbox_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each branch changes the flag, label text and indicator fill together, so the three
            // always agree. The two branches cover both bool values.
            if (TooltipsEnabled == true)
            {
                this.ToolTipMsg.Text = "ToolTips Disabled";
                TooltipsEnabled = false;
                this.BtnShowToolTips.Fill = App.NeutralBrush_Gray300;
            }
            else if (TooltipsEnabled == false)
            {
                this.ToolTipMsg.Text = "ToolTips Enabled";
                TooltipsEnabled = true;
                this.BtnShowToolTips.Fill = App.OtherBrush_White;
            }
        }
    }
}
