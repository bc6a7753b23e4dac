/*
 * Holds the character range start..end of one entry in a definition text and turns that slice into
 * a name/value pair or into plain text. ReadContent copies the slice into a reused StringBuilder.
 * While copying it drops carriage returns and newlines, cuts everything from "//" to the end of
 * its line, and turns each tab into two spaces. ExtractValue and ExtractText then read from that
 * buffer. Invalidate sets the range to -1, so start and end must be set before either extract
 * call.
 */
using System;
using System.Text;

namespace PriraVio.DefReader
{
    internal class DefValueReaderContent
    {
        // DefValueReaderContent: Parametters
        public int start;
        public int end;
        public ReaderContentType content_type; // what does following value contains

        // DefValueReaderContent: Processing Strings
        private StringBuilder string_builder; // for faster loading

        // DefValueReaderContent: Constructors
        public DefValueReaderContent()
        {
            Invalidate();
            string_builder = new StringBuilder();
        }

        // DefValueReaderContent: Basic Methods
        public void Invalidate()
        {
            start = -1;
            end = -1;
            content_type = ReaderContentType.Empty;
        }

        public DefValue ExtractValue(string text, bool trim_value)
        {
            ReadContent(text, trim_value);

            int stop = 0;
            // Expects the buffer to contain '=', and stop ends at the first one. For "size = 4 //
            // px" with trimming, the buffer is "size = 4 " and stop is 5. The name is then "size"
            // and the value " 4 ", trimmed to "4".
            for (; string_builder[stop] != '='; stop++) ;
            string value = string_builder.ToString(stop + 1, string_builder.Length - stop - 1);
            if (trim_value) value = value.Trim();

            // The name is always trimmed, while the value is trimmed only when trim_value is set.
            return new DefValue() { name = string_builder.ToString(0, stop).Trim(), value = value };
        }

        public string ExtractText(string text)
        {
            ReadContent(text, true);
            // The text is always read with trimming, but only trailing whitespace at the end of
            // the range is cut, so leading spaces stay.
            return string_builder.ToString().TrimEnd(); // the spaces before a comment
        }

        // DefValueReaderContent: Local Methods
        private void ReadContent(string text, bool trim_value) // to string_builder
        {
            string_builder.Clear();
            bool comment = false;
            int actual_end = end;

            // Walks end back past trailing spaces, tabs and line breaks; leading whitespace at
            // start is not removed.
            if (trim_value)
            {
                while (text[actual_end] == ' ' || text[actual_end] == '\t' || text[actual_end] == '\n' || text[actual_end] == '\r') actual_end--;
            }

            for (int i = start; i <= actual_end; i++)
            {
                // Once "//" is seen, every character up to the next newline is skipped, including
                // the second '/'.
                if (comment && text[i] != '\n') continue; // the rest of the line is a comment
                switch (text[i])
                {
                    case '\r': continue;
                    case '/':
                        {
                            // The i < actual_end check keeps the look-ahead inside the range; a
                            // lone '/' is copied as text.
                            if (i < actual_end && text[i + 1] == '/') // comming
                            {
                                comment = true;
                            }
                            else
                            {
                                string_builder.Append(text[i]);
                            }
                            continue;
                        }
                    // Newlines never reach the buffer, so lines in one range are joined with
                    // nothing between them; a newline only ends a comment.
                    case '\n':
                        {
                            if (comment)
                            {
                                comment = false;
                                continue;
                            }
                            else
                            {
                                continue;
                            }
                        }
                    // A tab is stored as two spaces.
                    case '\t':
                        {
                            string_builder.Append(' ');
                            string_builder.Append(' ');
                            continue;
                        }
                    default: break;
                }
                string_builder.Append(text[i]);
            }
        }
    }
}
