/*
 * Sets up application-wide state for a WPF app. It exposes the shared design palette as static
 * brushes and Color values, and installs three global exception handlers at startup. Each handler
 * logs the exception and shows it to the user in a message box. It also reports whether tooltips
 * should be visible by asking the main window for its setting, falling back to visible when that
 * query fails.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Reflection;

using ELDALIA.CYTARIX.Batch.Library;
using static ELDALIA.CYTARIX.Batch.Library.PBDesign.AppColors;
using Converter = ELDALIA.CYTARIX.Batch.Library.PBDesign.AppColors;

namespace ELDALIA.CYTARIX.Batch.Configuration
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Static palette brushes, assigned once from the matching AppColors members when the App
        /// type is first initialized. They are public and not readonly, so any code can reassign
        /// them.
        /// </summary>
        public static SolidColorBrush PrimaryBrush_Blue = PrimaryColors.Blue,
                                      PrimaryBrush_Cyan = PrimaryColors.Cyan,
                                      PrimaryBrush_MediumBlue = PrimaryColors.MediumBlue,
                                      PrimaryBrush_Purple = PrimaryColors.Purple,
                                      PrimaryBrush_Magenta = PrimaryColors.Magenta,

                                      NeutralBrush_Blue100 = NeutralColors.Blue100,
                                      NeutralBrush_Blue50  = NeutralColors.Blue50,
                                      NeutralBrush_Gray100 = NeutralColors.Gray100,
                                      NeutralBrush_Gray200 = NeutralColors.Gray200,
                                      NeutralBrush_Gray300 = NeutralColors.Gray300,
                                      NeutralBrush_Gray400 = NeutralColors.Gray400,
                                      NeutralBrush_Gray500 = NeutralColors.Gray500,
                                      NeutralBrush_Gray600 = NeutralColors.Gray600,
                                      NeutralBrush_Gray700 = NeutralColors.Gray700,
                                      NeutralBrush_Gray50  = NeutralColors.Gray50,

                                      OtherBrush_Black = OtherColors.Black,
                                      OtherBrush_ErrorBackground = OtherColors.ErrorBackground,
                                      OtherBrush_ErrorForeground = OtherColors.ErrorForeground,
                                      OtherBrush_MouseOff = OtherColors.MouseOff,
                                      OtherBrush_MouseOn = OtherColors.MouseOn,
                                      OtherBrush_SuccessBackground = OtherColors.SuccessBackground,
                                      OtherBrush_SuccessForeground = OtherColors.SuccessForeground,
                                      OtherBrush_White = OtherColors.White,
                                      OtherBrush_RequiredAsterisk = OtherColors.RequiredAsterisk;

        /// <summary>
        /// Color equivalents of the same palette entries, converted by ToColor from the AppColors
        /// members rather than from the brush fields above. Reassigning a brush field later
        /// therefore leaves its Color counterpart unchanged.
        /// </summary>
        public static Color PrimaryColor_Blue = Converter.ToColor(PrimaryColors.Blue),
                            PrimaryColor_Cyan = Converter.ToColor(PrimaryColors.Cyan),
                            PrimaryColor_MediumBlue = Converter.ToColor(PrimaryColors.MediumBlue),
                            PrimaryColor_Purple = Converter.ToColor(PrimaryColors.Purple),
                            PrimaryColor_Magenta = Converter.ToColor(PrimaryColors.Magenta),

                            NeutralColor_Blue100 = Converter.ToColor(NeutralColors.Blue100),
                            NeutralColor_Blue50  = Converter.ToColor(NeutralColors.Blue50),
                            NeutralColor_Gray100 = Converter.ToColor(NeutralColors.Gray100),
                            NeutralColor_Gray200 = Converter.ToColor(NeutralColors.Gray200),
                            NeutralColor_Gray300 = Converter.ToColor(NeutralColors.Gray300),
                            NeutralColor_Gray400 = Converter.ToColor(NeutralColors.Gray400),
                            NeutralColor_Gray500 = Converter.ToColor(NeutralColors.Gray500),
                            NeutralColor_Gray600 = Converter.ToColor(NeutralColors.Gray600),
                            NeutralColor_Gray700 = Converter.ToColor(NeutralColors.Gray700),
                            NeutralColor_Gray50 = Converter.ToColor(NeutralColors.Gray50),

                            OtherColor_Black = Converter.ToColor(OtherColors.Black),
                            OtherColor_ErrorBackground = Converter.ToColor(OtherColors.ErrorBackground),
                            OtherColor_ErrorForeground = Converter.ToColor(OtherColors.ErrorForeground),
                            OtherColor_MouseOff = Converter.ToColor(OtherColors.MouseOff),
                            OtherColor_MouseOn = Converter.ToColor(OtherColors.MouseOn),
                            OtherColor_SuccessBackground = Converter.ToColor(OtherColors.SuccessBackground),
                            OtherColor_SuccessForeground = Converter.ToColor(OtherColors.SuccessForeground),
                            OtherColor_White = Converter.ToColor(OtherColors.White),
                            OtherColor_RequiredAsterisk = Converter.ToColor(OtherColors.RequiredAsterisk);

        protected override void OnStartup(StartupEventArgs e)
        {
            // The base startup runs first, so exceptions thrown before SetupExceptionHandling
            // completes do not reach the handlers below.
            base.OnStartup(e);
            SetupExceptionHandling();
        }

        void SetupExceptionHandling()
        {
            // This handler only logs and reports. It cannot mark the exception handled, so a
            // terminating exception still ends the process after the message box closes.
            AppDomain.CurrentDomain.UnhandledException += (s, e) =>
            {
                LogUnhandledException((Exception)e.ExceptionObject, "AppDomain.CurrentDomain.UnhandledException");
            };

            DispatcherUnhandledException += (s, e) =>
            {
                LogUnhandledException(e.Exception, "Application.Current.DispatcherUnhandledException");
                // Marking the exception handled keeps the dispatcher running, so the application
                // continues after an exception on the UI thread instead of shutting down.
                e.Handled = true;
            };

            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                LogUnhandledException(e.Exception, "TaskScheduler.UnobservedTaskException");
                // SetObserved stops the faulted task's exception from being escalated under the
                // runtime's unobserved-exception policy once it has been logged.
                e.SetObserved();
            };
        }

        void LogUnhandledException(Exception exception, string source)
        {
            // The source text only survives if the assembly lookup below fails. On success the
            // message is replaced by the assembly name and version, and the source is dropped.
            string message = "Unhandled exception (" + source + ")";
            try
            {
                AssemblyName assemblyName = Assembly.GetExecutingAssembly().GetName();
                message = string.Format("Unhandled exception in {0} v{1}", assemblyName.Name, assemblyName.Version);
            }
            catch(Exception ex)
            {
                // If building the message fails, that failure is logged and shown as well. The
                // user then sees two message boxes, this one followed by the one from the finally
                // block.
                Logger.Error("Exception in LogUnhandledException", ex);
                MessageBox.Show(ex.Message, "Application Error");
            }
            finally
            {
                // Runs whether or not the lookup succeeded, so the original exception is always
                // logged and displayed exactly once.
                Logger.Error(message, exception);
                MessageBox.Show(exception.Message, "Application Error");
            }
        }

        /// <summary>
        /// Recomputed on every read from the main window's current setting, so it reflects changes
        /// made after startup.
        /// </summary>
        public static Visibility TooltipVisible
        {
            get
            {
                try
                {
                    bool tooltipsOn = ((MainWindow)Current.MainWindow).IsTooltipsEnabled();
                    // Hidden is used rather than Collapsed, so an element bound to this still
                    // keeps its layout space.
                    return tooltipsOn ? Visibility.Visible : Visibility.Hidden;
                }
                catch
                {
                    // Any failure falls back to showing tooltips. This covers a missing main
                    // window, one that is not a MainWindow, or an exception from
                    // IsTooltipsEnabled.
                    return Visibility.Visible;
                }
                
            }
        }
    }
}
