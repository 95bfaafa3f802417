/*
 * Declares a rule checking a value of T, with a settable validation message.
 */
namespace VelriVik.Mobile.Common.Shared.Infrastructure.Validation.Rules
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }
        bool Validate(T value);
    }
}
