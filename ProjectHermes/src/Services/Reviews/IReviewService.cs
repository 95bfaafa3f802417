/*
 * Increments an event counter synchronously and asynchronously attempts to show a review prompt.
 */
using System.Threading.Tasks;

namespace ProjectHermes.Services.Reviews
{
    public interface IReviewService
    {
        void IncrementEventCounter();
        Task AttemptShowReviewPrompt();
    }
}
