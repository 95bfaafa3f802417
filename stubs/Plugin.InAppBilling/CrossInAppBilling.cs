// Stand-in for Plugin.InAppBilling: the entry point to the store.
namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        public static IInAppBilling Current { get; } = new InAppBillingImplementation();
    }
}
