/*
 * Number helpers: ints stored as bools (non-zero is true), even and odd tests, English ordinal
 * suffixes, and short numbers with a K, M, B... suffix for the UI, optionally in a rich-text size
 * tag and rounded down or up at the shown precision.
 */
using System.Globalization;

namespace Rennotra.Math {
    public static class Math {
        static readonly string[] suffixes = { "", "K", "M", "B", "T", "Qa", "Qi", "Sx", "Sp", "Oc", "No", "Dc" };

        public static bool IntToBool(int value) {
            return value != 0;
        }

        public static int BoolToInt(bool value) {
            return value ? 1 : 0;
        }

        public static bool IsEven(int value) {
            return value % 2 == 0;
        }

        public static bool IsOdd(int value) {
            return value % 2 != 0;
        }

        /// <summary>
        /// "st", "nd", "rd" or "th" for a whole number: 1st, 2nd, 3rd, 4th, 11th, 12th, 13th, 21st, 112th.
        /// </summary>
        public static string GetLastIntegerSuffix(int value) {
            int lastTwo = System.Math.Abs(value % 100);
            if (lastTwo >= 11 && lastTwo <= 13) {
                return "th";
            }
            switch (lastTwo % 10) {
                case 1: return "st";
                case 2: return "nd";
                case 3: return "rd";
                default: return "th";
            }
        }

        /// <summary>
        /// Values under 1000 are shown whole; larger ones are divided by the highest power of 1000
        /// that fits and shown with up to <paramref name="decimals"/> decimals and the matching suffix,
        /// so 1234 with 2 decimals gives "1.23K" and 1500 gives "1.5K" ("1.50K" when
        /// keepTrailingZeros is set). A suffixSize above zero wraps the suffix in a size tag:
        /// "1.5&lt;size=50&gt;K&lt;/size&gt;". Rounding that reaches 1000 moves up a suffix: 999999
        /// gives "1M".
        /// </summary>
        public static string GetNumberWithSuffix(double value, int decimals, bool keepTrailingZeros = false, float suffixSize = -1f, bool spaceBeforeSuffix = false, RoundingType rounding = RoundingType.Default) {
            int tier = 0;
            double shown = Round(value, 0, rounding);
            while (System.Math.Abs(shown) >= 1000 && tier < suffixes.Length - 1) {
                tier++;
                shown = Round(value / System.Math.Pow(1000, tier), decimals, rounding);
            }

            string number = keepTrailingZeros && tier > 0
                ? shown.ToString("F" + decimals, CultureInfo.InvariantCulture)
                : shown.ToString(decimals > 0 ? "0." + new string('#', decimals) : "0", CultureInfo.InvariantCulture);

            if (tier == 0) {
                return number;
            }
            string suffix = suffixes[tier];
            if (suffixSize > 0) {
                suffix = "<size=" + suffixSize.ToString(CultureInfo.InvariantCulture) + ">" + suffix + "</size>";
            }
            return number + (spaceBeforeSuffix ? " " : "") + suffix;
        }

        static double Round(double value, int decimals, RoundingType rounding) {
            double scale = System.Math.Pow(10, decimals);
            // Trimmed to six decimals first, so 1.15 * 100 = 114.99999999999999 floors to 115.
            double scaled = System.Math.Round(value * scale, 6);
            switch (rounding) {
                case RoundingType.Down: return System.Math.Floor(scaled) / scale;
                case RoundingType.Up: return System.Math.Ceiling(scaled) / scale;
                default: return System.Math.Round(scaled, System.MidpointRounding.AwayFromZero) / scale;
            }
        }
    }
}
