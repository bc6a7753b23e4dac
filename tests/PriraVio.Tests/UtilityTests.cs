/*
 * Covers the utility types with small worked cases: equation parsing, GrowArray and DynamicArray
 * edits, sorts with companion arrays and weights, Hash, ByteBoolList, CHash16Bit over the
 * Hash16Bit table, PathHistory, Timer, ValueHistory, the rectangle and space types, and Version
 * packing.
 */
using PriraVio.Utility;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace PriraVio.Tests
{
    public class UtilityTests
    {
        class Weighted : IWeightSort
        {
            public Weighted(float weight) { Weight = weight; }
            public float Weight { get; }
        }

        [Fact]
        public void EquationsGiveFloatsAndInts()
        {
            // 3 * 4 binds first, then + 2 gives 14; GetInt drops the fraction, so 7.9 gives 7.
            Assert.Equal(14f, EquationParser.GetFloat("2 + 3 * 4"));
            Assert.Equal(7, EquationParser.GetInt("7.9"));
        }

        /// <summary>
        /// 10-2-3 = 5 and 8/2/2 = 2 go left to right. 7/2 gives 3 while 7/2.0 and (7)/2 give 3.5,
        /// and (int)2.5 truncates to 2. Unreadable text and division by zero give 0.
        /// </summary>
        [Theory]
        [InlineData("(1+2)*3", 9f)]
        [InlineData("10-2-3", 5f)]
        [InlineData("8/2/2", 2f)]
        [InlineData("10%3*2", 4f)]
        [InlineData("7/2", 3f)]
        [InlineData("7/2.0", 3.5f)]
        [InlineData("(int)2.5+1", 3f)]
        [InlineData("(7)/2", 3.5f)]
        [InlineData("1.5f*2", 3f)]
        [InlineData("2e3", 2000f)]
        [InlineData("1.5e3", 1500f)]
        [InlineData("10 - (1) + 5", 14f)]
        [InlineData("3*-2", -6f)]
        [InlineData("abc", 0f)]
        [InlineData("1/0", 0f)]
        public void EquationRules(string text, float value)
        {
            Assert.Equal(value, EquationParser.GetFloat(text));
        }

        [Fact]
        public void GrowArrayKeepsOrderThroughChanges()
        {
            GrowArray<int> array = new GrowArray<int>(1);
            array.Add(5);
            array.Add(1);
            array.Add(3, 0);
            array.Add(new[] { 9, 7 }, 2);
            array.Remove(5);
            array.RemoveAt(0);
            Assert.Equal(1, array.Find(x => x == 9));
            Assert.True(array.Contains(x => x == 7));
            array.Sort((a, b) => a < b);
            Assert.Equal(new[] { 1, 7, 9 }, array.ToArray());
            array.Invert();
            Assert.Equal(new[] { 9, 7, 1 }, array.GetSpan().ToArray());
            // The read-only view still sees the 4 added after it was taken.
            GrowArrayRead<int> read = array.GetReadOnly();
            array.Add(4);
            Assert.Equal(4, read[read.Count - 1]);
            // Adding the array to itself appends its four items once: 9, 7, 1, 4 twice.
            array.Add(array);
            Assert.Equal(new[] { 9, 7, 1, 4, 9, 7, 1, 4 }, array.ToArray());
        }

        [Fact]
        public void DynamicArrayReusesSlotsAndCopies()
        {
            // With Populate, slots are filled with new lists, and after Clear, GetNext hands back
            // the same list.
            DynamicArray<List<int>> lists = new DynamicArray<List<int>>(2) { Populate = true };
            List<int> first = lists.GetNext();
            lists.Clear();
            Assert.Same(first, lists.GetNext());
            lists.GetNext();
            Assert.NotNull(lists.GetNext());
            lists.RemoveSafeAt(0);
            Assert.NotSame(lists.GetLast(), lists.GetNext());

            DynamicArray<int> ints = new DynamicArray<int>(2);
            ints.Insert(new[] { 1, 2 }, 0);
            ints.Insert(new[] { 5 }, 3);
            ints.AppendEnd(new[] { 6, 7 }, 1);
            Assert.Equal(5, ints.AddSafe(8));
            ints.RemoveSafeAt(0);
            // Trace: [1,2], 5 at 3 leaves a 0 gap [1,2,0,5], AppendEnd takes 1 item [1,2,0,5,6], 8
            // lands at index 5, and RemoveSafeAt(0) keeps the order.
            Assert.Equal(new[] { 2, 0, 5, 6, 8 }, ints.ToArray());
            DynamicArray<int> copy = new DynamicArray<int>();
            ints.CopyTo(copy, 1, 3);
            // 1 to 3 with the end excluded copies 0 and 5; inserting at 20 grows copy to hold
            // index 20.
            Assert.Equal(new[] { 0, 5 }, copy.ToArray());
            copy.Insert(new[] { 9 }, 20);
            Assert.Equal(9, copy[20]);
        }

        [Fact]
        public void SortsKeepCompanionsAndWeights()
        {
            int[] keys = { 5, 3, 9, 1, 3 };
            string[] names = { "e", "c", "i", "a", "c" };
            // QuickSort's end 4 is inclusive and moves names with keys, so both 3s keep "c".
            QuickSort.Sort(keys, names, 0, 4, (a, b) => a < b);
            Assert.Equal(new[] { 1, 3, 3, 5, 9 }, keys);
            Assert.Equal(new[] { "a", "c", "c", "e", "i" }, names);
            IWeightSort[] weights = { new Weighted(2), new Weighted(0.5f), new Weighted(1) };
            QuickSort.Sort(weights, 0, 2);
            Assert.Equal(new[] { 0.5f, 1f, 2f }, weights.Select(w => w.Weight));
            int[] small = { 3, 1, 2 };
            InsertionSort.Sort(small, 0, 3, (a, b) => a < b);
            Assert.Equal(new[] { 1, 2, 3 }, small);
            // InsertionSort's end is exclusive: 1 to 3 descending swaps only 2 and 3.
            InsertionSort.Sort(small, 1, 3, (a, b) => a > b);
            Assert.Equal(new[] { 1, 3, 2 }, small);
        }

        [Fact]
        public void HashGivesTheSmallestLast()
        {
            Hash<int> hash = new Hash<int>((a, b) => a == b, (a, b) => a < b);
            for (int i = 0; i < 20; i++)
                hash.Add(i * 7 % 20, true);
            Assert.True(hash.Contains(13));
            for (int i = 0; i < 20; i++)
                Assert.Equal(i, hash.GetLast());
            hash.Add(3, false);
            hash.Clear();
            Assert.False(hash.Contains(3));
        }

        [Fact]
        public void ByteBoolListIgnoresIdsPastCapacity()
        {
            ByteBoolList list = new ByteBoolList(10);
            list.Register(3);
            list.Register(15);
            list.Register(16);
            Assert.True(list.Contains(3) && list.Contains(15));
            // Capacity 10 still holds 15 but ignores 16; after Expand(20), 16 is taken and 15
            // kept.
            Assert.False(list.Contains(16));
            list.Unregister(3);
            Assert.False(list.Contains(3));
            list.Expand(20);
            list.Register(16);
            Assert.True(list.Contains(16) && list.Contains(15));
            list.Fill();
            Assert.True(list.Contains(0));
            list.Clear();
            Assert.False(list.Contains(15));
        }

        [Fact]
        public void CHash16BitRepeatsPerSeedAndStaysInRange()
        {
            CHash16Bit a = new CHash16Bit(7), b = new CHash16Bit(7), c = new CHash16Bit(8), range = new CHash16Bit(9);
            int differ = 0;
            for (int i = 0; i < 100; i++)
            {
                int value = a.NextInt();
                Assert.Equal(value, b.NextInt());
                if (value != c.NextInt()) differ++;
                Assert.InRange(range.NextInt(3), 0, 3);
                Assert.InRange(range.NextFloat(), 0f, 1f);
            }
            // Equal seeds give equal sequences, and seeds 7 and 8 differ in over 90 of 100 values.
            Assert.True(differ > 90);
        }

        [Fact]
        public void Hash16BitIsOneCycle()
        {
            CHash16Bit random = new CHash16Bit(-5);
            int steps = 0;
            do
            {
                random.NextInt();
                steps++;
            }
            while (random.Seed != 5 && steps <= 65536);
            Assert.Equal(65536, steps);
        }

        [Fact]
        public void PathHistoryDropsTheForwardPartOnAppend()
        {
            PathHistory history = new PathHistory();
            Assert.False(history.Valid);
            history.Append("a");
            history.Append("b");
            history.Append("c");
            Assert.Equal("b", history.GoBack());
            Assert.Equal("a", history.GoBack());
            Assert.Null(history.GoBack());
            Assert.Equal("b", history.GoForward());
            history.Append("d");
            // Appending d after stepping back to b drops c, so there is no forward entry and back
            // gives b.
            Assert.Null(history.GoForward());
            Assert.Equal("b", history.GoBack());
        }

        [Fact]
        public void TimerAndValueHistory()
        {
            Timer timer = new Timer(2);
            timer.Tick(5);
            Assert.True(timer.Finished);
            // Ticking 5 against a goal of 2 counts 2 whole goals.
            Assert.Equal(2, timer.GetFinishedTimes());
            timer.ResetGoal(2);
            Assert.False(timer.Finished);

            ValueHistory<int> history = new ValueHistory<int>(values => values.Sum(), 3, 2);
            for (int i = 1; i <= 7; i++)
                history.Write(i);
            Assert.Equal(new[] { 5, 6, 7 }, history.GetInterval(0));
            // Level 0 keeps the last 3 writes, 5, 6 and 7. Level 1 keeps 2 sums: 1+2+3 = 6 and
            // 4+5+6 = 15.
            Assert.Equal(new[] { 6, 15 }, history.GetInterval(1));
        }

        [Fact]
        public void RectangleAndSpaceArithmetic()
        {
            VectorRectangle rectangle = new VectorRectangle(4, 2);
            rectangle.Scale(2);
            rectangle.Expand(2, 0);
            rectangle.Offset(5, 2);
            Assert.Equal((0f, 0f, 10f, 4f), (rectangle.x1, rectangle.y1, rectangle.x2, rectangle.y2));
            Assert.True(rectangle.Intersects(9, 1));
            // A rectangle starting at x 10 only touches the right edge, which does not count as
            // intersecting.
            Assert.False(rectangle.Intersects(new VectorRectangle(10, 0, 12, 4)));
            Assert.Equal(20f, (rectangle * 2 - VectorRectangle.SameValue(0)).Width);

            FloatSpace space = new FloatSpace(1, 2, 3, 4) * 2 + new FloatSpace(0.4f, 0.6f);
            space.SnapToPixel();
            // Doubled to 2, 4, 6, 8, plus 0.4 or 0.6, snapping rounds 2.4, 4.6, 6.4 and 8.6 to 2,
            // 5, 6 and 9. Width 8 equals left plus right.
            Assert.Equal((2f, 5f, 6f, 9f), (space.left, space.top, space.right, space.bottom));
            Assert.Equal(8f, space.Width);
        }

        [Fact]
        public void VersionPacksAndCompares()
        {
            Version version = new Version(1, 2, 3);
            Assert.Equal("v.1.2.3", version.ToString());
            Assert.True(version == new Version(version.Flags));
            Assert.True(new Version(1, 3, 0) > version && version < new Version(2, 0, 0));
            Assert.True(version >= new Version(1, 2, 3) && version <= new Version(1, 2, 4));
            Assert.True(version.SameVersion(new Version(1, 2, 9)));
            Assert.False(version.CompatibleVersion(new Version(1, 3, 0)));
            Assert.True(new Version(2, 0, 0).CompatibleVersion(new Version(1, 5, 0)));
            // SameVersion ignores the third part, and CompatibleVersion fails from 1.2.3 to 1.3.0
            // but holds from 2.0.0 to 1.5.0. A major of 17 wraps to 1 in the packed flags.
            Assert.Equal(1u, new Version(17, 0, 0).Major);
        }
    }
}
