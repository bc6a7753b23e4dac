/*
 * Kinds of entry a content range can hold.
 */
namespace PriraVio.DefReader
{
    public enum ReaderContentType
    {
        Empty,
        Value,
        ChildStart,
        ChildEnd,
        ChildEmpty,
        Method
    }
}
