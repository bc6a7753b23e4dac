/*
 * Gives an item a float weight to sort by.
 */
namespace PriraVio.Utility
{
    public interface IWeightSort
    {
        float Weight { get; }
    }
}
