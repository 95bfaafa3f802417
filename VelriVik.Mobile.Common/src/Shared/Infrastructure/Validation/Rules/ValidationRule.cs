/*
 * Base validation rule with an optional guard set by When: if the guard returns false the rule
 * passes without checking the value, otherwise ValidateValue decides.
 */
using System;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Validation.Rules
{
    public abstract class ValidationRule<T> : IValidationRule<T>
    {
        private Func<bool> _condition;

        public abstract bool ValidateValue(T value);

        public virtual string ValidationMessage { get; set; } = "";

        public virtual bool Validate(T value)
        {
            if (_condition?.Invoke() == false)
                return true;

            return ValidateValue(value);
        }

        public ValidationRule<T> When(Func<bool> condition)
        {
            // A second When call replaces the first guard; returning this allows chaining on
            // construction.
            _condition = condition;
            return this;
        }
    }
}
