/*
 * Contract for asynchronously loading a file with a given encoding into a DataTransferObject.
 */
using System.Text;
using System.Threading.Tasks;

namespace Kindler.Data
{
    public interface iDataTransferObjectLoader
    {
        Task<DataTransferObject> WhenDataLoaded( string pathToDataSource, Encoding encoding );
    }
}
