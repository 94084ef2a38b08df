/*
 * Lets the user search the archive's quotes, its collections or both with a case-insensitive
 * regular expression typed into a text box. Each text change restarts a one-second timer, and
 * Enter fires it at once. The timer callback runs InvokeAppropriateSearchingOperation with the
 * mode that was selected when the timer was created. That method picks a list and a predicate and
 * hands them to the shared searcher, which is exposed through Searcher. An empty query or a mode
 * change cancels the running search, and the searcher's Canceled handler then resets it and drops
 * the timer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Text.RegularExpressions;
using System.Diagnostics.Contracts;

using Kindler.Data;

namespace Kindler.UI
{
    public partial class SearchBarControl : UserControl
    {
        /// <summary>
        /// One searcher serves every search started by this control.
        /// </summary>
        private readonly iAsyncEventBasedSearcher<object> _searcher;
        /// <summary>
        /// The predicates read this field each time they test an item; it is not copied per search.
        /// </summary>
        private string CurrentSearchQuery;

        private TimerCallback _timerCallback;
        /// <summary>
        /// Null until a search is first scheduled and again after DisposeTimer; otherwise one
        /// one-shot timer is reused.
        /// </summary>
        private int _searchingDelay; private Timer _timer;

        /// <summary>
        /// Taken once at construction, and all searches read this object.
        /// </summary>
        private readonly DataTransferObject _archiveDataReference;
        private readonly RegexOptions _RegexOptions;
        #region ....ctor
        public SearchBarControl()
        {
            InitializeComponent();

            // The thread-safe searcher changes its result through the dispatcher, so the bound
            // list can be updated while a search runs on a pool thread.
            _searcher = new AsyncEventBasedSearcher<object>(threadSafety: true);
            _archiveDataReference = Archive.Data;
            _RegexOptions = RegexOptions.IgnoreCase;

            InitializeTimerParameters();
            ConfigureSearcherHandlers();
        }
        [ContractInvariantMethod]
        protected virtual void ObjectInvariant()
        {
            Contract.Invariant(_timerCallback.IsNotNull());
            Contract.Invariant(_searchingDelay >= 1000);
            Contract.Invariant(_searcher.IsNotNull());
        }
        #region methods
        private void ConfigureSearcherHandlers()
        {
            // On cancel, Reset runs on the UI thread through the dispatcher, then the pending
            // timer is dropped there too, so no delayed search fires later.
            _searcher.Canceled += (s, args) =>
            {
                Application.Current.Dispatcher.Invoke(() => _searcher.Reset());
                Application.Current.Dispatcher.Invoke(() => DisposeTimer());
            };
        }
        private void InitializeTimerParameters()
        {
            _timerCallback = new TimerCallback(InvokeAppropriateSearchingOperation);
            // Exactly 1000 ms, which satisfies the invariant that the delay is at least 1000; a
            // smaller value would break it.
            _searchingDelay = 1000;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focusing on load lets typing start a search without a click first.
            FocusOnTheSearchInput();
            e.Handled = true;
        }
        #region external interface
        public void FocusOnTheSearchInput()
        {
            this.SearchInput.Focus();
        }
        public iAsyncEventBasedSearcher<object> Searcher { get { return _searcher; } }
        public Object SearchMode { get { return SearchOptionsComboBox.SelectedItem; } }
        #endregion
        #region timer
        /// <summary>
        /// Disposing stops any pending callback, and nulling the field lets the next schedule
        /// create a fresh timer.
        /// </summary>
        private void DisposeTimer()
        {
            if (_timer.IsNotNull())
            {
                _timer.Dispose();
                _timer = null;
            }
        }
        /// <summary>
        /// Each call moves the single one-shot due time to 1000 ms from now. Keystrokes at 0, 300
        /// and 600 ms therefore yield one search at about 1600 ms.
        /// </summary>
        private void ResetTimerCountdown()
        {
            if (_timer.IsNull())
            {
                // The mode is captured as state when the timer is created; a later Change keeps
                // that first mode, so a mode change disposes the timer.
                _timer = new Timer(_timerCallback, SearchMode, _searchingDelay, Timeout.Infinite);
            }
            else _timer.Change(_searchingDelay, Timeout.Infinite); 
        }
        /// <summary>
        /// A due time of 0 runs the callback on a pool thread right away and replaces any pending
        /// delay.
        /// </summary>
        private void StartSearchingWithoutDelay()
        {
            if (_timer.IsNull())
            {
                _timer = new Timer(_timerCallback, SearchMode, 0, Timeout.Infinite);
            }
            else _timer.Change(0, Timeout.Infinite);
        }
        #endregion
        #region Async EventHandlers
        private void SearchInput_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                StartSearchingWithoutDelay();
            }
        }
        private async void SearchInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            CurrentSearchQuery = (sender as TextBox)?.Text;
            // no need to search, but we still need to cancel search
            if (string.IsNullOrWhiteSpace(CurrentSearchQuery))
            {
                await _searcher.WhenCurrentSearchingCanceled();
            }
            // we need to point out that searcher may still run after this method returns
            else
            {
                // A non-empty query schedules a search rather than starting one, so rapid typing
                // starts only one search.
                ResetTimerCountdown();
            }

            e.Handled = true;
        }
        private async void SearchOptionsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DisposeTimer();
            // The old search is canceled and awaited first, so the new mode's search does not
            // start while it is still in progress.
            if (_searcher.IsNotNull() && _searcher.IsInProgress)
                await _searcher.WhenCurrentSearchingCanceled();

            // we don't search if it was null or white space
            if (!string.IsNullOrWhiteSpace(CurrentSearchQuery))
                InvokeAppropriateSearchingOperation(searchMode: SearchMode);
            e.Handled = true;
        }
        #endregion
        #region InvokeAppropriateSearchingOperation
        // object, cause timer dirrectly have to invoke a TimerCallback
        // TimerCallback must have a single object parameter by design
        // object state - <effectively> is SearchOptionsComboBox.SelectedItem
        private async void InvokeAppropriateSearchingOperation(object searchMode)
        {
            // The state is the combo box's selected item, so unboxing relies on it being a
            // SearchOptionsEnum value.
            SearchOptionsEnum searchModeAsEnum = (SearchOptionsEnum)searchMode;
            // A query that is not a valid pattern, such as "C++", is not searched: the predicates'
            // Regex.IsMatch would throw on it.
            try { new Regex(CurrentSearchQuery); }
            catch (ArgumentException) { return; }

            // Only these three modes start a search; any other value returns without searching.
            if (searchModeAsEnum == SearchOptionsEnum.whatever)
            {
                ICollection<object> objects = await UniteAllQuotesAndAllCollectionsTogetherAsync();
                await _searcher.SearchAsync(objects, WhateverPredicate);
                return;
            }
            if (searchModeAsEnum == SearchOptionsEnum.collections)
            {
                // CollectionsPredicate
                await _searcher.SearchAsync(targetCollection: new List<object>(_archiveDataReference.CollectionsData), filteringLogic: CollectionsPredicate); return;
            }
            if (searchModeAsEnum == SearchOptionsEnum.quotes)
            {
                await _searcher.SearchAsync(targetCollection: new List<object>(_archiveDataReference.QuotesData.Values), filteringLogic: QuotesPredicate);
                return;
            }
        }
        private async Task<List<object>> UniteAllQuotesAndAllCollectionsTogetherAsync()
        {
            // Built on a pool thread, with collections before quotes and capacity preset to their
            // total; 40 quotes and 3 collections give 43.
            return await Task.Run(() =>
            {
                var _totalCapacity = _archiveDataReference.QuotesData.Count + _archiveDataReference.CollectionsData.Count;
                List<object> result = new List<object>(_totalCapacity);
                result.AddRange(_archiveDataReference.CollectionsData);
                result.AddRange(_archiveDataReference.QuotesData.Values);
                return result;
            });
        }
        #endregion InvokeAppropriateSearchingOperation
        #region predicates
        private bool WhateverPredicate(object targetObject)
        {
            Contract.Requires(targetObject.IsNotNull());

            // Quotes match on Content and collections on Title; any other object never matches.
            if (targetObject is Quote)
            {
                Quote target = targetObject as Quote;
                if (target.IsNull()) return false;
                return Regex.IsMatch(target.Content, CurrentSearchQuery, _RegexOptions);
            }
            if (targetObject is QuotesCollection)
            {
                QuotesCollection target = targetObject as QuotesCollection;
                if (target.IsNull())
                    return false;
                return Regex.IsMatch(target.Title, CurrentSearchQuery, _RegexOptions);
            }
            return false;
        }
        private bool CollectionsPredicate(object targetObject)
        {
            Contract.Requires(targetObject.IsNotNull());
            Contract.Requires(targetObject is QuotesCollection);
            Contract.Requires(!string.IsNullOrWhiteSpace((targetObject as QuotesCollection).Title));

            QuotesCollection target = targetObject as QuotesCollection;

            // IsMatch is not anchored, so a match anywhere counts: "war" matches "The War Years"
            // in any case.
            return Regex.IsMatch(target.Title, CurrentSearchQuery, _RegexOptions);
        }
        private bool QuotesPredicate(object targetObject)
        {
            Contract.Requires(targetObject.IsNotNull());
            Contract.Requires(targetObject is Quote);
            Contract.Requires(!string.IsNullOrWhiteSpace((targetObject as Quote).Content));

            Quote target = targetObject as Quote;

            // Same unanchored, case-insensitive matching as for collections, applied to the
            // quote's text.
            return Regex.IsMatch(target.Content, CurrentSearchQuery, _RegexOptions);
        }
        #endregion
        #endregion methods
        #endregion .....ctor
    }
}
