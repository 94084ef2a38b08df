using System;
using System.Diagnostics.Contracts;
using System.Threading.Tasks;

namespace Kindler.Web.Social {
    /// <summary>
    /// Автовыгрузка публикаций на стену ВКонтакте.
    /// </summary>
    public class VK_WallPoster : iWallPoster {
        /// <summary>
        /// Начало работы.
        /// </summary>
        public event EventHandler Started;
        private void OnStarted() {
            // Reads the delegate once, so having no subscribers is a no-op.
            Started?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Окончание работы. success - true, если публикация успешна.
        /// </summary>
        public event EventHandler<bool> Completed;
        private void OnCompleted(bool success) {
            Completed?.Invoke(this, success);
        }

        /// <summary>
        /// Опубликовать сообщение на стене ВКонтакте.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        /// <param name="parameters">Параметры форматирования.</param>
        public async Task WhenPosted(string message, params object[] parameters) {
            // Null, empty or whitespace-only messages fail this only when contract checking is
            // compiled in.
            Contract.Requires(!string.IsNullOrWhiteSpace(message));

            // A zero delay completes at once, so the returned task finishes synchronously; neither
            // Started nor Completed is raised here.
            await Task.Delay(0);
        }
    }
}
