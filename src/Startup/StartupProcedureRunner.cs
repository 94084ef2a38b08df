/*
 * Runs the startup tasks (archive deserialization and config loading, both begun as soon as the
 * runner is constructed) and raises SuccessfulStart once all of them have completed.
 * WhenSuccessfullyStarted is the only path that raises the event; if any task faults, its
 * exception propagates from that method and the event is not raised.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics.Contracts;


namespace Kindler.Startup
{
    public sealed class StartupProcedureRunner
    {
        readonly List<Task> _StartupTasks;

        public StartupProcedureRunner(EventHandler successfulStartHandler)
        {
            SuccessfulStart += successfulStartHandler;

            _StartupTasks = new List<Task>
            {
                Archive.WhenDeserialized(),
                Config.ConfigHelper.WhenConfigLoaded(),
            };
        }

        public event EventHandler SuccessfulStart;
        void OnSuccessfulStart()
        {
            SuccessfulStart?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Задача выполняется после успешного прохождения всех задач, необходимых для запуска программы.
        /// </summary>
        public async Task WhenSuccessfullyStarted()
        {
            var tcs = new TaskCompletionSource<object>();

            EventHandler handler = null;
            // This handler is added after the constructor's handler, so that one runs first; this
            // one completes tcs synchronously while OnSuccessfulStart runs, so the later await
            // returns at once.
            handler = (s, e) => tcs.TrySetResult(null);
            SuccessfulStart += handler;

            try
            {
                await Task.WhenAll(_StartupTasks);
                OnSuccessfulStart();
                await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                SuccessfulStart -= handler;
            }
        }

        [ContractInvariantMethod]
        protected void ObjectInvariant()
        {
            Contract.Invariant(SuccessfulStart.IsNotNull());
            Contract.Invariant(_StartupTasks.IsNotNull());
        }
    }
}
