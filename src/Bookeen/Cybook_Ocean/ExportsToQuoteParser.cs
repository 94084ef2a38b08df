/*
 * Turns exported highlight text into quotes grouped by book title. The input is cut at each
 * occurrence of the device root folder path into packages. Each package is split at blank lines
 * into a file name, a title and a quotes block; the block is cut at "++" followed by three
 * newlines, and the third piece of each quote becomes its text. A quote's id is a hash of its
 * whole raw text, and an id already seen is skipped. The result is a DataTransferObject holding
 * the id-to-quote map and one collection of ids per title.
 */
using Kindler.Data;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Contracts;
using System.Threading.Tasks;

namespace Kindler.Bookeen.Cybook_Ocean
{
    public sealed class ExportsToQuoteParser : iImportingDataParser
    {
        /// <summary>
        /// Used only as the package separator, so this path text never appears in the parsed file
        /// names.
        /// </summary>
        private static readonly string _PathToRootFolder = "/mnt/fat/Digital Editions/Bundle/";

        public static string PathToRootFolder { get { return _PathToRootFolder; } }


        public async Task<DataTransferObject> WhenParsed( string dataSource )
        {
            // Because the method is async, this exception faults the returned task rather than
            // throwing at the call.
            if ( string.IsNullOrEmpty( dataSource ) ) throw new ArgumentException( "The data source is empty.", nameof( dataSource ) );


            // Parsing runs on the thread pool; ConfigureAwait(false) lets the continuation resume
            // without the caller's context.
            return await Task.Run( () =>
                        {
                            var packages = SplitIntoPackages( dataSource );

                            // Keyed by quote id across all packages, so a quote repeated under a
                            // second title stays with the first one.
                            var collectionOfQuotes = new Dictionary<string, Quote>( 1000 );
                            var collections = new Dictionary<string, QuotesCollection>( packages.Length );

                            foreach ( var package in packages )
                            {
                                string fileName;
                                string title;
                                string quotesData;

                                if ( !TryGetFileNameTitleAndQuotesDataFromPackage( package, out fileName, out title, out quotesData ) )
                                    continue;

                                var quotes = SplitPackageIntoQuotes( quotesData );
                                    
                                // The collection is added before any quote is checked, so a title
                                // whose quotes are all rejected still yields an empty collection.
                                // Packages with the same title merge into one collection.
                                if ( !collections.ContainsKey( title ) )
                                    collections.Add( title, new QuotesCollection( title, new ObservableCollection<string>() ) );
                                               
                                foreach ( var quote in quotes )
                                {
                                    var lines = SplitQuoteInto3Lines( quote );

                                    // Splitting stops at three pieces, so the text keeps any later
                                    // blank lines. For location, blank line, note, blank line,
                                    // "a", blank line, "b", the text is "a", blank line, "b".
                                    if ( lines.Length != 3 || string.IsNullOrWhiteSpace( lines[2] ) )
                                        continue;

                                    // The hash also covers the first two pieces, so identical text
                                    // with different leading lines gets distinct ids.
                                    var id = quote.GetMD5Hashcode();
                                    var textualRepresentation = lines[2];

                                    if ( collectionOfQuotes.ContainsKey( id ) )
                                        continue;

                                    collectionOfQuotes.Add( id, new Quote( id, title, textualRepresentation ) );

                                    collections[title].References.Add( id );
                                }                                    
                            }

                            return new DataTransferObject( collectionOfQuotes, new ObservableCollection<QuotesCollection>( collections.Values ) );
                        } ).ConfigureAwait( false );
        }


        #region Private methods

        private static string[] SplitIntoPackages( string dataSource )
        {
            return dataSource.Split( new string[] { _PathToRootFolder }, StringSplitOptions.RemoveEmptyEntries ); 
        }

        private static bool TryGetFileNameTitleAndQuotesDataFromPackage( string package, out string fileName, out string title, out string quotesData )
        {
            var splitted = package.Split( new string[] { "\n\n" }, 3, StringSplitOptions.RemoveEmptyEntries );

            if ( splitted.Length != 3 || String.IsNullOrWhiteSpace( splitted[0] ) || String.IsNullOrWhiteSpace( splitted[1] ) || String.IsNullOrWhiteSpace( splitted[2] ) )
            {
                fileName = title = quotesData = null;

                return false;
            }


            fileName = splitted[0];
            title = splitted[1];
            quotesData = splitted[2];


            return true;
        }

        private static string[] SplitPackageIntoQuotes( string quotesDataAsString )
        {
            return quotesDataAsString.Split( new string[] { "++\n\n\n" }, StringSplitOptions.RemoveEmptyEntries );
        }

        private static string[] SplitQuoteInto3Lines( string quote )
        {
            return quote.Split( new string[] { "\n\n" }, 3, StringSplitOptions.RemoveEmptyEntries );
        }

        #endregion //Private methods
    }
}
