/*
 * Checks Texture loading, cropping to visible content, drawing and saving, the behaviour of
 * repeated saves, and DynamicRectTree packing rectangles into a square without overlap and
 * regaining space on Remove. SavedBordered writes a small PNG whose opaque pixels sit in from the
 * edges, so a crop has something to cut away.
 */
using PriraVio.Image;
using PriraVio.Utility;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace PriraVio.Tests
{
    public class ImageTests
    {
        static readonly Rgba32 red = new Rgba32(255, 0, 0, 255), green = new Rgba32(0, 255, 0, 255);

        /// <summary>5 x 3 pixels, transparent but for red and green at (1, 1) and (2, 1)</summary>
        static string SavedBordered()
        {
            // Row-major, index x + 5 * y: 6 is (1,1), 7 is (2,1), and 4 is (4,0) with alpha 100.
            Rgba32[] colors = new Rgba32[5 * 3];
            colors[1 + 5] = red;
            colors[2 + 5] = green;
            colors[4] = new Rgba32(0, 0, 0, 100);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            new Texture(5, 3, colors).Save(path);
            return path;
        }

        [Fact]
        public void TextureCropsDrawsAndSaves()
        {
            Texture texture = new Texture(SavedBordered());
            texture.Crop(100);
            Texture target = new Texture(3, 1);
            // The cropped 2 x 1 content drawn at (1,0) fills the last two target pixels and leaves
            // the first one default.
            target.Draw(texture, new Point(1, 0));
            Assert.Equal(new[] { default, red, green }, target.Colors);

            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
            target.Save(path);
            using FileStream stream = File.OpenRead(path);
            Assert.Equal(target.Colors, new Texture(stream).Colors);
        }

        [Fact]
        public void CropSetsContentAndOffset()
        {
            Texture texture = new Texture(SavedBordered());
            texture.Crop(100);
            // At threshold 100 the alpha-100 pixel is cut, leaving (1,1)-(3,2). The content centre
            // x 2 against the image centre 2.5 gives offset -0.5, and the y centres are both 1.5.
            // At 99 that pixel is kept, so the content widens to x2 5 and y 0.
            Assert.Equal((1, 1, 3, 2), (texture.Content.x, texture.Content.y, texture.Content.x2, texture.Content.y2));
            Assert.Equal(new PointF(-0.5f, 0), texture.Offset);
            texture.Crop(99);
            Assert.Equal((1, 0, 5, 2), (texture.Content.x, texture.Content.y, texture.Content.x2, texture.Content.y2));
        }

        [Fact]
        public void SecondSaveCopiesTheFirstFile()
        {
            string first = SavedBordered();
            Texture texture = new Texture(first);
            string second = first + ".png", third = first + ".2.png";
            texture.Save(second);
            // Colors change between the saves, yet second and third must end up byte for byte the
            // same.
            texture.Colors[0] = red;
            texture.Save(third);
            texture.Save(second);
            Assert.Equal(File.ReadAllBytes(second), File.ReadAllBytes(third));
        }

        [Fact]
        public void AtlasPlacesWithoutOverlapUntilFull()
        {
            DynamicRectTree tree = new DynamicRectTree(new AtlasRectangle(0, 0, 128, 128));
            List<DynamicRectTree> placed = new List<DynamicRectTree>();
            // Each 30 x 40 request takes a 32 x 64 cell, so four fit across 128 and two down: 8
            // before Insert returns null.
            for (DynamicRectTree node; (node = tree.Insert(30, 40)) != null;)
                placed.Add(node);
            Assert.Equal(8, placed.Count);
            foreach (DynamicRectTree a in placed)
            {
                Assert.Equal((32, 64), (a.Width, a.Height));
                Assert.True(a.X >= 0 && a.Y >= 0 && a.X + a.Width <= 128 && a.Y + a.Height <= 128);
                foreach (DynamicRectTree b in placed)
                    Assert.True(a == b || a.X >= b.X + b.Width || b.X >= a.X + a.Width || a.Y >= b.Y + b.Height || b.Y >= a.Y + a.Height);
            }
        }

        [Fact]
        public void RemoveMergesSoALargeInsertFitsAgain()
        {
            DynamicRectTree tree = new DynamicRectTree(new AtlasRectangle(0, 0, 128, 128));
            DynamicRectTree[] quarters = { tree.Insert(64, 64), tree.Insert(64, 64), tree.Insert(64, 64), tree.Insert(64, 64) };
            // Four 64 x 64 quarters fill the 128 x 128 area, so even 32 x 32 fails.
            Assert.Null(tree.Insert(32, 32));
            quarters[0].Remove();
            // One freed quarter is 64 x 64, too small for 128 x 64. Once all four are removed, the
            // space merges back so a full 128 x 128 fits.
            Assert.Null(tree.Insert(128, 64));
            quarters[0] = tree.Insert(64, 64);
            Assert.NotNull(quarters[0]);
            foreach (DynamicRectTree quarter in quarters)
                quarter.Remove();
            Assert.NotNull(tree.Insert(128, 128));
        }
    }
}
