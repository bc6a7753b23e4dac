/*
 * Packs sprites: gives their positions, builds the layout and the texture, and saves with worker
 * threads.
 */
using SixLabors.ImageSharp;
using PriraVio.Threading;

namespace PriraVio.Image
{
    public interface ISpritePacker
    {
        Point[] Positions { get; }
        void Generate();
        void GenerateTexture(ThreadWorkers workers);
        void Save(string path, ThreadWorkers workers);
    }
}
