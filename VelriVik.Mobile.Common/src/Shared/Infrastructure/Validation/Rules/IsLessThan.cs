/*
 * Validation rule that passes only for a non-null IComparable value strictly below a bound. The
 * bound is read through a getter on each validation, and the message embeds the bound's current
 * value.
 */
using System;
using VelriVik.Mobile.Common.Shared.Localisation;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Validation.Rules
{
    public class IsLessThan<T> : ValidationRule<T>
    {
        private readonly Func<IComparable> _lessThanGetter;

        public IsLessThan(IComparable greaterThanOrEqualTo)
        {
            _lessThanGetter = () => greaterThanOrEqualTo;
        }

        public IsLessThan(Func<IComparable> lessThanGetter)
        {
            _lessThanGetter = lessThanGetter;
        }

        public override bool ValidateValue(T value)
        {
            if (value == null)
            {
                return false;
            }

            ValidationMessage = string.Format(Localisation.Common.LessThanValidation, _lessThanGetter.Invoke());

            if (value is IComparable comparable)
            {
                // With a bound of 5, the value 4 passes and 5 fails.
                return comparable.CompareTo(_lessThanGetter.Invoke()) < 0;
            }

            return false;
        }

    }
}
