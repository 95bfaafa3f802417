/*
 * Blob container kinds; Unknown (0) is the default that the validators reject.
 */
namespace ProjectHermes.Common.Messages.Enums
{
    public enum BlobContainerType
    {
        Unknown = 0,
        Photos = 1,
        Profile = 2,
    }
}
