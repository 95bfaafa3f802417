/*
 * An interface with no members, which RandomNumberProvider implements.
 */
namespace VelriVik.Common.Providers
{
    public interface IRandomNumberProvider
    {
    }
}
