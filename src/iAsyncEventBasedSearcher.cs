/*
 * Contract for a cancellable asynchronous search that filters a collection with a predicate. It
 * raises MatchFound for matches and Started, Completed or Canceled around a run, and exposes
 * Result and IsInProgress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Kindler
{
    public interface iAsyncEventBasedSearcher<T>
    {
        event EventHandler Started;
        
        event EventHandler Completed;
        
        event EventHandler<T> MatchFound;


        Task WhenCurrentSearchingCanceled();

        event EventHandler Canceled;


        Task SearchAsync( ICollection<T> targetCollection, Predicate<T> filteringLogic );

        void Reset();

        ObservableCollection<T> Result { get; }
        
        bool IsInProgress { get; } 
    }
}
