/*
 * Extension methods that put a TextBox or ComboBox into WPF's error state, or take it out, without
 * running any validation rule. Each Show method builds a ValidationError against the control's
 * Text binding and passes it to Validation.MarkInvalid. Each Clear method calls
 * Validation.ClearInvalid on that same binding. The control needs a binding on its Text property
 * for the error to attach to.
 */
using System.Windows.Controls;
using System.Windows.Data;

namespace ELDALIA.CYTARIX.Batch.ValidationRules
{
    public static class FormValidation
    {
        /// <summary>
        ///     Forms the invalid control message.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="errorContent">Content of the error.</param>
        public static void ShowInvalidControlMessage(this TextBox control, object errorContent)
        {
            // The typed expression becomes the error's binding in error, while MarkInvalid takes
            // the base expression; both come from the same Text binding.
            var bExpr = BindingOperations.GetBindingExpression(control, TextBox.TextProperty);
            var bExprBase = BindingOperations.GetBindingExpressionBase(control, TextBox.TextProperty);
            // ExceptionValidationRule only labels the error here and is never run.
            var valError = new ValidationError(new ExceptionValidationRule(), bExpr);

            // The type must match exactly: a string is shown as given, and any other object has
            // its public ErrorMessage property read by reflection, so a rule from this namespace
            // can be passed in directly.
            if (errorContent.GetType() == typeof(string))
                valError.ErrorContent = errorContent;
            else
                valError.ErrorContent = errorContent.GetType().GetProperty("ErrorMessage").GetValue(errorContent, null);

            Validation.MarkInvalid(bExprBase, valError);
        }

        /// <summary>
        ///     Forms the invalid control message.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <param name="errorContent">Content of the error.</param>
        public static void ShowInvalidControlMessage(this ComboBox control, object errorContent)
        {
            var bExpr = BindingOperations.GetBindingExpression(control, ComboBox.TextProperty);
            var bExprBase = BindingOperations.GetBindingExpressionBase(control, ComboBox.TextProperty);
            var valError = new ValidationError(new ExceptionValidationRule(), bExpr);

            // Unlike the TextBox overload, the content is stored as given, with no ErrorMessage
            // lookup.
            valError.ErrorContent = errorContent;

            Validation.MarkInvalid(bExprBase, valError);
        }

        public static void ClearInvalidControlMessage(this TextBox control)
        {
            var bExprBase = BindingOperations.GetBindingExpressionBase(control, TextBox.TextProperty);

            // A TextBox with no Text binding is left unchanged.
            if (bExprBase != null)
                Validation.ClearInvalid(bExprBase);
        }

        public static void ClearInvalidControlMessage(this ComboBox control)
        {
            var bExprBase = BindingOperations.GetBindingExpressionBase(control, ComboBox.TextProperty);

            Validation.ClearInvalid(bExprBase);
        }
    }
}
