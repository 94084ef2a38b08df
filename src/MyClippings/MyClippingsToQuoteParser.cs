/*
 * Parses the text of a "My Clippings" export into quotes grouped by book, on a thread-pool thread.
 * The text is cut into entries at the ten-equals-sign separator, and each entry is cut into a
 * title line, a metadata line and the quote text. Each kept entry is stored under the MD5 of its
 * full text, and the book's collection gathers those hashes. Both maps are returned in one
 * DataTransferObject.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Collections.ObjectModel;

using Kindler.Data;

namespace Kindler.MyClippings
{
    public sealed class MyClippingsToQuoteParser : iImportingDataParser
    {
        public static readonly string _LineBreaker = new string('=', 10);
        public static readonly string _NewLine = "\r\n";
        /// <summary>
        /// Order matters: at each position String.Split tries the separator followed by CRLF first,
        /// so the line break after a separator is consumed with it; the bare separator catches one
        /// that has no line break after it.
        /// </summary>
        public static readonly string[] _MyClippingsIntoQuotesSplitter = new string[] { _LineBreaker + _NewLine, _LineBreaker };
        public static readonly string[] _QuoteInto3LinesSplitter = new string[] { _NewLine };

        public async Task<DataTransferObject> WhenParsed(string dataSource)
        {
            #region Contract
            // Because this is an async method, the exception comes back through the returned task
            // rather than being thrown at the call.
            if (string.IsNullOrEmpty(dataSource)) throw new ArgumentException("The data source is empty.", nameof(dataSource));
            #endregion

            return await Task.Run(() =>
            {
                string[] quotesInHand = SplitIntoQuotes(dataSource);

                var storage = new Dictionary<string, Quote>(quotesInHand.Length);
                var collections = new Dictionary<string, QuotesCollection>(1000);

                foreach (string quoteInHand in quotesInHand)
                {
                    string[] linesInHand = SplitQuoteInto3Lines(quoteInHand);

                    // The count of 3 keeps everything after the second line in the third part, so
                    // multi-line quote text stays whole; entries with fewer parts or blank text
                    // are skipped.
                    if (linesInHand.Length != 3 || string.IsNullOrWhiteSpace(linesInHand[2]))
                        continue;

                    string book = linesInHand[0];
                    string quote = linesInHand[2];

                    // Собираем хэш буквально со всей цитаты, т.к. кол-во прочитанных страниц может различаться у разных книг.
                    string md5 = quoteInHand.GetMD5Hashcode();

                    // An identical entry seen again is dropped before it reaches a collection, so
                    // no book lists the same hash twice.
                    if (storage.ContainsKey(md5))
                        continue;

                    storage.Add(md5, new Quote(md5, book, quote));

                    if (collections.ContainsKey(book))
                    {
                        collections[book].References.Add(md5);
                    }
                    else
                    {
                        collections.Add(book, new QuotesCollection(book, new ObservableCollection<string> { md5 }));
                    }
                }

                return new DataTransferObject(storage, new ObservableCollection<QuotesCollection>(collections.Values));
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Разделяет БД на цитаты по разделителю.
        /// </summary>
        /// <param name="dataSource">Таблица My Clippings</param>
        /// <returns>Разделённые цитаты</returns>
        static string[] SplitIntoQuotes(string dataSource) =>
            dataSource.Split(_MyClippingsIntoQuotesSplitter, StringSplitOptions.RemoveEmptyEntries);
        static string[] SplitQuoteInto3Lines(string quote) =>
            quote.Split(_QuoteInto3LinesSplitter, 3, StringSplitOptions.RemoveEmptyEntries);
    }
}
