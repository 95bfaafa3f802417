/*
 * Declares an IsValid flag and a Validate method returning a bool.
 */
namespace VelriVik.Mobile.Common.Shared.Infrastructure.Validation
{
    public interface IValidatable
    {
        bool IsValid { get; }
        bool Validate();
    }
}
