using System;
using System.ComponentModel;
using System.Diagnostics.Contracts;

using Kindler.Data;

namespace Kindler
{
    /// <summary>
    /// A quote whose identity is its Fingerprint. Title is fixed, and Content can change and raises
    /// PropertyChanged.
    /// </summary>
    [Serializable]
    public class Quote : INotifyPropertyChanged
    {
        /// <summary>
        /// Kept out of serialization so that subscribers are not written into the archive.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private readonly string _Fingerprint;
        private readonly string _Title;
        private string _Content;

        public Quote(string fingerprint, string title, string content)
        {
            _Fingerprint = fingerprint;
            _Title = title;
            _Content = content;
        }

        public string Fingerprint => _Fingerprint;
        public string Title => _Title;
        public string Content
        {
            get { return _Content; }
            set
            {
                _Content = value;
                OnPropertyChanged("Content");
            }
        }

        public override bool Equals(object obj)
        {
            // Two quotes with the same fingerprint are equal even if their titles or contents
            // differ. Any object that is not a Quote falls back to reference equality.
            return (obj is Quote) ? ((Quote)obj).Fingerprint == _Fingerprint : base.Equals(obj);
        }
        public override int GetHashCode()
        {
            // Matches Equals by hashing only the fingerprint, so a null fingerprint makes this
            // throw.
            return Fingerprint.GetHashCode();
        }

        [ContractInvariantMethod]
        protected virtual void ObjectInvariant()
        {
            Contract.Invariant(!string.IsNullOrWhiteSpace(Fingerprint));
            Contract.Invariant(!string.IsNullOrWhiteSpace(Title));
            Contract.Invariant(!string.IsNullOrWhiteSpace(Content));
        }
    }
}
