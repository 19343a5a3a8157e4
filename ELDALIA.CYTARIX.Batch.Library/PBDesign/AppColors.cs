/*
 * Defines the application's colour palette as brushes grouped into primary, neutral and other
 * colours, plus an extension that turns a brush into its Color.
 */
using System.Windows.Media;

namespace ELDALIA.CYTARIX.Batch.Library.PBDesign
{
    /// <summary>
    /// ToColor copies alpha, red, green and blue from the brush's colour, e.g. PrimaryColors.Blue
    /// gives A 255, R 62, G 83, B 164. FromRgb always sets alpha to 255, so every brush here is
    /// fully opaque.
    /// </summary>
    public static class AppColors
    {
        //Convert Brush to Color
        public static Color ToColor(this SolidColorBrush br)
            => Color.FromArgb(br.Color.A, br.Color.R, br.Color.G, br.Color.B);

        /// <summary>
        /// Each getter builds a new SolidColorBrush on every access, so a caller can change the
        /// brush it receives without changing what other callers get.
        /// </summary>
        public static class PrimaryColors
        {
            public static SolidColorBrush Blue => new SolidColorBrush(Color.FromRgb(62, 83, 164));
            public static SolidColorBrush MediumBlue => new SolidColorBrush(Color.FromRgb(0, 114, 184));
            public static SolidColorBrush Cyan => new SolidColorBrush(Color.FromRgb(0, 155, 223));
            public static SolidColorBrush Purple => new SolidColorBrush(Color.FromRgb(160, 63, 155));
            public static SolidColorBrush Magenta => new SolidColorBrush(Color.FromRgb(207, 9, 137));
        }
        /// <summary>
        /// Reached as AppColors.NeutralColors; its members are static, so no instance is needed.
        /// </summary>
        public class NeutralColors
        {
            public static SolidColorBrush Gray700 => new SolidColorBrush(Color.FromRgb(34, 34, 34));
            public static SolidColorBrush Gray600 => new SolidColorBrush(Color.FromRgb(78, 78, 78));
            public static SolidColorBrush Gray500 => new SolidColorBrush(Color.FromRgb(113, 113, 113));
            public static SolidColorBrush Gray400 => new SolidColorBrush(Color.FromRgb(155, 155, 155));
            public static SolidColorBrush Gray300 => new SolidColorBrush(Color.FromRgb(192, 192, 192));
            public static SolidColorBrush Gray200 => new SolidColorBrush(Color.FromRgb(225, 225, 255));
            public static SolidColorBrush Gray100 => new SolidColorBrush(Color.FromRgb(240, 240, 240));
            public static SolidColorBrush Gray50 => new SolidColorBrush(Color.FromRgb(248, 248, 248));

            public static SolidColorBrush Blue100 => new SolidColorBrush(Color.FromRgb(200, 206, 228));
            public static SolidColorBrush Blue50 => new SolidColorBrush(Color.FromRgb(238, 241, 251));

        }
        /// <summary>
        /// Brushes for required-field marks, error, success and warning states, plain black and
        /// white, and hover states.
        /// </summary>
        public class OtherColors
        {
            public static SolidColorBrush RequiredAsterisk => new SolidColorBrush(Color.FromRgb(255, 0, 0));

            public static SolidColorBrush ErrorForeground => new SolidColorBrush(Color.FromRgb(153, 0, 0));
            public static SolidColorBrush ErrorBackground => new SolidColorBrush(Color.FromRgb(153, 0, 0));
            public static SolidColorBrush ErrorBackgroundLight => new SolidColorBrush(Color.FromRgb(255, 233, 236));

            public static SolidColorBrush SuccessForeground => new SolidColorBrush(Color.FromRgb(0, 153, 0));
            public static SolidColorBrush SuccessBackground => new SolidColorBrush(Color.FromRgb(0, 150, 0));
            public static SolidColorBrush SuccessBackgroundLight => new SolidColorBrush(Color.FromRgb(144, 238, 144));

            public static SolidColorBrush WarningForeground => new SolidColorBrush(Color.FromRgb(255, 165, 0));
            public static SolidColorBrush WarningBackground => new SolidColorBrush(Color.FromRgb(255, 140, 0));
            public static SolidColorBrush WarningBackgroundLight => new SolidColorBrush(Color.FromRgb(255, 255, 255));

            public static SolidColorBrush Black => new SolidColorBrush(Color.FromRgb(0, 0, 0));
            public static SolidColorBrush White => new SolidColorBrush(Color.FromRgb(255, 255, 255));

            /// <summary>
            /// These two return new brushes from the getters they name, so a change to Blue or
            /// Gray600 also changes the hover colours.
            /// </summary>
            public static SolidColorBrush MouseOn => PrimaryColors.Blue;
            public static SolidColorBrush MouseOff => NeutralColors.Gray600;
        }
    }
}
