/*
 * Runs a predicate over a collection on a worker thread and gathers the matches into an observable
 * Result, reporting Progress and IsInProgress through PropertyChanged. The constructor attaches
 * handlers to the class's own Started, MatchFound, Canceled and Completed events. These handlers
 * clear and fill Result and switch IsInProgress, either directly or through the application
 * dispatcher. A SearchAsync call made while a scan runs first raises the shared _CancelQuery flag.
 * The running loop sees the flag and raises Canceled, and the Canceled handler lowers the flag
 * again before the new scan starts.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Diagnostics.Contracts;

namespace Kindler
{
    public sealed class AsyncEventBasedSearcher<T> : iAsyncEventBasedSearcher<T>, iProgressReporter<double>, System.ComponentModel.INotifyPropertyChanged
    {
        private readonly bool _IsInitialized;
        private double _Progress;
        private bool _IsInProgress;

        private ObservableCollection<T> _Result;

        private bool _CancelQuery;

        public AsyncEventBasedSearcher(bool threadSafety = false)
        {
            _Result = new ObservableCollection<T>();

            // With threadSafety set, Reset and additions to Result go through Dispatcher.Invoke,
            // and a match already in Result is not added again.
            if (threadSafety)
            {
                AttachThreadSafeHandlers();
            }
            else
            {
                AttachThreadUnsafeHandlers();
            }

            _IsInitialized = true;
        }
        private void AttachThreadSafeHandlers()
        {
            if (!_IsInitialized)
            {
                Started += (sender, _args) =>
                {
                    Application.Current.Dispatcher.Invoke(() => Reset());
                    IsInProgress = true;
                };
                MatchFound += (sender, foundedObject) =>
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (!_Result.Contains(foundedObject))
                        {
                            _Result.Add(foundedObject);
                        }
                    }
                    );
                };
                Canceled += (sender, _args) =>
                {
                    IsInProgress = false;
                    // The Canceled handlers are the only code that lowers this flag, so a raised
                    // cancel holds until a Canceled event arrives.
                    _CancelQuery = false;
                };
                Completed += (sender, _args) => IsInProgress = false;
            }
        }
        private void AttachThreadUnsafeHandlers()
        {
            if (!_IsInitialized)
            {
                Started += (sender, _args) =>
                {
                    Reset();
                    IsInProgress = true;
                };
                MatchFound += (sender, foundedObject) => _Result.Add(foundedObject);
                Canceled += (sender, _args) =>
                {
                    IsInProgress = false;
                    _CancelQuery = false;
                };
                Completed += (sender, _args) => IsInProgress = false;
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public double Progress
        {
            get { return _Progress; }
            set
            {
                _Progress = value;
                OnPropertyChanged("Progress");
            }
        }

        // Interface events implementation
        public event EventHandler Started;
        public void OnStarted()
        {
            Started?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<T> MatchFound;
        public void OnMatchFound(T foundedObject)
        {
            // Matches reported after a cancel was requested are dropped.
            if (!_CancelQuery)
            {
                MatchFound?.Invoke(this, foundedObject);
            }
        }

        public event EventHandler Completed;
        public void OnCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Canceled;
        public void OnCanceled()
        {
            Canceled?.Invoke(this, EventArgs.Empty);
        }
        public async Task WhenCurrentSearchingCanceled()
        {
            // When no scan is running, the else branch raises Canceled directly, which still
            // clears the flag and IsInProgress.
            if (IsInProgress)
            {
                // The handler from the constructor was subscribed first, so it has already cleared
                // _CancelQuery and IsInProgress when this task completes.
                var tcs = new TaskCompletionSource<object>();
                EventHandler lambda = (s, args) => tcs.TrySetResult(null);

                try
                {
                    Canceled += lambda;
                    _CancelQuery = true;

                    await tcs.Task;
                }
                finally
                {
                    Canceled -= lambda;
                }
            }
            else OnCanceled();
        }

        public bool IsInProgress
        {
            get { return _IsInProgress; }
            set
            {
                _IsInProgress = value;
                OnPropertyChanged("IsInProgress");
            }
        }

        public ObservableCollection<T> Result => _Result;

        public async Task SearchAsync(ICollection<T> targetCollection, Predicate<T> filteringLogic)
        {
            Contract.Requires(targetCollection.IsNotNull());
            Contract.Requires(filteringLogic.Method.IsNotNull());

            if (IsInProgress)
            {
                await WhenCurrentSearchingCanceled();
            }

            OnStarted();

            await Task.Run(new Action(
                delegate
                {
                    // An OperationCanceledException thrown in here, for example by filteringLogic,
                    // ends the scan quietly, and OnCompleted still runs.
                    try
                    {
                        // counter counts items read, not matches: with 4 items Progress goes 25,
                        // 50, 75, 100. An empty collection skips the loop, so Progress stays at
                        // the 0 set by Reset.
                        int counter = 0;
                        foreach (var item in targetCollection)
                        {
                            if (_CancelQuery)
                            {
                                OnCanceled();
                                return;
                            }

                            counter++;
                            if (filteringLogic(item))
                            {
                                OnMatchFound(item);
                            }

                            // Set on the worker thread, so PropertyChanged for Progress is raised
                            // off the UI thread.
                            Progress = ((double)counter / targetCollection.Count) * 100;
                        }

                        // A cancel that arrives while the last item is scanned is not seen by the
                        // loop, so it is answered here.
                        if (_CancelQuery)
                        {
                            OnCanceled();
                        }
                    }
                    catch (OperationCanceledException) { }
                }
                )
            ).ConfigureAwait(false);

            // Also runs after a cancelled scan. Because of ConfigureAwait(false), it may run on a
            // thread-pool thread.
            OnCompleted();
        }
        public void Reset()
        {
            _Result.Clear();
            Progress = 0;
        }
    }
}
