/*
 * Wraps a bindable value together with a list of rules and the resulting error state, raising
 * PropertyChanged so a UI can bind to Value, IsValid and the error texts. Validate runs every rule
 * against the current value, keeps the distinct messages of the failing ones and sets IsValid from
 * whether any remain. With CleanOnChange on, assigning Value resets IsValid to true without
 * validating, so the invalid state stays hidden until the next Validate call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text;
using VelriVik.Mobile.Common.Shared.Infrastructure.MVVM;
using VelriVik.Mobile.Common.Shared.Infrastructure.Validation.Rules;

namespace VelriVik.Mobile.Common.Shared.Infrastructure.Validation
{
    public class ValidatableObject<T> : IValidatable, INotifyPropertyChanged
    {
        private IReadOnlyCollection<string> _errors;
        private T _value;
        private bool _isValid;

        public ValidatableObject()
        {
            _isValid = true;
            _errors = new List<string>();
        }

        public IReadOnlyCollection<string> Errors
        {
            get => _errors;
            set
            {
                _errors = value;
                // FormattedErrors is computed from Errors, so it is notified together with it.
                RaisePropertyChanged(() => Errors);
                RaisePropertyChanged(() => FormattedErrors);
            }
        }

        public string FormattedErrors
        {
            get
            {
                var builder = new StringBuilder();

                // Each message goes on its own line, in the collection's enumeration order.
                foreach (var error in Errors)
                {
                    builder.AppendLine(error);
                }

                return builder.ToString();
            }
        }
        
        public T Value
        {
            get => _value; 
            set
            {
                _value = value;
                RaisePropertyChanged(() => Value);

                if (CleanOnChange)
                {
                    IsValid = true; //so no validation message is shown until user tries to submit data
                }
            }
        }

        public bool IsValid
        {
            get => _isValid;
            set
            {
                _isValid = value; RaisePropertyChanged(() => IsValid);
            }
        }
        public IList<IValidationRule<T>> Validations { get; set; } = new List<IValidationRule<T>>();
        public bool CleanOnChange { get; set; } = true;
        public bool Validate()
        {
            // The HashSet drops duplicate messages, so two failing rules with the same text show
            // it once; replacing Errors instead of mutating it is what raises the change
            // notifications.
            Errors = new HashSet<string>(Validations.Where(v => !v.Validate(Value)).Select(v => v.ValidationMessage).ToList());
            IsValid = !Errors.Any();
            return IsValid;
        }

        #region PropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged<TU>(Expression<Func<TU>> propertyExpression)
        {
            // Only a direct member access such as () => Value is accepted; the member's name
            // becomes the notified property name.
            if (!(propertyExpression.Body is MemberExpression memberExpression))
            {
                throw new ArgumentException("propertyExpression should represent access to a member");
            }

            RaisePropertyChanged(memberExpression.Member.Name);
        }

        #endregion
        #region JetBrains Annotations

        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
