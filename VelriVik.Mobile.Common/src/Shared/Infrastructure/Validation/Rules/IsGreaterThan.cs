/*
 * Validation rule that passes only for a non-null IComparable value strictly greater than a bound.
 * The bound is read through a getter on each call, so it may be fixed or computed, and the message
 * embeds its current value.
 */
using System;
using VelriVik.Mobile.Common.Shared.Localisation;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Validation.Rules
{
    public class IsGreaterThan<T> : ValidationRule<T>
    {
        private readonly Func<IComparable> _greaterThanGetter;

        public IsGreaterThan(IComparable greaterThanOrEqualTo)
        {
            _greaterThanGetter = () => greaterThanOrEqualTo;
        }

        public IsGreaterThan(Func<IComparable> greaterThanGetter)
        {
            _greaterThanGetter = greaterThanGetter;
        }

        public override bool ValidateValue(T value)
        {
            if (value == null)
            {
                return false;
            }

            // Set only after the null check, so a null value fails with whatever message was set
            // before.
            ValidationMessage = string.Format(Localisation.Common.GreaterThanValidation, _greaterThanGetter.Invoke());

            if (value is IComparable comparable)
            {
                // With a bound of 5, the value 6 passes and 5 fails.
                return comparable.CompareTo(_greaterThanGetter.Invoke()) > 0;
            }

            return false;
        }

    }
}
