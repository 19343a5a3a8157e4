/*
 * Shows one of two overlay surfaces on a WPF user control, driven by a ModalSettings object: a
 * timed toaster message, or a modal that hosts either a Page or a text notification. Show clears
 * both surfaces, then routes to ConfigureToaster, ConfigureModal or ConfigureNotification based on
 * IsToaster and ModalType. It keeps the settings in _modalSettings so the button handlers and
 * PerformCallBackAction can later run their callbacks. A toaster hides itself when a
 * System.Timers.Timer fires, with the hide marshalled back to the UI thread. The Modals factories
 * build preset settings, and ToasterResults turns a set of form results into one toaster.
 */
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.ValidationRules;
using System;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using AppColors = ELDALIA.CYTARIX.Batch.Library.PBDesign.AppColors;

namespace ELDALIA.CYTARIX.Batch.CustomControls
{
    /// <summary>
    /// Interaction logic for Modal.xaml
    /// </summary>
    public partial class Modal : UserControl
    {
        /// <summary>
        /// Settings from the latest Show call; the button handlers and PerformCallBackAction read
        /// their callbacks from it, so it is null until Show has run.
        /// </summary>
        private ModalSettings _modalSettings { get; set; }
        private bool ModalClosed { get; set; }
        /// <summary>
        /// Timer of the current toaster. It starts as an idle timer so the Stop call in
        /// ResetToaster has something to stop on the first Show; each toaster Show replaces it with
        /// the timer from the settings, and ToasterTimer_Elapsed compares against it to ignore
        /// older timers.
        /// </summary>
        private System.Timers.Timer toasterTimer = new System.Timers.Timer();


        public Modal()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Hides only the modal surface; it neither resets content nor runs any callback, so
        /// _modalSettings and the shown page stay in place until the next Show.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e) { 
            ModalContainer.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Both surfaces are reset before either is configured, so a toaster replaces an open modal
        /// and the reverse. Example: InfoToaster("Saved") takes the first branch, and its timer
        /// hides the toaster 15 seconds later unless another Show replaces it; Modals.Page(page)
        /// takes the second branch; Modals.Error("x") takes the third.
        /// </summary>
        public void Show(ModalSettings modalSettings) {
            ModalClosed = false;
            _modalSettings = modalSettings;
            ResetToaster();
            ResetModal();
            
            if (modalSettings.IsToaster)
            {
                // ResetModal leaves the visibility of ModalContainer itself alone, so this call is
                // what hides a modal that was open before the toaster.
                ModalClose();
                ConfigureToaster(modalSettings);
                ToasterContentContainer.Visibility = Visibility.Visible;
                // Reading ToasterTimer builds a new 15-second timer that is already enabled, so it
                // is read exactly once here. AutoReset false makes it raise a single Elapsed, and
                // Start on an already enabled timer just keeps it running.
                toasterTimer = modalSettings.ToasterTimer;
                toasterTimer.AutoReset = false;
                // The handler goes onto this fresh timer only, so no single timer ever gets it
                // twice.
                toasterTimer.Elapsed += ToasterTimer_Elapsed;
                toasterTimer.Start();
                return;
            }

            // Reached only for non-toaster settings because the toaster branch has returned; the
            // Page type hosts ModalPageContent in the frame.
            if (!modalSettings.IsToaster && modalSettings.ModalType == StaticTypes.ModalType.Page)
            {
                ConfigureModal(modalSettings);
                ModalContainer.Visibility = Visibility.Visible;
                return; 
            }
            // Every other type, such as Error, Info, Success or Warning, shows MessageContent as a
            // text notification.
            if (!modalSettings.IsToaster && modalSettings.ModalType != StaticTypes.ModalType.Page)
            {
                ConfigureNotification(modalSettings);
                ModalContainer.Visibility = Visibility.Visible;
            }
            
        }

