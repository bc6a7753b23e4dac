/*
 * Builds a DefValueArray tree from definition text by pulling tokens from DefValueReader and
 * moving a current node down on "{" and back up on "}". The text-based Get overloads funnel into
 * the private constructor, which places the file's top-level definitions under a root node named
 * "File Parent"; the ReadingStream overload instead rebuilds a tree saved with GetData. Values,
 * empty children and methods are attached to whichever node is current, and methods are only
 * collected here, not run.
 */
using System.Collections.Generic;
using System.IO;
using System;

namespace PriraVio.DefReader {
    public class DefValueParser {
        private readonly DefValueArray parent;
        private readonly string file;
        private readonly DefValueReader reader;
        private bool trim_value;
        private IMethodCustom[] methods;

        /// <summary>
        /// Reading happens inside the constructor, so once a parser exists it is complete, or a
        /// DefReaderException has been thrown.
        /// </summary>
        private DefValueParser(string text, string file, bool trim_value, IMethodCustom[] methods, string[] constants) {
            this.methods = methods;
            //Create parent
            parent = new DefValueArray() {
                name = "File Parent",
                File = file,
                Line = 0
            };

            this.file = file;
            this.trim_value = trim_value;
            reader = new DefValueReader(text, file, constants);

            //Read elements
            Read(parent);
        }

        /// <summary>Gets the children of the parent in defined <paramref name="file"/></summary>
        public static DefValueArray[] GetChildren(string file, bool trim_value = true, IMethodCustom[] methods = null, string[] constants = null) {
            DefValueArray arr = Get(file, trim_value, methods, constants);
            return arr.Children.ToArray();
        }
        /// <summary>Gets the Defs in defined <paramref name="file"/></summary>
        public static DefValueArray Get(string file, bool trim_value = true, IMethodCustom[] methods = null, string[] constants = null) {
            // The path doubles as the file name reported in errors and stored on every node.
            return Get(System.IO.File.ReadAllText(file), file, trim_value, methods, constants);
        }
        public static DefValueArray Get(Stream file, bool trim_value = true, IMethodCustom[] methods = null, string[] constants = null) {
            // Stream input has no name, so nodes and errors carry an empty file name.
            return Get(new StreamReader(file).ReadToEnd(), "", trim_value, methods, constants);
        }
        public static DefValueArray Get(string text, string file_name, bool trim_value = true, IMethodCustom[] methods = null, string[] constants = null) {
            DefValueParser reader = new DefValueParser(text, file_name, trim_value, methods, constants);
            return reader.parent;
        }
        /// <summary>Reads the Defs written by <see cref="DefValueArray.GetData"/>; custom methods are found in <paramref name="methods"/></summary>
        public static DefValueArray Get(IO.ReadingStream stream, string file_name, IMethodCustom[] methods = null) {
            // The root is named after the file, and SetData then overwrites that name with the one
            // stored in the stream.
            DefValueArray reader = new DefValueArray(file_name, 0, file_name);
            reader.SetData(stream, methods);
            return reader;
        }

        /// <summary>Invokes method and returns result</summary>
        public static IMethod TryReadMethod(MethodParser parser, IMethodCustom[] methods = null) {
            // "link" is checked first, so a custom method with that name is never chosen;
            // otherwise the first custom method whose Name matches wins, and null means none did.
            if (parser.name == "link")
                return new MethodLink(parser);
            if (methods != null)
                for (int i = 0; i < methods.Length; i++)
                    if (parser.name == methods[i].Name)
                        return methods[i].Get(parser);
            return null;
        }
        /// <summary>
        /// Loops until the reader has consumed all text; current is the node receiving content and
        /// moves only on child start and end tokens.
        /// </summary>
        void Read(DefValueArray current) {
            while (!reader.Finished) {
                reader.GetNextContent();
                switch (reader.Current_content) {
                    case ReaderContentType.Value: {
                            //Values
                            DefValue val = reader.ExtractValue(trim_value);
                            if (val.name == "") reader.ThrowException("Value mus have a name");
                            val.File = file;
                            val.Line = reader.Current_line;
                            SetValue(current, val);
                            break;
                        }
                    // At top level, or inside a definition whose name ends with '!', same-named
                    // children are all kept; elsewhere AddOrReplaceChild without replacing adds
                    // the new child only when no child of that name is there yet.
                    case ReaderContentType.ChildStart: {
                            //Child
                            DefValueArray next = new DefValueArray() {
                                name = reader.ExtractText(),
                                parent = current,
                                File = file,
                                Line = reader.Current_line,
                            };
                            //A-Add the definition if it does not exist
                            if (current == parent || current.name.EndsWith('!'))
                                current.Children.Add(next);
                            else
                                current.AddOrReplaceChild(next, false);
                            //B-Enter the definition
                            current = next;
                            break;
                        }
                    // Closing while at the root means the braces are unbalanced. The '!' only
                    // matters while its block is being read; once closed, the node keeps the plain
                    // name.
                    case ReaderContentType.ChildEnd: {
                            if (current.Parent == null) reader.ThrowException("Curly bracket \"}\" is invalid.");
                            //Remove inhert symbol
                            if (current.name.EndsWith('!'))
                                current.name = current.name.Remove(current.name.Length - 1);
                            //Go to upper definition
                            current = current.Parent;
                            break;
                        }
                    case ReaderContentType.ChildEmpty: {
                            //Add empty definition
                            GetEmptyDefinition(current, reader.ExtractText());
                            break;
                        }
                    case ReaderContentType.Method: {
                            IMethod method = TryReadMethod(reader.ExtractText());
                            if(method != null)
                                current.Methods.Add(method);
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Unlike the static version, an unknown method name here is a parse error reported at the
        /// current line.
        /// </summary>
        IMethod TryReadMethod(string text) {
            IMethod result = TryReadMethod(new MethodParser(text), methods);
            if (result == null) reader.ThrowException("Method is invalid \"" + text + "\".");
            return result;
        }
            /// <summary>
            /// An empty name adds nothing; otherwise a child without values is appended even if
            /// that name already exists.
            /// </summary>
            void GetEmptyDefinition(DefValueArray current, string name) {
            if (name == "")
                return;
            DefValueArray definition = new DefValueArray {
                name = name,
                parent = current
            };

            current.Children.Add(definition);
        }

        /// <summary>
        /// Names must be unique within one definition, so a second "a = ..." in the same block
        /// throws; with that checked, AddOrReplaceValue simply appends.
        /// </summary>
        void SetValue(DefValueArray definition, DefValue value) {
            //A - Already contains value so it is mistake
            if (definition.ContainsValue(value.name))
                reader.ThrowException("Definition already contains value named " + value.name + ".");

            //B - Add value
            definition.AddOrReplaceValue(value, false);
        }
    }
}
