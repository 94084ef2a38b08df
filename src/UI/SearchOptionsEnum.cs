/*
 * Search scope values: whatever, collections and quotes.
 */
namespace Kindler.UI
{
    public enum SearchOptionsEnum : byte
    {
        whatever,
        collections,
        quotes
    }
}
