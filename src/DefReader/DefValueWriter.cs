/*
 * Builds definition text in memory and writes it out with Save. A block is written as its name, a
 * "{" line, its contents indented by tab_spaces per level, and a "}" line. WriteDefinition and
 * ExitDefinition are used in pairs. The current indent is cached in tab_string and rebuilt only
 * when the depth changes. Write(DefValueArray) walks a tree recursively, writing values before
 * children. The trim flag drops the spaces around "=".
 */
using System.IO;
using System.Text;

namespace PriraVio.DefReader
{
    public class DefValueWriter
    {
        // DefValueWriter: Parametters
        public int tab_spaces = 2;
        public bool trim = false;
        private StringBuilder text;
        /// <summary>
        /// Nesting depth; tab_string holds tab_spaces times this many spaces.
        /// </summary>
        private int tab; // how many tabs are in the row
        private string tab_string; // tab in string

        // DefValueWriter: Constructors
        public DefValueWriter()
        {
            text = new StringBuilder();
            tab = 0;
            tab_string = "";
        }

        // DefValueWriter: Basic Methods
        public void Save(string path)
        {
            File.WriteAllText(path, text.ToString());
        }

        public void Write(DefValueArray definition)
        {
            // All values of a definition are written before any of its children, whatever order
            // they were read in.
            for (int i = 0; i < definition.Values.Count; i++)
                Write(definition.Values[i]);

            for (int i = 0; i < definition.Children.Count; i++)
            {
                // A child with neither values nor children is written as a single "name;" line
                // instead of an empty block.
                if (definition.Children[i].Children.Count == 0 && definition.Children[i].Values.Count == 0)
                {
                    WriteEmptyDefinition(definition.Children[i].name);
                }
                else
                {
                    WriteDefinition(definition.Children[i].Name);
                    Write(definition.Children[i]);
                    ExitDefinition();
                }
            }
        }

        public void Write(DefValue value)
        {
            WriteValue(value.name, value.value);
        }

        public void WriteDefinition(string name)
        {
            text.Append(tab_string + name);
            NewLine();
            text.Append(tab_string + "{");
            NewLine();
            tab++;
            GetTabString();
        }

        public void WriteDefinitionWithValueSignleLine(string definition_name, string value_name, string value)
        {
            // Writes a block holding one value on a single line, for example "item { size = 4; }",
            // without changing the depth.
            if (trim) text.Append(tab_string + definition_name + " { " + value_name + "=" + value + "; }");
            else text.Append(tab_string + definition_name + " { " + value_name + " = " + value + "; }");
            NewLine();
        }

        public void WriteEmptyDefinition(string name)
        {
            text.Append(tab_string + name + ";");
            NewLine();
        }

        public void ExitDefinition()
        {
            // At depth zero nothing is written, so an extra call adds no stray "}".
            if (tab == 0)
                return;
            tab--;
            GetTabString();
            text.Append(tab_string + "}");
            NewLine();
        }

        public void WriteValue(string name, string value)
        {
            if (trim) text.Append(tab_string + name + "=" + value + ";");
            else text.Append(tab_string + name + " = " + value + ";");
            NewLine();
        }

        public void WriteValueSpaceless(string name, string value)
        {
            text.Append(tab_string + name + "=" + value + ";");
            NewLine();
        }

        public void WriteValueArray(string name, object[] values, int line_length = -1)
        {
            // A negative line_length puts every value on one line.
            if (line_length < 0) line_length = values.Length;
            text.Append(tab_string + name + " = ");
            // Continuation lines are padded to line up under the first value: indent length + name
            // + 3 for " = ". With a two-space indent, name "ids", values 1 to 5 and line_length 2,
            // the output is "  ids = 1, 2, ", then "        3, 4, ", then "        5;".
            string added_tab = GetSpaceString(tab_string.Length + name.Length + 3);
            for (int i = 0; i < values.Length; i++)
            {
                if (i > 0 && i % line_length == 0)
                {
                    NewLine();
                    text.Append(added_tab);
                }
                text.Append(values[i].ToString());
                // Only the last value gets ';'; an empty array writes just "name = " and a line
                // break.
                if (i == values.Length - 1) text.Append(';');
                else text.Append(", ");
            }
            NewLine();
        }

        public void WriteComment(string text)
        {
            // Comments are written at column zero, without the current indent.
            this.text.Append("// " + text);
            NewLine();
        }

        public void WriteLine(string text)
        {
            this.text.Append(text);
            NewLine();
        }

        public void NewLine()
        {
            // Every line ends with "\r\n".
            text.Append("\r\n");
        }

        // DefValueWriter: Local Methods
        private void GetTabString()
        {
            tab_string = GetSpaceString(tab_spaces * tab);
        }

        private string GetSpaceString(int spaces)
        {
            char[] chars = new char[spaces];
            for (int i = 0; i < chars.Length; i++)
                chars[i] = ' ';
            return new string(chars);
        }
    }
}
