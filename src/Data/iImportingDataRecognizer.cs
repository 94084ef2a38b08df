/*
 * Contract for classifying raw imported text as one ImportingDataTypeEnum kind.
 */
namespace Kindler.Data
{
    public interface iImportingDataRecognizer
    {
        ImportingDataTypeEnum Recognize( string dataText );
    }
}
