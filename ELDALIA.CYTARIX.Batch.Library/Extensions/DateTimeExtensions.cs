/*
 * Formats a date and time for file names, using dots and an underscore where slashes and colons
 * would be, in month.day.year_hour.minute.second order.
 */
using System;

namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class DateTimeExtensions
    {
        public static string WindowsSafe(this DateTime source)
        {

            // Each part shorter than two digits gets a leading zero: hour 9, minute 7, second 3
            // give 09.07.03 after the underscore. The year is used as it stands.
            var month = source.Month.ToString().Length > 1 ? source.Month.ToString() : $"0{source.Month.ToString()}";
            var day = source.Day.ToString().Length > 1 ? source.Day.ToString() : $"0{source.Day.ToString()}";
            var hour = source.Hour.ToString().Length > 1 ? source.Hour.ToString() : $"0{source.Hour.ToString()}";
            var minute = source.Minute.ToString().Length > 1 ? source.Minute.ToString() : $"0{source.Minute.ToString()}";
            var second = source.Second.ToString().Length > 1 ? source.Second.ToString() : $"0{source.Second.ToString()}";
            return $"{month}.{day}.{source.Year}_{hour}.{minute}.{second}";

        }

    }
}
