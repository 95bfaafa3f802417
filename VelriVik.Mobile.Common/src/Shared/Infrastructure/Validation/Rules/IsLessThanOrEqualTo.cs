/*
 * Validation rule that passes for a non-null IComparable value at or below a bound. The bound is
 * read through a getter each time the rule is validated, so it can be fixed or computed.
 */
using System;
using VelriVik.Mobile.Common.Shared.Localisation;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Validation.Rules
{
    public class IsLessThanOrEqualTo<T> : ValidationRule<T>
    {
        private readonly Func<IComparable> _lessThanOrEqualToGetter;

        public IsLessThanOrEqualTo(IComparable lessThanOrEqualTo)
        {
            _lessThanOrEqualToGetter = () => lessThanOrEqualTo;
        }

        public IsLessThanOrEqualTo(Func<IComparable> lessThanOrEqualToGetter)
        {
            _lessThanOrEqualToGetter = lessThanOrEqualToGetter;
        }

        public override bool ValidateValue(T value)
        {
            if (value == null)
            {
                return false;
            }

            ValidationMessage = string.Format(Localisation.Common.LessThanOrEqualToValidation, _lessThanOrEqualToGetter.Invoke());

            if (value is IComparable comparable)
            {
                // A CompareTo result of zero passes, so with a bound of 10 the value 10 is valid
                // and 11 is not.
                return comparable.CompareTo(_lessThanOrEqualToGetter.Invoke()) <= 0;
            }

            // Values that do not implement IComparable always fail.
            return false;
        }
    }
}
