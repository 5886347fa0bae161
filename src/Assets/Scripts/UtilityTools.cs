/*
 * Helpers for money display, offline time and necromancy XP. GetNumberDetails splits a number into
 * a value and a scale word, picked by its power of a thousand; TimeSpentOffline measures from a
 * stored local time to now; the XP helpers give the cost of one level and the total earned up to a
 * given level and XP.
 */
using System;

namespace UtilityTools
{
    public static class MoneyTools
    {
        static readonly string[] scales = {
            "Million", "Billion", "Trillion", "Quadrillion", "Quintillion", "Sextillion", "Septillion", "Octillion",
            "Nonillion", "Decillion", "Undecillion", "Duodecillion", "Tredecillion", "Quattuordecillion", "Quindecillion",
            "Sexdecillion", "Septendecillion", "Octodecillion", "Novemdecillion", "Vigintillion"
        };

        public static NumberDetails GetNumberDetails(double number)
        {
            if (Math.Abs(number) < 1e6)
            {
                // Below a million the full value is kept with two decimals and no scale word.
                return new NumberDetails(number.ToString("#,##0.00"), string.Empty);
            }
            // For 2.5e9, log10 is about 9.4, a third of that floors to 3, and minus 2 gives 1, so
            // the text is 2.500 with Billion.
            int scale = (int)Math.Floor(Math.Log10(Math.Abs(number)) / 3) - 2;
            if (scale >= scales.Length)
            {
                // A scale of 20 or more, from 1e66 up, is past the last word and shown as an
                // exponent instead.
                return new NumberDetails(number.ToString("0.000e0"), string.Empty);
            }
            return new NumberDetails((number / Math.Pow(1000, scale + 2)).ToString("0.000"), scales[scale]);
        }
    }

    public static class TimeTools
    {
        public static TimeSpan TimeSpentOffline(DateTime lastTimeOnline)
        {
            // Both times are local, so the stored time must have been taken with DateTime.Now as
            // well.
            return DateTime.Now - lastTimeOnline;
        }
    }

    public static class NecromancyTools
    {
        public static float COOLDOWN_TIME_SECONDS = 10;
        public static int BaseLevelXP = 100;

        // XP needed to go from _level to the next one
        public static int CalculateXpToLevel(int _level)
        {
            // Level 4 needs 100 times 4 to the power 1.5, which is 800 XP; the cast drops any
            // fraction.
            return (int)(BaseLevelXP * Math.Pow(_level, 1.5));
        }

        public static int CalculateTotalXp(int _level, int _currentXp)
        {
            int total = _currentXp;
            // Adds the cost of every level below _level: level 3 with 50 XP gives 100 plus 282
            // plus 50, or 432.
            for (int i = 1; i < _level; i++)
            {
                total += CalculateXpToLevel(i);
            }
            return total;
        }
    }
}
