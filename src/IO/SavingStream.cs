using PriraVio.Utility;
using System;
using System.Text;

namespace PriraVio.IO
{
    /// <summary>
    /// Binary writer read back by ReadingStream in the same order: an int as 4 bytes, a string as its
    /// UTF-8 length then its bytes (length -1 for null).
    /// </summary>
    public class SavingStream
    {
        private GrowArray<byte> data;

        public SavingStream()
        {
            data = new GrowArray<byte>(64);
        }

        public byte[] ToArray()
        {
            return data.ToArray();
        }

        public static SavingStream operator +(SavingStream stream, int value)
        {
            stream.data.Add(BitConverter.GetBytes(value));
            return stream;
        }

        public static SavingStream operator +(SavingStream stream, string value)
        {
            if (value == null)
            {
                return stream + -1;
            }

            byte[] bytes = Encoding.UTF8.GetBytes(value);
            stream += bytes.Length;
            stream.data.Add(bytes);
            return stream;
        }
    }
}
