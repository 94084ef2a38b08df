/*
 * Contract for asynchronously turning raw imported text into a DataTransferObject.
 */
namespace Kindler.Data
{ 
    public interface iImportingDataParser
    {
        System.Threading.Tasks.Task<DataTransferObject> WhenParsed( string dataSource );
    }
}
