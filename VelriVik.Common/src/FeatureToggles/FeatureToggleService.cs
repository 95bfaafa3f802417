/*
 * An empty implementation of IFeatureToggleService; it declares no members.
 */
namespace VelriVik.Common.FeatureToggles
{
    public class FeatureToggleService : IFeatureToggleService
    {
    }
}
