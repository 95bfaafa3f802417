/*
 * Holds receipt state only in private fields, which System.Text.Json neither reads nor writes, so
 * deserializing leaves these defaults.
 */
using System.Text.Json.Serialization;

namespace VelriVik.Mobile.InAppPurchase.Common.iOS.Notifications
{
    public class iOSUnifiedReceipt
    {
        string _latestReceipt = "";
        PendingRenewalInfo[] _pendingRenewalInfo = new PendingRenewalInfo[0];
        string _status = "";
        int _environmentInt = -1;
        LatestReceiptInfo[] _latestReceiptInfo = new LatestReceiptInfo[0];
    }
}
