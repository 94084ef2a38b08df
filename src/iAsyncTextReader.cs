/*
 * Contract for asynchronously reading a text file with a given encoding.
 */
using System.Text;
using System.Threading.Tasks;

namespace Kindler
{
    public interface iAsyncTextReader
    {
        Task<string> WhenReaded( string textFileLocation, Encoding textFileEncoding );
    }
}
