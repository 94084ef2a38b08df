/*
 * Tests how DataTransferObjectLoader turns a clippings text file into quotes keyed by fingerprint
 * and collections listing the fingerprints of each book, and how AppendDataAsync merges one
 * DataTransferObject into another. Load writes the text to a temp file as UTF-8, loads it and
 * deletes the file; Dto and Collection build the objects for the merge test by hand. The expected
 * fingerprints are MD5 hashes of the clipping text, so a clipping repeated word for word gives the
 * same key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Kindler;
using Kindler.Data;
using Xunit;

namespace Kindler.Tests
{
    public class ImportTests
    {
        static async Task<DataTransferObject> Load(string text)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, text, Encoding.UTF8);
            try { return await new DataTransferObjectLoader().WhenDataLoaded(path, Encoding.UTF8); }
            finally { File.Delete(path); }
        }

        [Fact]
        public async Task MyClippingsFileGivesOneCollectionPerBookAndSkipsRepeatsAndBookmarks()
        {
            const string first = "Book A (Author)\r\n- Your Highlight on page 1 | Added on Monday\r\n\r\nFirst quote\r\n";
            const string second = "Book B (Author)\r\n- Your Highlight on page 2 | Added on Monday\r\n\r\nSecond quote\r\n";
            const string third = "Book A (Author)\r\n- Your Highlight on page 3 | Added on Monday\r\n\r\nThird quote\r\n";
            const string bookmark = "Book B (Author)\r\n- Your Bookmark on page 9 | Added on Monday\r\n\r\n\r\n";
            const string separator = "==========\r\n";

            // The order is A, B, A again, a bookmark in B, then a third highlight in A: the repeat
            // hashes like the first and is dropped, and the bookmark is skipped, leaving three
            // quotes; collections follow the order in which books first appear.
            var data = await Load(first + separator + second + separator + first + separator + bookmark + separator + third + separator);

            Assert.Equal(3, data.QuotesData.Count);
            Assert.Equal("Second quote", data.QuotesData[second.GetMD5Hashcode()].Content.Trim());
            Assert.Equal("Book B (Author)", data.QuotesData[second.GetMD5Hashcode()].Title);
            Assert.Equal(new[] { "Book A (Author)", "Book B (Author)" }, data.CollectionsData.Select(c => c.Title));
            // Book A's references keep file order, the first highlight before the third.
            Assert.Equal(new[] { first.GetMD5Hashcode(), third.GetMD5Hashcode() }, data.CollectionsData[0].References);
            Assert.Equal(new[] { second.GetMD5Hashcode() }, data.CollectionsData[1].References);
        }

        [Fact]
        public async Task CybookExportsFileGivesQuotesAndCollectionsOfIdsOnly()
        {
            const string root = "/mnt/fat/Digital Editions/Bundle/";
            const string quote1 = "Page 4\n\n2020-01-01\n\nAn exported quote";
            const string quote2 = "Page 9\n\n2020-01-02\n\nAnother exported quote";
            const string quote3 = "Page 1\n\n2020-01-03\n\nA quote of the second book";

            // Each book starts with its file path and its title, each followed by a blank line;
            // each quote is page, date and text, ended by ++ and blank lines. The fingerprint
            // covers only the page-to-text block, and the title, not the path, names the
            // collection.
            var data = await Load(root + "one.epub\n\nFirst title\n\n" + quote1 + "++\n\n\n" + quote2 + "++\n\n\n"
                                  + root + "two.epub\n\nSecond title\n\n" + quote3 + "++\n\n\n");

            Assert.Equal(3, data.QuotesData.Count);
            Assert.Equal("Another exported quote", data.QuotesData[quote2.GetMD5Hashcode()].Content);
            Assert.Equal("First title", data.QuotesData[quote2.GetMD5Hashcode()].Title);
            // Collections are looked up by title, so their order is not checked here.
            var collections = data.CollectionsData.ToDictionary(c => c.Title);
            Assert.Equal(new[] { quote1.GetMD5Hashcode(), quote2.GetMD5Hashcode() }, collections["First title"].References);
            Assert.Equal(new[] { quote3.GetMD5Hashcode() }, collections["Second title"].References);
        }

        [Fact]
        public async Task UnrecognizedFileThrows()
        {
            await Assert.ThrowsAsync<InvalidOperationException>(() => Load("Just some notes\r\nwith no clippings in them\r\n"));
        }

        static DataTransferObject Dto(Quote[] quotes, params QuotesCollection[] collections) =>
            new DataTransferObject(quotes.ToDictionary(q => q.Fingerprint), new ObservableCollection<QuotesCollection>(collections));

        static QuotesCollection Collection(string title, params string[] references) =>
            new QuotesCollection(title, new ObservableCollection<string>(references));

        [Fact]
        public async Task AppendDataMergesQuotesByIdAndCollectionsByTitle()
        {
            // Quote "a" is already present, so the incoming "a" with other text is dropped and the
            // archive keeps the same object, as Assert.Same checks.
            var kept = new Quote("a", "Book", "kept text");
            var archive = Dto(new[] { kept }, Collection("Book", "a"));

            await archive.AppendDataAsync(Dto(
                new[] { new Quote("a", "Book", "other text"), new Quote("b", "Book", "b text"), new Quote("c", "New", "c text") },
                Collection("Book", "a", "b"), Collection("New", "c")));

            Assert.Equal(3, archive.QuotesData.Count);
            Assert.Same(kept, archive.QuotesData["a"]);
            Assert.Equal(new[] { "Book", "New" }, archive.CollectionsData.Select(c => c.Title));
            // "a" plus the incoming "a", "b" gives "a", "b", with no duplicate.
            Assert.Equal(new[] { "a", "b" }, archive.CollectionsData[0].References);
            Assert.Equal(new[] { "c" }, archive.CollectionsData[1].References);

            // A new title with no references adds no collection, so the count stays at two.
            await archive.AppendDataAsync(Dto(new Quote[0], Collection("Empty")));
            Assert.Equal(2, archive.CollectionsData.Count);
        }
    }
}
