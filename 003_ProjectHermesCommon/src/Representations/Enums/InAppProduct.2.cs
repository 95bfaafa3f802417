using System.ComponentModel;

namespace ProjectHermes.Common.Representations.Enums
{
    public enum InAppProduct
    {
        /// <summary>
        /// Each Description holds the store product id. Changing one breaks matching against
        /// purchases made under the old id.
        /// </summary>
        [Description("Unknown")]
        Unknown,

        [Description("com.velrivik.projecthermes.inappproduct.premium.monthly")]
        MonthlyPremium,

        [Description("com.velrivik.projecthermes.inappproduct.premium.yearly")]
        YearlyPremium,

        [Description("com.velrivik.projecthermes.inappproduct.premium.lifetime")]
        LifetimePremium,
    }
}
