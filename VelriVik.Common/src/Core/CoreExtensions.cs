namespace VelriVik.Core.Extensions
{
    /// <summary>
    /// The app imports this namespace; nothing from it is called.
    /// </summary>
    public static class CoreExtensions
    {
    }
}
