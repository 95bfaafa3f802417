/*
 * Required-field rule that fails for null, for strings that are empty or only whitespace, and for
 * any value equal to its type's default, such as 0 or false.
 */
using System.Collections.Generic;
using VelriVik.Mobile.Common.Shared.Localisation;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Validation.Rules
{
    public class IsNotNullOrEmptyRule<T> : ValidationRule<T>
    {
        public override string ValidationMessage { get; set; } = Localisation.Common.Required;

        public override bool ValidateValue(T value)
        {
            return value switch
            {
                null => false,
                string t => !string.IsNullOrWhiteSpace(t),
                _ => !EqualityComparer<T>.Default.Equals(value, default)
            };
        }
    }
}
