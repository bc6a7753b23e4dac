namespace PriraVio.Utility
{
    /// <summary>
    /// Default table of CHash16Bit: each value 0..65535 once, ordered as one single cycle, so following
    /// pos = Hash[pos] from any seed visits every entry. Built by Sattolo's shuffle from a fixed seed,
    /// so it is the same on every run and machine.
    /// </summary>
    public static class Hash16Bit
    {
        public static readonly int[] Hash = Build();

        private static int[] Build()
        {
            int[] hash = new int[65536];

            for (int i = 0; i < hash.Length; i++)
            {
                hash[i] = i;
            }

            // xorshift32 with a fixed seed. j stays below i, which makes the permutation one cycle.
            uint state = 2463534242;

            for (int i = hash.Length - 1; i > 0; i--)
            {
                state ^= state << 13;
                state ^= state >> 17;
                state ^= state << 5;
                int j = (int)(state % (uint)i);
                (hash[i], hash[j]) = (hash[j], hash[i]);
            }

            return hash;
        }
    }
}
