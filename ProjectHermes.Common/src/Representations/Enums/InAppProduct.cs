/*
 * Lists the purchasable products, each serialized as its number string and tagged with a
 * Description or StringValue. ToInAppProduct maps a store product id back to an enum member by
 * comparing it with each member's GetDescription result, ignoring case.
 */
using VelriVik.Common.ExtensionMethods;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace ProjectHermes.Common.Representations.Enums
{
    public enum InAppProduct
    {
        [EnumMember(Value = "0")]
        [Description("Unknown")]
        Unknown = 0,

        [EnumMember(Value = "1")]
        [StringValue("hermes_premium")]
        AppPremiumAccess = 1,

        [EnumMember(Value = "2")]
        [StringValue("hermes_premium")]
        Subscription = 2,

        [EnumMember(Value = "3")]
        [Description("com.velrivik.projecthermes.inappproduct.premium.monthly")]
        MonthlyPremium = 3,

        [EnumMember(Value = "4")]
        [Description("com.velrivik.projecthermes.inappproduct.premium.yearly")]
        YearlyPremium = 4,

        [EnumMember(Value = "5")]
        [Description("com.velrivik.projecthermes.inappproduct.premium.lifetime")]
        LifetimePremium = 5,
    }

    public static class InAppProductExtensionsMethods
    {
        public static InAppProduct ToInAppProduct(this string productId)
        {
            // Null, empty or whitespace ids skip the lookup.
            if (string.IsNullOrWhiteSpace(productId))
            {
                return InAppProduct.Unknown;
            }
            else
            {
                // When nothing matches, FirstOrDefault returns default(InAppProduct), which is
                // Unknown (0), so unmatched ids and blank ids both give Unknown.
                return ((InAppProduct[])Enum.GetValues(typeof(InAppProduct)))
                    .FirstOrDefault(x => String.Equals(x.GetDescription(), productId, StringComparison.InvariantCultureIgnoreCase));
            }
        }
    }
}
