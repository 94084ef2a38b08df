using System;
using System.Threading.Tasks;

using System.Windows.Media.Animation;

namespace Kindler.Extensions
{
    public static class StoryboardClassExtensions
    {
        /// <summary>
        /// Allows we to aswait Storyboard as a Task.
        /// </summary>
        /// <param name="this">Storyboard to begin and await.</param>
        /// <returns>Task</returns>
        public static async Task BeginAsync(this Storyboard @this)
        {
            // TrySetResult ignores a second Completed event.
            var tcs = new TaskCompletionSource<object>();
            EventHandler lambda = (s, args) => tcs.TrySetResult(null);
            try
            {
                // Subscribed before Begin so a storyboard that ends at once still completes the
                // task.
                @this.Completed += lambda;
                @this.Begin();
                await tcs.Task;
            }
            finally
            {
                // Unsubscribes even if Begin throws, so the handler does not pile up on reuse.
                @this.Completed -= lambda;
            }
        }
    }
}
