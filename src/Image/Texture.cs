/*
 * Holds an RGBA image as one row-major array, where pixel (x, y) sits at x + y * Width, loaded and
 * saved through ImageSharp. Crop narrows Content to the part whose alpha exceeds a threshold and
 * records in Offset how far that part's centre sits from the image centre. Draw copies only a
 * source's Content region into this image. Save writes a PNG once and later copies that file to
 * new paths.
 */
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using System.IO;

namespace PriraVio.Image
{
    public class Texture
    {
        /// <summary>Rectangle where the content of texture is located</summary>
        public AtlasRectangle Content;
        public Rgba32[] Colors { get; protected set; }
        /// <summary>Color shift when cropped</summary>
        public PointF Offset;
        public int Width { get; protected set; }
        public int Height { get; protected set; }
        private string path_saved;
        public Texture(string path) {
            using (SixLabors.ImageSharp.Image<Rgba32> image = SixLabors.ImageSharp.Image.Load<Rgba32>(path)) {
                Width = image.Width;
                Height = image.Height;
                Content = new AtlasRectangle(0, 0, image.Width, image.Height);

                // Sized from the image so that CopyPixelDataTo fills it exactly, in row-major
                // order.
                Colors = new Rgba32[image.Width * image.Height];
                image.CopyPixelDataTo(Colors);
            }
        }
        public Texture(Stream stream) {
            using (SixLabors.ImageSharp.Image<Rgba32> image = SixLabors.ImageSharp.Image.Load<Rgba32>(stream)) {
                Width = image.Width;
                Height = image.Height;
                Content = new AtlasRectangle(0, 0, image.Width, image.Height);

                Colors = new Rgba32[image.Width * image.Height];
                image.CopyPixelDataTo(Colors);
            }
        }
        /// <summary>
        /// Pixels start zeroed, which is fully transparent; Content is not set here.
        /// </summary>
        public Texture(int width, int height) {
            Width = width;
            Height = height;
            Colors = new Rgba32[Width * Height];
        }
        /// <summary>
        /// The given array itself is stored, and it must hold at least width * height pixels in
        /// row-major order.
        /// </summary>
        public Texture(int width, int height, Rgba32[] colors) {
            Width = width;
            Height = height;
            Colors = colors;
        }
        /// <summary>Basic constructor for serialization only</summary>
        protected Texture() {
        }
        /// <summary>
        /// After the first save only the file is copied, so changes made to Colors later are not
        /// written; saving again to the same full path does nothing.
        /// </summary>
        public void Save(string path) {
            lock (this) {
                if (path_saved != null) {
                    if (Path.GetFullPath(path) == Path.GetFullPath(path_saved))
                        return; // already saved there
                    if (File.Exists(path))
                        File.Delete(path);
                    File.Copy(path_saved, path);
                    return;
                }

                path_saved = path;
                using (SixLabors.ImageSharp.Image<Rgba32> image = SixLabors.ImageSharp.Image.LoadPixelData<Rgba32>(Colors, Width, Height)) {
                    /* Sometimes the source file can be used by other process
                     * So I need to save the file first in temp file and then replace the original one
                     */
                    using (FileStream stream = new FileStream(path + ".temp", FileMode.Create))
                        image.SaveAsPng(stream);
                    if (File.Exists(path))
                        File.Delete(path);
                    File.Move(path + ".temp", path);
                }

                path_saved = path;
            }
        }
        /// <summary>
        /// Copies the source's Content region so that its top-left lands at position. The region
        /// must fit inside this image, since x beyond Width runs into the next row and rows beyond
        /// Height go outside the array.
        /// </summary>
        public void Draw(Texture source, SixLabors.ImageSharp.Point position) {
            for (int x = 0; x < source.Content.Width; x++)
                for (int y = 0; y < source.Content.Height; y++)
                    Colors[x + position.X + (y + position.Y) * Width] =
                        source.Colors[x + source.Content.x + (y + source.Content.y) * source.Width];
        }
        /// <summary>
        /// Each side shrinks while its edge column or row has no pixel with alpha above
        /// alpha_threshold: left, right, top, then bottom, each scanning only what remains. x2 and
        /// y2 serve as exclusive ends.
        /// </summary>
        public void Crop(int alpha_threshold) {
            Content = new AtlasRectangle(0, 0, Width, Height);
            Offset = PointF.Empty;

            int last_pos = Content.x;
            while (Content.x < Content.x2) {
                bool check = false;
                for (int y = Content.y; y < Content.y2; y++)
                    if (Colors[Content.x + y * Width].A > alpha_threshold) {
                        check = true;
                        break;
                    }
                if (check) break;
                Content.x++;
            }
            // Offset.X ends as (left trim - right trim) / 2. With Width 10, two clear columns on
            // the left and none on the right, Content.x becomes 2 and Offset.X becomes 1.
            Offset.X += (Content.x - last_pos) / 2f;
            last_pos = Content.x2;
            while (Content.x2 > Content.x) {
                bool check = false;
                for (int y = Content.y; y < Content.y2; y++)
                    if (Colors[Content.x2 - 1 + y * Width].A > alpha_threshold) {
                        check = true;
                        break;
                    }
                if (check) break;
                Content.x2--;
            }
            Offset.X -= (last_pos - Content.x2) / 2f;

            last_pos = Content.y;

            while (Content.y < Content.y2) {
                bool check = false;
                for (int x = Content.x; x < Content.x2; x++)
                    if (Colors[x + Content.y * Width].A > alpha_threshold) {
                        check = true;
                        break;
                    }
                if (check) break;
                Content.y++;
            }
            Offset.Y += (Content.y - last_pos) / 2f;
            last_pos = Content.y2;
            while (Content.y2 > Content.y) {
                bool check = false;
                for (int x = Content.x; x < Content.x2; x++)
                    if (Colors[x + (Content.y2 - 1) * Width].A > alpha_threshold) {
                        check = true;
                        break;
                    }
                if (check) break;
                Content.y2--;
            }
            Offset.Y -= (last_pos - Content.y2) / 2f;
        }
    }
}
