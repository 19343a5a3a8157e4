namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Keeps half of the limit from each end. E.g. 60 chars with limit 50 gives 25 + " ... " +
        /// 25 = 55 chars.
        /// </summary>
        public static string AbbreviateMiddle (this string source, int maxReturnCharatcers = 50)
        {
            string ret = source;
            if (source.Length > maxReturnCharatcers)
            {
                string f = source.Substring(0, maxReturnCharatcers / 2);
                string l = source.Substring(source.Length - maxReturnCharatcers / 2, maxReturnCharatcers / 2);
                ret = f + " ... " + l;
            }

            return ret;
        }

        /// <summary>
        /// Splits only on backslash. A string with none comes back unchanged.
        /// </summary>
        public static string RemoveFilePath (this string source)
        {
            var fileArray = source.Split('\\');
            return fileArray[fileArray.Length -1];
        }
    }
}
