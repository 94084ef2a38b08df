/*
 * Checks that eBookDevice.CreateAsync reads Documents/My Clippings.txt from a folder laid out like
 * a Kindle drive, turning it into quotes and per-book collections and using the folder path as the
 * device ID, and that it throws FileNotFoundException when that file is missing. Each test builds
 * its drive in a new random temp folder and deletes it in finally.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Kindler.Devices;
using Xunit;

namespace Kindler.Tests
{
    public class DeviceTests
    {
        [Fact]
        public async Task PluggedReaderGivesTheQuotesOfItsClippingsFile()
        {
            var drive = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(drive, "Documents"));
            // One clipping: title line, highlight line, blank line, quote, then the separator; the
            // title line becomes the collection title.
            File.WriteAllText(Path.Combine(drive, "Documents", "My Clippings.txt"),
                "Book (Author)\r\n- Your Highlight on page 1\r\n\r\nA quote from the reader\r\n==========\r\n");
            try
            {
                var device = await eBookDevice.CreateAsync(drive, eBookDeviceType.Kindle);

                Assert.Equal(drive, device.ID);
                Assert.Equal("A quote from the reader", device.ClippingsData.QuotesData.Values.Single().Content.Trim());
                Assert.Equal("Book (Author)", device.ClippingsData.CollectionsData.Single().Title);
            }
            finally { Directory.Delete(drive, true); }
        }

        [Fact]
        public async Task ReaderWithoutClippingsFileThrows()
        {
            var drive = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(drive);
            try
            {
                await Assert.ThrowsAsync<FileNotFoundException>(() => eBookDevice.CreateAsync(drive, eBookDeviceType.Kindle));
            }
            finally { Directory.Delete(drive, true); }
        }
    }
}
