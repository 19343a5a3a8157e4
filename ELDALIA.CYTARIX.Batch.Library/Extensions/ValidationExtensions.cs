/*
 * Reports whether a value is present: null gives false, any non-string gives true, and a string
 * gives false when it is empty or only whitespace.
 */
namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class ValidationExtensions
    {
        public static bool IsNotNullorEmpty (this object source, bool nullAllowed = false)
        {
            if (source != null)
            {
                if (source.GetType() == typeof(string))
                {
                    // With nullAllowed set, every non-null string, even an empty one, returns
                    // true.
                    if (nullAllowed)
                    {
                        return true;
                    }

                    if (string.IsNullOrEmpty(source.ToString().Trim()))
                    {
                        return false;
                    }
                    return true;
                }

                return true;
            }

            return false;
        }
    }
}
