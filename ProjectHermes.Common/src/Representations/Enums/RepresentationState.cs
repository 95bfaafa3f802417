/*
 * Active is zero, so records default to active unless marked Deleted.
 */
namespace ProjectHermes.Common.Representations.Enums
{
    public enum RepresentationState
    {
        Active = 0,
        Deleted = 1,
    }
}
