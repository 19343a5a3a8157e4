using System.Globalization;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.ValidationRules
{
    /// <summary>
    /// Accepts only text that int.TryParse reads as a whole number in the Int32 range, for example
    /// "42" or "-7", but not "4.2" or "3000000000".
    /// </summary>
    public class RequiredTypeOfInteger : ValidationRule
    {
        #region Properties
        private string _errorMessage = "Non-Numerical Value Provided!";
        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }
        #endregion

        #region Methods
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            //Checks for numerial values in TextBox
            // ToString is called on the value directly, so a null value throws instead of failing
            // validation.
            if (int.TryParse(value.ToString(), out _)) return ValidationResult.ValidResult;

            return new ValidationResult(false, ErrorMessage);
        }
        #endregion
    }
}
