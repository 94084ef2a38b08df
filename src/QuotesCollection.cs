using System;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;

using Kindler.Data;

namespace Kindler
{
    /// <summary>
    /// A titled, serializable list of quote references.
    /// </summary>
    [Serializable]
    public class QuotesCollection
    {
        private readonly string _Title;
        private readonly ObservableCollection<string> _References;// Contains only references (MD5) to specific quote

        public QuotesCollection(string title, ObservableCollection<string> references)
        {
            _Title = title;
            // Stores the caller's collection without copying it, so later changes the caller makes
            // to that collection show up here.
            _References = references;
        }

        public string Title => _Title;
        public ObservableCollection<string> References => _References;

        [ContractInvariantMethod]
        protected virtual void ObjectInvariant()
        {
            Contract.Invariant(!string.IsNullOrWhiteSpace(Title));
            Contract.Invariant(References.IsNotNull());
        }
    }
}
