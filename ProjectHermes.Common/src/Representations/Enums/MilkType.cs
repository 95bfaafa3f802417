/*
 * Milk kinds whose Display attributes point by name to CommonResources entries for localized
 * descriptions. Both is 3, which numerically equals BreastMilk | Formula, although the enum is not
 * marked Flags.
 */
using System.ComponentModel.DataAnnotations;

namespace ProjectHermes.Common.Representations.Enums
{
    public enum MilkType
    {
        [Display(Description = nameof(CommonResources.MilkType_Unknown), ResourceType = typeof(CommonResources))]
        Unknown = 0,

        [Display(Description = nameof(CommonResources.MilkType_BreastMilk), ResourceType = typeof(CommonResources))]
        BreastMilk = 1,

        [Display(Description = nameof(CommonResources.MilkType_Formula), ResourceType = typeof(CommonResources))]
        Formula = 2,

        [Display(Description = nameof(CommonResources.MilkType_Both), ResourceType = typeof(CommonResources))]
        Both = 3,
    }
}
