/*
 * An interface with no members, which FeatureToggleService implements.
 */
namespace VelriVik.Common.FeatureToggles
{
    public interface IFeatureToggleService
    {
    }
}
