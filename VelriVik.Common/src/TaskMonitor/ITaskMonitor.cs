/*
 * Declares no members; TaskMonitor implements it, and error handlers receive it.
 */
namespace VelriVik.Common.TaskMonitor
{
    public interface ITaskMonitor
    {
    }
}
