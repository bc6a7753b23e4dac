/*
 * Start and end bounds for a loop.
 */
namespace PriraVio.Threading
{
    public struct LoopRange
    {
        public int start;
        public int end;
    }
}
