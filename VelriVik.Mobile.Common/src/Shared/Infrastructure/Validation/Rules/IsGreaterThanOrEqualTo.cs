/*
 * Validation rule that passes for a non-null IComparable value at or above a bound. The bound is
 * read through a getter at each call, so it can follow changing state, and the message shows the
 * current bound.
 */
using System;
using VelriVik.Mobile.Common.Shared.Localisation;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Validation.Rules
{
    public class IsGreaterThanOrEqualTo<T> : ValidationRule<T>
    {
        private readonly Func<IComparable> _greaterThanOrEqualToGetter;

        public IsGreaterThanOrEqualTo(IComparable greaterThanOrEqualTo)
        {
            _greaterThanOrEqualToGetter = () => greaterThanOrEqualTo;
        }

        public IsGreaterThanOrEqualTo(Func<IComparable> greaterThanOrEqualToGetter)
        {
            _greaterThanOrEqualToGetter = greaterThanOrEqualToGetter;
        }

        public override bool ValidateValue(T value)
        {
            if (value == null)
            {
                return false;
            }

            ValidationMessage = string.Format(Localisation.Common.GreaterThanOrEqualToValidation, _greaterThanOrEqualToGetter.Invoke());

            if (value is IComparable comparable)
            {
                // A CompareTo result of zero passes, so with a bound of 10 the value 10 is valid
                // and 9 is not.
                return comparable.CompareTo(_greaterThanOrEqualToGetter.Invoke()) >= 0;
            }

            // Values that do not implement IComparable always fail.
            return false;
        }
    }
}
