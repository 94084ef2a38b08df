/*
 * Kinds of imported text a recognizer can report, including an Unrecognized fallback.
 */
namespace Kindler.Data
{
    public enum ImportingDataTypeEnum : byte
    {
        Unrecognized,
        MyClippings,
        Exports
    }
}
