/*
 * Produces a repeatable sequence of numbers by walking an int table. Each Next call replaces pos
 * with hash[pos] and derives its result from the entry at the new pos, so every table entry must
 * itself be a valid index into the table. The default table is Hash16Bit.Hash, and a custom table
 * can be passed in. Two instances with the same table and position yield the same sequence.
 */
namespace PriraVio.Utility
{
    public class CHash16Bit
    {
        /// <summary>
        /// Returns the current position, which moves with each Next call, not the seed first given.
        /// </summary>
        public int Seed { get { return pos; } }

        /// <summary>
        /// Scales an entry by the table length, so entries in [0, Length) give values in [0, 1).
        /// </summary>
        private float Get_float { get { return (float)hash[pos] / hash.Length; } }
        private int Get_int { get { return hash[pos]; } }

        private int[] hash;
        private int pos;

        public CHash16Bit(int seed = 0)
        {
            hash = Hash16Bit.Hash;
            SetSeed(seed);
        }

        public CHash16Bit(int[] hash, int seed = 0)
        {
            this.hash = hash;
            SetSeed(seed);
        }

        /// <summary>
        /// The copy shares the table array but keeps its own position, so it continues from the
        /// same point and then advances independently.
        /// </summary>
        public CHash16Bit GetThreadCopy()
        {
            return new CHash16Bit(hash, pos);
        }

        public static float GetFloat(int seed)
        {
            return (float)Hash16Bit.Hash[seed] / Hash16Bit.Hash.Length;
        }

        public static float GetFloatMinus(int seed)
        {
            // Doubles the [0, 1) value and subtracts one, giving [-1, 1). These static helpers
            // index with seed directly, without the sign flip and modulo that SetSeed applies, so
            // seed must already be in range.
            return (float)Hash16Bit.Hash[seed] / Hash16Bit.Hash.Length * 2f - 1f;
        }

        public void SetSeed(int seed)
        {
            if (seed < 0)
            {
                // Folds the seed into the table: with a 100-entry table, -250 becomes 250 and then
                // 50.
                seed = -seed;
            }

            seed %= hash.Length;
            pos = seed;
        }

        public float NextFloat()
        {
            pos = hash[pos];
            return Get_float;
        }

        public float NextFloat(float max)
        {
            pos = hash[pos];
            return Get_float * max;
        }

        public float NextFloat(float min, float max)
        {
            pos = hash[pos];
            return (max - min) * Get_float + min;
        }

        public int NextInt()
        {
            pos = hash[pos];
            return Get_int;
        }

        public int NextInt(int max)
        {
            pos = hash[pos];
            // Rounds to nearest, so the result can equal max: with Get_float 0.9 and max 4, 3.6 +
            // 0.5 gives 4.
            return (int)(Get_float * max + 0.5f);
        }

        public int NextInt(int min, int max)
        {
            pos = hash[pos];
            // The same rounding, offset by min: with min 2, max 6 and Get_float 0.3, 1.2 + 2 + 0.5
            // = 3.7 is truncated to 3.
            return (int)((max - min) * Get_float + min + 0.5f);
        }
    }
}
