/*
 * Implements IRandomNumberProvider, which asks for nothing, and adds no members.
 */
namespace VelriVik.Common.Providers
{
    public class RandomNumberProvider : IRandomNumberProvider
    {
    }
}
