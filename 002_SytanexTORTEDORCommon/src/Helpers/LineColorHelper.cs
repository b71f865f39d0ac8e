/*
 * Maps a line's color number (1 to 6, or 0) and a theme name to a hex color string and back, using
 * four fixed tables. Every method first passes the theme through TableTheme, so only "None",
 * "HighContrast" and "ExpressionDark" pick a table. Any other theme yields an empty list, a
 * transparent or null color, or number 0. GetColor, GetAvailableColors and GetColorNumber use
 * DefaultColors or DarkColors, while GetSelectedRowColor reads the two Satured tables with the
 * same keys.
 */
using System;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
namespace Sytanex.TORTEDOR.Common.Helpers
{
    public static class LineColorHelper
    {
        /// <summary>
        /// Keys 1 to 6 are the color numbers shared by all four tables. GetColor indexes this table
        /// directly, and GetColorNumber searches its values with case-sensitive Equals.
        /// </summary>
        public static Dictionary<int, string> DefaultColors = new Dictionary<int, string>()
                                                       {
                                                           {1, "#FFABA5"},
                                                           {2, "#FFF3AF"},
                                                           {3, "#FFCDA0"},
                                                           {4, "#D3F3BA"},
                                                           {5, "#ACD5FD"},
                                                           {6, "#DFC4E9"}
                                                       };
        /// <summary>
        /// Read only by GetSelectedRowColor for "None" and "HighContrast", and indexed by the same
        /// number as DefaultColors, so the two must keep the same keys.
        /// </summary>
        public static Dictionary<int, string> SaturedColors = new Dictionary<int, string>()
                                                       {
                                                           {1, "#F26C4F"},
                                                           {2, "#C0B400"},
                                                           {3, "#F7941D"},
                                                           {4, "#39B54A"},
                                                           {5, "#0072BC"},
                                                           {6, "#662D91"}
                                                       };

        /// <summary>
        /// GetSelectedRowColor's table for "ExpressionDark", paired key for key with DarkColors.
        /// </summary>
        public static Dictionary<int, string> SaturedDarkColors = new Dictionary<int, string>()
                                                       {
                                                           {1, "#C0615D"},
                                                           {2, "#C0B15D"},
                                                           {3, "#C08C5D"},
                                                           {4, "#88C05D"},
                                                           {5, "#5D8FC0"},
                                                           {6, "#A45CBE"}
                                                       };

        /// <summary>
        /// If two values here were equal, GetColorNumber would return whichever match its search
        /// met first.
        /// </summary>
        public static Dictionary<int, string> DarkColors = new Dictionary<int, string>()
                                                       {
                                                           {1, "#904845"},
                                                           {2, "#8F8445"},
                                                           {3, "#8F6845"},
                                                           {4, "#658F45"},
                                                           {5, "#456A8F"},
                                                           {6, "#7B458F"}
                                                       };

        /// <summary>
        /// The theme whose table a method reads: a null, empty or "0" theme and the program's light
        /// themes are the default "None" theme.
        /// </summary>
        private static string TableTheme(string currentTheme)
        {
            return (currentTheme == "0" || string.IsNullOrEmpty(currentTheme) || currentTheme == "DefaultTheme" || currentTheme == "ExpressionLight") ? "None" : currentTheme;
        }

        public static List<Color> GetAvailableColors(string currentTheme)
        {
            List<Color> availableColors = new List<Color>();

            currentTheme = TableTheme(currentTheme);

            // "HighContrast" shares the default table; any theme outside these two branches
            // returns an empty list.
            if (currentTheme == "None" || currentTheme == "HighContrast")
            {
                foreach (var keyValue in DefaultColors)
                {
                    // ColorConverter returns an object, so the cast unboxes the parsed Color; a
                    // six-digit "#RRGGBB" value parses with full alpha.
                    availableColors.Add((Color)ColorConverter.ConvertFromString(keyValue.Value));
                }
            }
            else if (currentTheme == "ExpressionDark")
            {
                foreach (var keyValue in DarkColors)
                {
                    availableColors.Add((Color)ColorConverter.ConvertFromString(keyValue.Value));
                }
            }

            return availableColors;
        }

        public static string GetColor(int colorNumber,string currentTheme)
        {
            // Fallback for a negative number or an unrecognised theme;
            // Colors.Transparent.ToString() gives an eight-digit "#AARRGGBB" string, unlike the
            // table values.
            string color = Colors.Transparent.ToString();

            currentTheme = TableTheme(currentTheme);

            // Positive numbers index a table directly, so only 1 to 6 are valid; 7 throws
            // KeyNotFoundException.
            if (colorNumber > 0)
            {
                if (currentTheme == "None" || currentTheme == "HighContrast")
                {
                    color = DefaultColors[colorNumber];
                }
                else if (currentTheme == "ExpressionDark")
                {
                    color = DarkColors[colorNumber];
                }

            }
            else if (colorNumber == 0)
            {
                // Number 0 gets a fixed color found in no table, so GetColorNumber turns it back
                // into 0 through its no-match path.
                if (currentTheme == "None")
                {
                    color = "#D0DDE5";
                }
                else if (currentTheme == "HighContrast")
                {
                    color = "#D0DDE5";
                }
                else if (currentTheme == "ExpressionDark")
                {
                    color = "#344056";
                }
            }

            return color;
        }

        public static int GetColorNumber(string color, string currentTheme)
        {
            // Strips the two alpha digits of an eight-digit string: "#FFFFABA5" becomes "#FFABA5",
            // which then matches key 1 of DefaultColors. A null color throws here.
            if (color.Length > 7)
            {
                color = color.Remove(1, 2);
            }

            int colorNumber = 0;

            currentTheme = TableTheme(currentTheme);

            if (currentTheme == "None" || currentTheme == "HighContrast")
            {
                // With no match, FirstOrDefault returns a default pair whose Key is 0, so unknown
                // colors come back as 0. This includes GetColor's transparent fallback, which
                // becomes "#FFFFFF" after stripping.
                var keyValue = DefaultColors.Where(c => c.Value.Equals(color)).FirstOrDefault();

                colorNumber = keyValue.Key;
            }
            else if (currentTheme == "ExpressionDark")
            {
                var keyValue = DarkColors.Where(c => c.Value.Equals(color)).FirstOrDefault();
                colorNumber = keyValue.Key;
            }

            return colorNumber;
        }

        public static string GetSelectedRowColor(int colorNumber, string currentTheme)
        {
            // Unlike GetColor, the fallback for a negative number or an unrecognised theme is null
            // rather than a color string.
            string color = null;

            currentTheme = TableTheme(currentTheme);

            if (colorNumber > 0)
            {
                if (currentTheme == "None" || currentTheme == "HighContrast")
                {
                    // Same key rule as GetColor: numbers above 6 throw KeyNotFoundException.
                    color = SaturedColors[colorNumber];
                }
                else if (currentTheme == "ExpressionDark")
                {
                    color = SaturedDarkColors[colorNumber];
                }

            }
            else if (colorNumber == 0)
            {
                // Number 0 again gets a fixed value outside every table.
                if (currentTheme == "None")
                {
                    color = "#6A8FBE";
                }
                else if (currentTheme == "HighContrast")
                {
                    color = "#6A8FBE";
                }
                else if (currentTheme == "ExpressionDark")
                {
                    color = "#526689";
                }
            }

            return color;
        }
    }
}
