/*
 * Keeps a set of integer ids as single bits, eight per byte, in an array sized once at
 * construction and replaced only by Expand. Register sets, Unregister clears and Contains tests
 * the bit at byte id / 8, position id % 8. An id whose byte index falls past the array is skipped,
 * and Contains reports false for it.
 */
namespace PriraVio.Utility
{
    public class ByteBoolList
    {
        public int Capacity { get { return bytes.Length * 8; } }

        private byte[] bytes;

        public ByteBoolList(int capacity = 8)
        {
            if (capacity < 8)
            {
                capacity = 8;
            }

            // Rounds up to whole bytes, so Capacity can exceed the request: 20 gives (20 + 7) / 8
            // = 3 bytes, a Capacity of 24.
            bytes = new byte[((capacity + 7) / 8)];
        }

        public void Register(int id)
        {
            int byte_id = id / 8;

            if (byte_id >= 0 && byte_id < bytes.Length)
            {
                // For id 13 this is byte 1 with mask 1 << 5 = 32; setting a bit that is already
                // set changes nothing.
                bytes[byte_id] |= (byte)(1 << (id % 8));
            }
        }

        public void Unregister(int id)
        {
            int byte_id = id / 8;

            if (byte_id >= 0 && byte_id < bytes.Length)
            {
                bytes[byte_id] &= (byte)~(1 << (id % 8));
            }
        }

        public bool Contains(int id)
        {
            int byte_id = id / 8;

            if (byte_id < 0 || byte_id >= bytes.Length)
            {
                return false;
            }

            return (bytes[byte_id] & (byte)(1 << (id % 8))) > 0;
        }

        public void Fill()
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                // Fill also sets the padding bits of the last byte, so Contains is true for every
                // id below Capacity, not only below the requested capacity.
                bytes[i] = 255;
            }
        }

        public void Clear()
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = 0;
            }
        }

        public void Expand(int capacity)
        {
            // A smaller request is ignored, and an equal one still reallocates at the same size.
            // Old bytes keep their positions and the added bytes start cleared.
            if (capacity < Capacity)
            {
                return;
            }

            byte[] temp = new byte[((capacity + 7) / 8)];
            bytes.CopyTo(temp, 0);
            bytes = temp;
        }
    }
}
