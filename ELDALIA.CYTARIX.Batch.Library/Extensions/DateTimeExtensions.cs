using System;

namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class DataTimeExtensions
    {
        /// <summary>
        /// Builds a timestamp with dots and an underscore so it can be used in file names, as
        /// MM.dd.yyyy_HH.mm.ss. For example, 5 Mar 2024 at 09:07:03 gives "03.05.2024_09.07.03".
        /// </summary>
        public static string WindowsSafe(this DateTime source)
        {

            var formatDate = source;
            var mMonth = formatDate.Month.ToString().Length > 1 ? formatDate.Month.ToString() : $"0{formatDate.Month.ToString()}";
            var dDay = formatDate.Day.ToString().Length > 1 ? formatDate.Day.ToString() : $"0{formatDate.Day.ToString()}";
            var hHour = formatDate.Hour.ToString().Length > 1 ? formatDate.Hour.ToString() : $"0{formatDate.Hour.ToString()}";
            var mMinute = formatDate.Minute.ToString().Length > 1 ? formatDate.Minute.ToString() : $"0{formatDate.Minute.ToString()}";
            var sSecond = formatDate.Second.ToString().Length > 1 ? formatDate.Second.ToString() : $"0{formatDate.Second.ToString()}";
            return $"{mMonth}.{dDay}.{formatDate.Year}_{hHour}.{mMinute}.{sSecond}";

        }

    }
}
