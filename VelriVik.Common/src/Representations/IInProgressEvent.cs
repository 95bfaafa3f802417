namespace VelriVik.Common.Representations
{
    /// <summary>
    /// An event that can still be running, such as a sleep or a breast feed.
    /// </summary>
    public interface IInProgressEvent
    {
        bool IsInProgress { get; }
    }
}
