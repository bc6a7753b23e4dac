/*
 * Reads ints and strings from a byte array through casts that each advance one shared cursor.
 * Values must be read back in the order a SavingStream wrote them, since nothing in the bytes
 * marks what kind of value comes next.
 */
using System;
using System.Text;

namespace PriraVio.IO
{
    /// <summary>
    /// Reads back what a SavingStream wrote, value by value in the order written.
    /// </summary>
    public class ReadingStream
    {
        private byte[] data;
        private int pos;

        public ReadingStream(byte[] data)
        {
            this.data = data;
        }

        public static explicit operator int(ReadingStream stream)
        {
            int value = BitConverter.ToInt32(stream.data, stream.pos);
            stream.pos += 4;
            return value;
        }

        public static explicit operator string(ReadingStream stream)
        {
            int length = (int)stream;

            // A negative length marks null; SavingStream writes -1 for a null string, and no
            // string bytes follow it.
            if (length < 0)
            {
                return null;
            }

            string value = Encoding.UTF8.GetString(stream.data, stream.pos, length);
            stream.pos += length;
            return value;
        }
    }
}
