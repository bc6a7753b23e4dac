/*
 * Parses a call written as name(a, b, ...) into a name and a list of inputs, and stores or
 * restores these through binary streams. The text constructor reads the first word as the name,
 * then collects the words one bracket level deep. The stream constructor reads what GetData
 * writes: the name, the input count, then each input in order.
 */
using PriraVio.IO;
using PriraVio.Utility;

namespace PriraVio.DefReader
{
    public struct MethodParser
    {
        public string name { get; private set; }
        public string[] inputs { get; private set; }

        public MethodParser(string line)
        {
            name = null;
            inputs = null;
            int pos = 0;
            ReadName(line, ref pos);
            ReadInputs(line, ref pos);
        }

        public MethodParser(ReadingStream stream)
        {
            name = null;
            inputs = null;
            SetData(stream);
        }

        private void ReadName(string line, ref int pos)
        {
            name = GetWord(line, ref pos);
        }

        /// <summary>
        /// Tracks bracket depth so that only words at depth one become inputs; a ')' that brings
        /// the depth to zero ends the scan. "Link(Item, size)" gives the name "Link" and the inputs
        /// "Item" and "size".
        /// </summary>
        private void ReadInputs(string line, ref int pos)
        {
            GrowArray<string> input = new GrowArray<string>(1);
            int bracket = 0;
            while (pos < line.Length)
            {
                char c = line[pos];
                if (c == '(')
                {
                    bracket++;
                }
                else
                {
                    if (c == ')')
                    {
                        bracket--;
                        if (bracket <= 0) break;
                    }
                    if (bracket == 1 && c != ',' && c != ' ')
                    {
                        // GetWord leaves pos on the character after the word, and the pos++ below
                        // then steps past it.
                        string str = GetWord(line, ref pos);
                        if (str != null) input.Add(str);
                    }
                }
                pos++;
            }

            inputs = input.ToArray();
        }

        // MethodParser: Read - Helper
        private static string GetWord(string line, ref int pos)
        {
            bool starting = false;
            int start = pos;
            while (pos < line.Length)
            {
                char c = line[pos];
                // Word characters are letters, digits, '_' and ':'. Spaces before a word are
                // skipped, and spaces after it do not end it. A word is returned only when another
                // character follows it, so a word running to the end of the line gives null.
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || (c == '_') || (c == ':'))
                {
                    if (!starting)
                    {
                        starting = true;
                        start = pos;
                    }
                }
                else if (c != ' ')
                {
                    if (starting) return line.Substring(start, pos - start);
                }
                pos++;
            }

            return null;
        }

        // MethodParser: Read-Write
        public void GetData(SavingStream stream)
        {
            stream += name;
            stream += inputs.Length;
            for (int i = 0; i < inputs.Length; i++)
                stream += inputs[i];
        }

        public void SetData(ReadingStream stream)
        {
            name = (string)stream;
            // The count comes before the inputs, matching the order in GetData.
            inputs = new string[(int)stream];
            for (int i = 0; i < inputs.Length; i++)
                inputs[i] = (string)stream;
        }
    }
}
