/*
 * Marks any FrameworkElement invalid by binding a private attached property to the element's own
 * Tag and flagging that binding with an error. FormIsValid reads the error state of that binding,
 * and ClearValidation removes the binding. An element counts as checked only after MarkInvalid has
 * run on it and before it is cleared. An optional Label shows or blanks the message to match.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ELDALIA.CYTARIX.Batch.ValidationRules
{
    public static class ManualValidation
    {
        /// <summary>
        /// Exists only to carry the binding that holds the error; its value is never read.
        /// </summary>
        private static readonly DependencyProperty DummyProperty =
            DependencyProperty.RegisterAttached("DummyProperty", typeof(object), typeof(ManualValidation),
                new PropertyMetadata());

        public static void MarkInvalid(FrameworkElement element, Label errLabel, string errorContent)
        {
            // OneWay from the element's own Tag keeps the dummy binding from pushing any value
            // into the element.
            var binding = new Binding("Tag")
            {
                Source = element,
                Mode = BindingMode.OneWay
            };
            BindingOperations.SetBinding(element, DummyProperty, binding);
            var expr = element.GetBindingExpression(DummyProperty);
            // The attached rule always reports valid, so the error stays on the binding until
            // something clears it.
            var validationError = new ValidationError(new DummyValidationRule(), binding, errorContent, null);
            // Also shown in the label, so the message is visible even where no error template
            // displays it.
            Validation.MarkInvalid(expr, validationError);
            if (errLabel != null)
                errLabel.Content = validationError.ErrorContent;
        }

        /// <summary>
        /// Gives null if any element has no dummy binding; otherwise false if any binding has an
        /// error, else true. For example, three marked elements with one error give false, one
        /// unmarked element gives null whatever the others hold, and an empty list gives true.
        /// </summary>
        public static bool? FormIsValid(List<FrameworkElement> requiredElements)
        {
            var validResults = new List<bool?>();
            foreach (var element in requiredElements)
                if (BindingOperations.GetBindingExpression(element, DummyProperty) != null)
                    validResults.Add(BindingOperations
                        .GetBindingExpression(element, DummyProperty).HasValidationError);
                else
                    validResults.Add(null);


            // if any errors exists in passing requiredElements form is not valid
            if (!validResults.Contains(null))
                if (validResults.Where(x => x == true).Count() > 0)
                    return false;
                else
                    return true;
            return null;
        }

        public static void ClearValidation(FrameworkElement element, Label errLabel)
        {
            // Removing the binding makes FormIsValid treat this element as unmarked, so it adds
            // null for it.
            BindingOperations.ClearBinding(element, DummyProperty);
            if (errLabel != null)
                errLabel.Content = string.Empty;
        }

        private class DummyValidationRule : ValidationRule
        {
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                return ValidationResult.ValidResult;
            }
        }
    }
}
