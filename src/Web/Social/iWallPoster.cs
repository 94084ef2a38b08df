using System;
using System.Threading.Tasks;

namespace Kindler.Web.Social {
    /// <summary>
    /// Автомат публикаций чего-либо на некоторой «стене».
    /// </summary>
    public interface iWallPoster {
        /// <summary>
        /// Начало работы.
        /// </summary>
        event EventHandler Started;

        /// <summary>
        /// Окончание работы. success - true, если публикация успешна.
        /// </summary>
        event EventHandler<bool> Completed;

        /// <summary>
        /// Опубликовать сообщение на стене.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        /// <param name="parameters">Параметры форматирования.</param>
        Task WhenPosted(string message, params object[] parameters);
    }
}
