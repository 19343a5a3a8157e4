/*
 * A WPF validation rule that fails a null or empty value with ErrorMessage, "Required!" unless
 * replaced, and passes everything else.
 */
using System.Globalization;
using System.Windows.Controls;
using ELDALIA.CYTARIX.Batch.Library.Extensions;

namespace ELDALIA.CYTARIX.Batch.ValidationRules
{
    public class Required : ValidationRule
    {
        #region Properties

        private string _errorMessage = "Required!";
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The culture is not used; emptiness is judged entirely by the IsNotNullorEmpty extension,
        /// so only that method decides which values pass.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            //Checks for Null or Empty Values
            if (!value.IsNotNullorEmpty()) return new ValidationResult(false, ErrorMessage);
            return ValidationResult.ValidResult;
        }
        #endregion
    }
}
