/*
 * Drives AsyncEventBasedSearcher over a fixed list of three quotes: a search fills Result, in list
 * order, with the items the predicate accepts, and Progress is 100 when it ends. The cancel tests
 * block the predicate on a ManualResetEventSlim gate, so WhenCurrentSearchingCanceled is called
 * while an item is still being checked, then release it and check that Canceled is raised and that
 * the next search still works.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Kindler;
using Xunit;

namespace Kindler.Tests
{
    public class SearcherTests
    {
        static readonly List<object> Quotes = new List<object>
        {
            new Quote("1", "Book", "The sea was calm"),
            new Quote("2", "Book", "A storm came"),
            new Quote("3", "Book", "Seagulls cried"),
        };

        /// <summary>
        /// A case-insensitive regex on Content: "sea" matches "The sea was calm" and "Seagulls
        /// cried" but not "A storm came".
        /// </summary>
        static System.Predicate<object> Matching(string query) =>
            item => Regex.IsMatch(((Quote)item).Content, query, RegexOptions.IgnoreCase);

        [Fact]
        public async Task SearchFindsMatchesAndEachSearchStartsFromAnEmptyResult()
        {
            var searcher = new AsyncEventBasedSearcher<object>();

            await searcher.SearchAsync(Quotes, Matching("sea"));
            Assert.Equal(new[] { "1", "3" }, searcher.Result.Cast<Quote>().Select(q => q.Fingerprint));
            Assert.Equal(100, searcher.Progress);
            Assert.False(searcher.IsInProgress);

            // Result then holds only "2", so the first search's "1" and "3" were cleared.
            await searcher.SearchAsync(Quotes, Matching("^a storm"));
            Assert.Equal(new[] { "2" }, searcher.Result.Cast<Quote>().Select(q => q.Fingerprint));
        }

        [Fact]
        public async Task CancelWhileIdleRaisesCanceled()
        {
            var searcher = new AsyncEventBasedSearcher<object>();
            var canceled = false;
            searcher.Canceled += (s, e) => canceled = true;

            await searcher.WhenCurrentSearchingCanceled();

            Assert.True(canceled);
        }

        [Fact]
        public async Task CancelDuringASearchDropsLaterMatchesAndLetsTheNextSearchRun()
        {
            var searcher = new AsyncEventBasedSearcher<object>();
            var entered = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var gate = new ManualResetEventSlim();

            // The predicate signals on the first item and then waits, so cancel is asked while
            // that item is being checked; the predicate returns true, yet Result must stay empty.
            var search = searcher.SearchAsync(Quotes, item => { entered.TrySetResult(true); gate.Wait(); return true; });
            await entered.Task;
            var cancel = searcher.WhenCurrentSearchingCanceled();
            gate.Set();
            await cancel;
            await search;

            Assert.Empty(searcher.Result);
            Assert.False(searcher.IsInProgress);

            await searcher.SearchAsync(Quotes, Matching("gull"));
            Assert.Single(searcher.Result);
        }

        [Fact]
        public async Task CancelWhileTheLastItemIsScannedStillRaisesCanceled()
        {
            var searcher = new AsyncEventBasedSearcher<object>();
            var entered = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var gate = new ManualResetEventSlim();

            // Only the last item blocks here, so cancel arrives as the scan ends; the five-second
            // WhenAny makes a missing Canceled fail the test instead of hanging it.
            var search = searcher.SearchAsync(Quotes, item => { if (item == Quotes[2]) { entered.TrySetResult(true); gate.Wait(); } return true; });
            await entered.Task;
            var cancel = searcher.WhenCurrentSearchingCanceled();
            gate.Set();

            Assert.Same(cancel, await Task.WhenAny(cancel, Task.Delay(5000)));
            await search;

            await searcher.SearchAsync(Quotes, Matching("gull"));
            Assert.Single(searcher.Result);
        }
    }
}