        /// <summary>
        /// Stops the current timer before hiding, so it raises no further Elapsed; a tick already
        /// in flight is ignored by the sender check in ToasterTimer_Elapsed once the field holds a
        /// newer timer.
        /// </summary>
        private void ResetToaster()
        {
            toasterTimer.Stop();
            ToasterClose();
            // Removes the click-to-close handler that ConfigureToaster adds on every show.
            ToasterContentContainer.RemoveHandler(MouseLeftButtonDownEvent, new RoutedEventHandler(ToasterCloseHandler));
        }

        /// <summary>
        /// Only reconfigures; it neither resets earlier state nor changes ModalContainer
        /// visibility, so anything ConfigureModal does not touch, such as click-to-close handlers
        /// or _modalSettings, keeps its value from the last Show.
        /// </summary>
        public void ChangePage(ModalSettings newPage) {
            ConfigureModal(newPage);   
        }

        /// <summary>
        /// Returns the modal to the base that ConfigureModal and ConfigureNotification build on:
        /// header row 50, footer row Auto, magenta header text, content and icon cleared.
        /// ConfigureNotification keeps these row heights whenever a header or buttons show, so
        /// changing them here changes notification layout.
        /// </summary>
        private void ResetModal()
        {
            // RemoveHandler matches by delegate equality, so a new delegate for the same instance
            // method removes the one ConfigureNotification added; without this, a later
            // notification with buttons would still close on any click.
            ModalContainer.RemoveHandler(MouseLeftButtonDownEvent, new RoutedEventHandler(ModalCloseHandler));
            ModalContentContainer.RemoveHandler(MouseLeftButtonDownEvent, new RoutedEventHandler(ModalCloseHandler));
            ModalStringContent.Text = null;
            ModalIcon.Source = null;
            ModalFrame.Content = null;

            ModalString.Visibility = Visibility.Hidden;
            ModalPage.Visibility = Visibility.Hidden;

            ModalIcon.Visibility = Visibility.Hidden;
            FooterRow.Height = GridLength.Auto;
            CloseButton.Visibility = Visibility.Hidden;
            HeaderRow.Height = new GridLength(50);
            HeaderContent.Visibility = Visibility.Hidden;
            HeaderContent.Foreground = AppColors.PrimaryColors.Magenta;

            ModalClosed = true;
        }

        private void ConfigureModal(ModalSettings modalSettings) {
            
            // The final CancelButton visibility comes from showCancelButton, assigned further
            // down.
            CancelButton.Visibility = modalSettings.showCloseButton ? Visibility.Visible : Visibility.Hidden;
            CloseButton.Visibility = modalSettings.showCloseButton ? Visibility.Visible : Visibility.Hidden;

            OkButton.Visibility = modalSettings.showOkButton ? Visibility.Visible : Visibility.Hidden;
            // Hidden buttons get empty content, shown ones get the given text or the default.
            // Example: showOkButton true with OkButtonText null gives "OK".
            OkButton.Content = modalSettings.showOkButton ? modalSettings.OkButtonText != null ? modalSettings.OkButtonText : "OK" : string.Empty;

            CancelButton.Visibility = modalSettings.showCancelButton ? Visibility.Visible : Visibility.Hidden;
            CancelButton.Content = modalSettings.showCancelButton ? modalSettings.CancelButtonText != null ? modalSettings.CancelButtonText : "Cancel" : string.Empty;

            // The footer collapses to 0 only when neither OK nor Cancel shows; showCloseButton
            // plays no part in this test.
            FooterRow.Height = (!modalSettings.showCancelButton && !modalSettings.showOkButton) ? new GridLength(0) : new GridLength(40);

            HeaderContent.Visibility = modalSettings.IsHeaderDisplayed ? Visibility.Visible : Visibility.Hidden;
            HeaderContent.Content = modalSettings.IsHeaderDisplayed ? modalSettings.HeaderText != null ? modalSettings.HeaderText : "No Header Provided" : string.Empty;
            // Unlike ConfigureNotification, both rows get fixed heights here, footer 40 and header
            // 50, instead of keeping the values from ResetModal.
            HeaderRow.Height = !modalSettings.IsHeaderDisplayed ? new GridLength(0) :new GridLength(50);

            ModalIcon.Visibility = modalSettings.ShowIcon ? Visibility.Visible : Visibility.Hidden;

            ModalContentContainer.BorderBrush = AppColors.NeutralColors.Gray700;
            ModalContentContainer.Background = AppColors.OtherColors.White;

            ModalString.Visibility = Visibility.Hidden;
            ModalPage.Visibility = Visibility.Visible;

            // The frame shows the Page itself; ResetModal sets it back to null on the next Show.
            ModalFrame.Content = modalSettings.ModalPageContent;
        }

