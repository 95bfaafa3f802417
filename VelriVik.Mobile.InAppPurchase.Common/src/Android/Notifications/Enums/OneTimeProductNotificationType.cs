namespace VelriVik.Mobile.InAppPurchase.Common.Android.Notifications.Enums
{
    /// <summary>
    /// The numbers match the Play wire codes, so never renumber them.
    /// </summary>
    public enum OneTimeProductNotificationType
    {
        Unknown = 0,
        Purchased = 1,
        // Note: Canceled, is described as "A purchase was canceled"
        // But instead actually means I believe: "voided, or was charged back" (A refund)
        Canceled = 2
    }
}
