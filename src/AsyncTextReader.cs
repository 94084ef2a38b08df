using System;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics.Contracts;

namespace Kindler
{
    /// <summary>
    /// Reads a whole text file asynchronously. A byte order mark in the file overrides the encoding
    /// that is passed in.
    /// </summary>
    public sealed class AsyncTextReader : iAsyncTextReader
    {
        public async Task<string> WhenReaded(string pathToFile, System.Text.Encoding encoding)
        {
            using (var innerreader = new StreamReader(pathToFile, encoding, true))
            {
                return await innerreader.ReadToEndAsync().ConfigureAwait(false);
            }
        }
    }
}