        private void ConfigureToaster(ModalSettings modalSettings) {
            // handledEventsToo true lets a click on the toaster hide it even if an inner element
            // already handled the click; ResetToaster removes the handler before the next add.
            ToasterContentContainer.AddHandler(MouseLeftButtonDownEvent, new RoutedEventHandler(ToasterCloseHandler), true);
            ToasterStringContent.Text = modalSettings.MessageContent;
            
            // Each known type sets border colour and icon. Page and unknown types fall to default,
            // which keeps whatever border and background the container already has; because the
            // IsToaster setter turns Page into Info, Page arrives here only if ModalType was set
            // after IsToaster.
            switch (modalSettings.ModalType)
            {
                
                
                case StaticTypes.ModalType.Error:
                    ToasterContentContainer.BorderBrush = AppColors.OtherColors.ErrorBackground;
                    ToasterContentContainer.Background = AppColors.OtherColors.White;
                    ToasterStringContent.Foreground = AppColors.NeutralColors.Gray700;
                    ToasterIcon.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Modal_Error.svg");
                    break;
                case StaticTypes.ModalType.Info:
                    ToasterContentContainer.BorderBrush = AppColors.PrimaryColors.MediumBlue;
                    ToasterContentContainer.Background = AppColors.OtherColors.White;
                    ToasterStringContent.Foreground = AppColors.NeutralColors.Gray700;
                    ToasterIcon.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Modal_Info.svg");
                    break;
                case StaticTypes.ModalType.Success:
                    ToasterContentContainer.BorderBrush = AppColors.OtherColors.SuccessBackground;
                    ToasterContentContainer.Background = AppColors.OtherColors.White;
                    ToasterStringContent.Foreground = AppColors.NeutralColors.Gray700;
                    ToasterIcon.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Modal_Success.svg");
                    break;

                case StaticTypes.ModalType.Warning:
                    ToasterContentContainer.BorderBrush = AppColors.OtherColors.WarningBackground;
                    ToasterContentContainer.Background = AppColors.OtherColors.White;
                    ToasterStringContent.Foreground = AppColors.NeutralColors.Gray700;
                    ToasterIcon.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Modal_Warning.svg");
                    break;
                case StaticTypes.ModalType.Page:
                default:
                    ToasterStringContent.Foreground = AppColors.NeutralColors.Gray700;
                    ToasterIcon.Source = new Uri("pack://siteoforigin:,,,/Resources/Images/Modal_Info.svg");
                    break;
            
            }
            }

