/*
 * String helpers that shorten long text by keeping both ends, and that cut a backslash-separated
 * path down to its last segment.
 */
namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class StringExtensions
    {
        public static string AbbreviateMiddle (this string source, int maxReturnCharacters = 50)
        {
            string result = source;
            if (source.Length > maxReturnCharacters)
            {
                string start = source.Substring(0, maxReturnCharacters / 2);
                // With the default of 50 and a 60-character string, the first 25 and last 25
                // characters are kept around " ... ", giving 55 characters.
                string end = source.Substring(source.Length - maxReturnCharacters / 2, maxReturnCharacters / 2);
                result = start + " ... " + end;
            }

            return result;
        }

        public static string RemoveFilePath (this string source)
        {
            var fileArray = source.Split('\\');
            return fileArray[fileArray.Length -1];
        }
    }
}