        /// <summary>
        /// Lays out a text notification from MessageContent. Row heights here are only ever
        /// collapsed to 0, otherwise kept from ResetModal, header 50 and footer Auto.
        /// </summary>
        private void ConfigureNotification(ModalSettings modalSettings)
        {
            // The final CancelButton visibility comes from showCancelButton further down.
            CancelButton.Visibility = modalSettings.showCloseButton ? Visibility.Visible : Visibility.Hidden;

            //if Buttons Are Hidden and it is a modal close the window with any clicks, clicking within the modal content will not close the window
            if (!modalSettings.showCloseButton && !modalSettings.showCancelButton && !modalSettings.showOkButton) {
                // handledEventsToo true lets the handler run even when inner controls mark the
                // click handled. With both containers registered, a left click that reaches either
                // one hides ModalContainer. Example: Modals.Info("Done") has all three buttons
                // off, so it closes on click; the Warning factory with callbacks shows buttons and
                // skips this.
                ModalContainer.AddHandler(MouseLeftButtonDownEvent, new RoutedEventHandler(ModalCloseHandler), true);
                ModalContentContainer.AddHandler(MouseLeftButtonDownEvent, new RoutedEventHandler(ModalCloseHandler),true);
            }

            CloseButton.Visibility = modalSettings.showCloseButton ? Visibility.Visible : Visibility.Hidden;

            OkButton.Visibility = modalSettings.showOkButton ? Visibility.Visible : Visibility.Hidden;
            OkButton.Content = modalSettings.showOkButton ? modalSettings.OkButtonText != null ? modalSettings.OkButtonText : "OK" : string.Empty;

            CancelButton.Visibility = modalSettings.showCancelButton ? Visibility.Visible : Visibility.Hidden;
            CancelButton.Content = modalSettings.showCancelButton ? modalSettings.CancelButtonText != null ? modalSettings.CancelButtonText : "Cancel" : string.Empty;

            // Example: the Info factory has both off, giving height 0; the Warning factory with
            // callbacks keeps the Auto height from ResetModal.
            FooterRow.Height = (!modalSettings.showCancelButton && !modalSettings.showOkButton) ? new GridLength(0) : FooterRow.Height;

            HeaderContent.Visibility = modalSettings.IsHeaderDisplayed ? Visibility.Visible : Visibility.Hidden;
            HeaderContent.Content = modalSettings.IsHeaderDisplayed ? modalSettings.HeaderText != null ? modalSettings.HeaderText : "No Header Provided" : string.Empty;
            HeaderRow.Height = !modalSettings.IsHeaderDisplayed ? new GridLength(0) : HeaderRow.Height;

            ModalIcon.Visibility = modalSettings.ShowIcon ? Visibility.Visible : Visibility.Hidden;

            ModalStringContent.Text = modalSettings.MessageContent;
            
            // All cases show the text panel and hide the page panel. The default case sets no
            // header foreground, so the header keeps the magenta set by ResetModal.
            switch (modalSettings.ModalType)
            {
                case StaticTypes.ModalType.Error:
                    ModalContentContainer.BorderBrush = AppColors.OtherColors.ErrorBackground;
                    ModalContentContainer.Background = AppColors.OtherColors.White;
                    HeaderContent.Foreground = AppColors.OtherColors.ErrorForeground;

                    ModalString.Visibility = Visibility.Visible;
                    ModalPage.Visibility = Visibility.Hidden;
                    ModalStringContent.Foreground = AppColors.NeutralColors.Gray500;

                    ModalIcon.Source =   new Uri("pack://siteoforigin:,,,/Resources/Images/Modal_Error.svg");
                    break;

                
                case StaticTypes.ModalType.Info:
                    ModalContentContainer.BorderBrush = AppColors.PrimaryColors.MediumBlue;
                    ModalContentContainer.Background = AppColors.OtherColors.White;
                    HeaderContent.Foreground = AppColors.NeutralColors.Gray500;

                    ModalString.Visibility = Visibility.Visible;
                    ModalPage.Visibility = Visibility.Hidden;
                    ModalStringContent.Foreground = AppColors.NeutralColors.Gray500;

                    ModalIcon.Source =   new Uri("pack://siteoforigin:,,,/Resources/Images/Modal_Info.svg");
                    break;

                case StaticTypes.ModalType.Success:
                    ModalContentContainer.BorderBrush = AppColors.OtherColors.SuccessBackground;
                    ModalContentContainer.Background = AppColors.OtherColors.White;

                    HeaderContent.Foreground = AppColors.OtherColors.SuccessForeground;
                    
                    ModalString.Visibility = Visibility.Visible;
                    ModalPage.Visibility = Visibility.Hidden;
                    ModalStringContent.Foreground = AppColors.NeutralColors.Gray500;

                    ModalIcon.Source =   new Uri("pack://siteoforigin:,,,/Resources/Images/Modal_Success.svg");
                    break;

                case StaticTypes.ModalType.Warning:
                    ModalContentContainer.BorderBrush = AppColors.OtherColors.WarningBackground;
                    ModalContentContainer.Background = AppColors.OtherColors.White;
                    HeaderContent.Foreground = AppColors.OtherColors.WarningForeground;

                    ModalString.Visibility = Visibility.Visible;
                    ModalPage.Visibility = Visibility.Hidden;
                    ModalStringContent.Foreground = AppColors.NeutralColors.Gray500;

                    ModalIcon.Source =  new Uri("pack://siteoforigin:,,,/Resources/Images/Modal_Warning.svg");
                    break;

                case StaticTypes.ModalType.Page:
                default:
                    ModalContentContainer.BorderBrush = AppColors.PrimaryColors.Blue;
                    ModalContentContainer.Background = AppColors.OtherColors.White;

                    ModalString.Visibility = Visibility.Visible;
                    ModalPage.Visibility = Visibility.Hidden;
                    ModalStringContent.Foreground = AppColors.NeutralColors.Gray500;

                    ModalIcon.Source =   new Uri("pack://siteoforigin:,,,/Resources/Images/Modal_Info.svg");

                    break;
            }

        }

        private void ToasterTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
           // Invoke blocks the timer thread until the UI thread has hidden the toaster. Without
           // marshalling, WPF would throw a cross-thread access exception.
           // Only the current toaster's timer hides it, so a late tick of an earlier timer leaves a
           // newly shown toaster alone.
           Application.Current.Dispatcher.Invoke(() =>
            {
                if (sender == toasterTimer)
                    this.ToasterContentContainer.Visibility = Visibility.Hidden;
            });
            ((System.Timers.Timer)sender).Stop();
        }

        /// <summary>
        /// Hides only the container; unlike PerformCallBackAction it resets no content or handlers,
        /// which stay until the next Show.
        /// </summary>
        public void ModalClose()
        {
            ModalContainer.Visibility = Visibility.Hidden;
            ModalClosed = true;
        }

        /// <summary>
        /// Same as ModalClose but marshalled through the dispatcher, so it can be called from a
        /// non-UI thread; Invoke blocks until the UI thread has run it, and the result is always
        /// true.
        /// </summary>
        public bool ModalCloseAwaitable()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ModalContainer.Visibility = Visibility.Hidden;
                ModalClosed = true;
            });
            return true;
        }

        /// <summary>
        /// Attached by ConfigureNotification for notifications without buttons; hides
        /// ModalContainer without a reset or any callback.
        /// </summary>
        public void ModalCloseHandler(object sender, RoutedEventArgs e)
        {
            ModalContainer.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Attached by ConfigureToaster. The timer keeps running after this, and its later tick
        /// only hides an already hidden toaster.
        /// </summary>
        public void ToasterCloseHandler(object sender, RoutedEventArgs e)
        {
            ToasterContentContainer.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Hides without stopping the timer; ResetToaster is the path that also stops it.
        /// </summary>
        public void ToasterClose()
        {
            ToasterContentContainer.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// The surface is closed and reset before any callback runs, and the callbacks are taken
        /// from the settings of this show, so a callback can safely call Show for a follow-up
        /// message. success true runs OkCallback. cancel true runs
        /// CancelCallback. success false runs FailureCallback, so a cancel passed with success
        /// false runs both the cancel and the failure callbacks.
        /// </summary>
        public void PerformCallBackAction(bool success, bool cancel = false)
        {
           // Reading IsToaster throws NullReferenceException if Show has never run, since
           // _modalSettings is then null.
           var modalSettings = _modalSettings;
           if(modalSettings.IsToaster)
            { 
                ToasterClose();
                ResetToaster();
            }
            else
            {
                ModalClose();
                ResetModal();
            }
           

            // The single & evaluates both operands, which has no side effect here since both are
            // plain reads. Example: PerformCallBackAction(true, true) runs OkCallback and then
            // CancelCallback, but not FailureCallback.
            if(modalSettings.OkCallback != null & success)
            {
                modalSettings.OkCallback();
            }

            if(modalSettings.CancelCallback != null & cancel)
            {
                modalSettings.CancelCallback();
            }

            if(modalSettings.FailureCallback != null && !success)
            {
                modalSettings.FailureCallback();
            }
        }

        /// <summary>
        /// When an OkCallback exists it runs and the surface stays open, so closing is up to the
        /// callback; only without a callback does the click close the surface itself.
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if(_modalSettings.OkCallback != null)
            {
                _modalSettings.OkCallback();
            }
            else if (_modalSettings.IsToaster)
            {
                ToasterClose();
            }
            else
            {
                ModalClose();
            }
        }

        /// <summary>
        /// Mirrors OkButton_Click: a set CancelCallback runs and nothing closes; otherwise the
        /// matching surface is hidden.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if(_modalSettings.CancelCallback != null)
            {
               _modalSettings.CancelCallback();
            }
            else if(_modalSettings.IsToaster)
            {
                ToasterClose();
            }
            else
            {
                ModalClose();
            }
        }
    }

    public static class ModalExtensions
    {
        /// <summary>
        /// Joins every result message one per line, with a line break after the last, and shows
        /// them as a toaster of the ResultsType. Example: messages "A" and "B" with Error give "A",
        /// newline, "B", newline in an error toaster. Info and any other type fall to default and
        /// show nothing; an empty Results list with a matching type still shows an empty toaster.
        /// </summary>
        public static void ToasterResults(this Modal modal,FormSubmissionResults formResults)
        {
            StringBuilder messages = new StringBuilder();
            foreach (var result in formResults.Results)
            {
                messages.AppendLine(result.Message);
            }
            switch (formResults.ResultsType) { 
                case StaticTypes.ModalType.Error:
                    modal.Show(Modals.ErrorToaster(messages.ToString()));
                    break;

                case StaticTypes.ModalType.Success:
                    modal.Show(Modals.SuccessToaster(messages.ToString()));
                    break;

                case StaticTypes.ModalType.Warning:
                    modal.Show(Modals.WarningToaster(messages.ToString()));
                    break;
                default:                break;
            }
        }
    }
    
    /// <summary>
    /// These factories set ModalType before IsToaster in each initializer. The IsToaster setter
    /// reads the type, so that order matters.
    /// </summary>
    public static class Modals {
        /// <summary>
        /// Close button only, no header and no OK or Cancel, so ConfigureModal collapses both the
        /// header and footer rows to 0.
        /// </summary>
        public static ModalSettings Page(Page page)
        {
            return new ModalSettings
            {
                showCloseButton = true,
                ModalType = StaticTypes.ModalType.Page,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = false,
                ShowIcon = false,
                IsToaster = false,
                OkCallback = null,
                CancelCallback = null,
                ModalPageContent = page,
                CancelButtonText = null,
                OkButtonText = null,
                FailureCallback = null
            };
        }
        /// <summary>
        /// Same with a header row of 50 showing the given text; a null header shows "No Header
        /// Provided".
        /// </summary>
        public static ModalSettings Page(Page page, string header)
        {
            return new ModalSettings
            {
                showCloseButton = true,
                ModalType = StaticTypes.ModalType.Page,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = true,
                HeaderText = header,
                ShowIcon = false,
                IsToaster = false,
                OkCallback = null,
                CancelCallback = null,
                ModalPageContent = page,
                CancelButtonText = null,
                OkButtonText = null,
                FailureCallback = null
            };
        }
        /// <summary>
        /// No buttons of any kind, and page modals get no click-to-close handlers, so only code
        /// such as ModalClose, PerformCallBackAction or another Show closes it.
        /// </summary>
        public static ModalSettings PageNoClose(Page page)
        {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Page,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = false,
                ShowIcon = false,
                IsToaster = false,
                OkCallback = null,
                CancelCallback = null,
                ModalPageContent = page,
                CancelButtonText = null,
                OkButtonText = null,
                FailureCallback = null
            };
        }
        /// <summary>
        /// OK and Cancel show with the default texts "OK" and "Cancel" because both texts are null;
        /// clicking either runs its callback without closing, and a null callback makes that button
        /// just close.
        /// </summary>
        public static ModalSettings Page(Page page, Action okCallback, Action cancelCallback, Action failCallBack)
        {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Page,
                showCancelButton = true,
                showOkButton = true,
                IsHeaderDisplayed = false,
                ShowIcon = false,
                IsToaster = false,
                OkCallback = okCallback,
                CancelCallback = cancelCallback,
                ModalPageContent = page,
                CancelButtonText = null,
                OkButtonText = null,
                FailureCallback = failCallBack
            };
        }
        /// <summary>
        /// All buttons hidden and the footer collapsed, yet the callbacks are stored; with no
        /// button to fire them, they run through PerformCallBackAction.
        /// </summary>
        public static ModalSettings PageCustomButtons(Page page, Action okCallback, Action cancelCallback, Action failCallBack)
        {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Page,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = false,
                ShowIcon = false,
                IsToaster = false,
                OkCallback = okCallback,
                CancelCallback = cancelCallback,
                FailureCallback = failCallBack,
                ModalPageContent = page,
                CancelButtonText = null,
                OkButtonText = null
            };
        }
        /// <summary>
        /// Same as the previous overload with a visible header row holding the given text.
        /// </summary>
        public static ModalSettings PageCustomButtons(Page page, string header, Action okCallback, Action cancelCallback, Action failCallBack)
        {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Page,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = true,
                HeaderText = header,
                ShowIcon = false,
                IsToaster = false,
                OkCallback = okCallback,
                CancelCallback = cancelCallback,
                FailureCallback = failCallBack,
                ModalPageContent = page,
                CancelButtonText = null,
                OkButtonText = null
            };
        }

        /// <summary>
        /// Custom button texts; a null text falls back to "OK" or "Cancel".
        /// </summary>
        public static ModalSettings Page(Page page, string okText, Action okCallback, string cancelText, Action cancelCallback, Action failCallBack)
        {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Page,
                showCancelButton = true,
                showOkButton = true,
                IsHeaderDisplayed = false,
                ShowIcon = false,
                IsToaster = false,
                OkCallback = okCallback,
                CancelCallback = cancelCallback,
                FailureCallback = failCallBack,
                ModalPageContent = page,
                CancelButtonText = cancelText,
                OkButtonText = okText
            };
        }


        //Notifications/Toaster 
        public static ModalSettings Info(string modalMessage) {
            // A notification without buttons, so ConfigureNotification makes any click close it;
            // unlike a toaster it has no timer and stays until clicked or replaced.
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Info,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = false,
                ShowIcon = true,
                MessageContent = modalMessage,
                IsToaster = false
            };
        }
        /// <summary>
        /// IsToaster true sends Show down the toaster path, which shows this text with the info
        /// icon for 15 seconds; the button, header and icon flags are not read on that path.
        /// </summary>
        public static ModalSettings InfoToaster(string modalMessage)
        {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Info,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = false,
                ShowIcon = true,
                MessageContent = modalMessage,
                IsToaster = true
            };
        }
        /// <summary>
        /// Error notification that closes on any click, with error border, header colour and icon.
        /// </summary>
        public static ModalSettings Error(string modalMessage) {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Error,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = false,
                ShowIcon = true,
                MessageContent = modalMessage,
                IsToaster = false
            };
        }
        /// <summary>
        /// Error toaster; the text shows with the error border and icon until its 15-second timer
        /// or a click hides it.
        /// </summary>
        public static ModalSettings ErrorToaster(string modalMessage)
        {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Error,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = false,
                ShowIcon = true,
                MessageContent = modalMessage,
                IsToaster = true
            };
        }
        /// <summary>
        /// Warning notification that closes on any click.
        /// </summary>
        public static ModalSettings Warning(string modalMessage)
        {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Warning,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = false,
                ShowIcon = true,
                MessageContent = modalMessage,
                IsToaster = false
            };
        }

        /// <summary>
        /// Shows OK and Cancel, so no click-to-close is added; the footer keeps the Auto height
        /// from ResetModal and the header row collapses.
        /// </summary>
        public static ModalSettings Warning(string modalMessage, string okText, Action okCallback, string cancelText, Action cancelCallback, Action failCallBack)
        {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Warning,
                showCancelButton = true,
                showOkButton = true,
                IsHeaderDisplayed = false,
                ShowIcon = true,
                MessageContent = modalMessage,
                IsToaster = false,
                OkButtonText = okText,
                CancelButtonText = cancelText,
                CancelCallback = cancelCallback,
                OkCallback = okCallback,
                FailureCallback = failCallBack
            };
        }


        /// <summary>
        /// Warning toaster with the warning border and icon, hidden by its timer or a click.
        /// </summary>
        public static ModalSettings WarningToaster(string modalMessage)
        {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Warning,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = false,
                ShowIcon = true,
                MessageContent = modalMessage,
                IsToaster = true
            };
        }
        /// <summary>
        /// Success notification that closes on any click.
        /// </summary>
        public static ModalSettings Success(string modalMessage)
        {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Success,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = false,
                ShowIcon = true,
                MessageContent = modalMessage,
                IsToaster = false
            };
        }
        /// <summary>
        /// Success toaster with the success border and icon, hidden by its timer or a click.
        /// </summary>
        public static ModalSettings SuccessToaster(string modalMessage)
        {
            return new ModalSettings
            {
                showCloseButton = false,
                ModalType = StaticTypes.ModalType.Success,
                showCancelButton = false,
                showOkButton = false,
                IsHeaderDisplayed = false,
                ShowIcon = true,
                MessageContent = modalMessage,
                IsToaster = true
            };
        }


    }

    /// <summary>
    /// Settings bag read by Modal. A directly constructed instance shows all three buttons by
    /// default, while the Modals factories set each flag explicitly.
    /// </summary>
    public class ModalSettings {

        /// <summary>
        /// Backing field for IsToaster, also read by ToasterTimer.
        /// </summary>
        private bool isToaster;
        public string OkButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public StaticTypes.ModalType ModalType { get; set; }
        public bool IsHeaderDisplayed { get; set; }
        public string HeaderText { get; set; }
        /// <summary>
        /// Read only on the Page path, where ConfigureModal puts it in the frame.
        /// </summary>
        public Page ModalPageContent { get; set; }
        public string MessageContent { get; set; }
        public bool showCloseButton { get; set; } = true;
        public bool showOkButton { get; set; } = true;
        public bool showCancelButton { get; set; } = true;
        public Action OkCallback { get; set; }
        public Action CancelCallback { get; set; }

        public Action FailureCallback { get; set; }
        public bool ShowIcon { get; set; }
        public bool IsToaster
        {
            get
            {
                return this.isToaster;
            }
            set
            {
               // Toasters cannot host a Page, so asking for a Page toaster turns it into Info.
               // This works only if ModalType is assigned before IsToaster. Setting it
               // afterwards, or back to Page later, bypasses the switch.
               if(ModalType == StaticTypes.ModalType.Page & value)
                {
                    this.ModalType = StaticTypes.ModalType.Info;
                }
               this.isToaster = value;
            }
        }

        /// <summary>
        /// Each read builds a new timer that is already running, with Interval 15000 ms, that is 15
        /// seconds, and the default AutoReset true that Modal.Show turns off; settings that are not
        /// toasters get null.
        /// </summary>
        public Timer ToasterTimer
        {
            get 
            {
                if (!isToaster) return null;
                return new Timer{Interval = 15000, Enabled =true };
                
            }
        }
    }

}
