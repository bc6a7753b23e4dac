/*
 * Keeps a named definition node holding values, child nodes and pending methods, forming a tree
 * that the parser builds and that can merge other trees into it. Lookups walk children by
 * ':'-separated name paths, and the typed getters fall back to a default only when a value is
 * absent. The AddOrReplace methods merge another tree into this one, honouring ".Ignore" and
 * ".Remove" child names and treating an empty value as a delete. FinishLoading runs the collected
 * methods bottom-up once, and GetData and SetData write and read the whole subtree in one fixed
 * order.
 */
using PriraVio.IO;
using PriraVio.Utility;
using System;
using System.Text.RegularExpressions;

namespace PriraVio.DefReader {
    public class DefValueArray {
        public string File { get; internal set; }
        /// <summary>zero based value of line position</summary>
        public int Line { get; internal set; }
        internal string name;
        public string Name { get { return name; } }
        internal DefValueArray parent;
        public DefValueArray Parent { get { return parent; } }
        public GrowArray<DefValueArray> Children { get; private set; }
        public GrowArray<DefValue> Values { get; private set; }
        /// <summary>
        /// Methods collected during parsing; FinishLoading invokes them and then sets this to null,
        /// which marks the node as finished.
        /// </summary>
        internal GrowArray<IMethod> Methods { get; private set; }

        public DefValueArray() {
            Children = new GrowArray<DefValueArray>(1);
            Values = new GrowArray<DefValue>(1);
            Methods = new GrowArray<IMethod>(1);
        }
        public DefValueArray(string file, int line, string name) : this() {
            File = file;
            Line = line;
            this.name = name;
        }
        /// <summary>
        /// Recurses into children before running this node's own methods, so each method sees
        /// children that are already finished; the null check makes a repeated call do nothing.
        /// </summary>
        public void FinishLoading(GrowArray<DefValueArray> data) {
            if (Methods == null) return;
            //Loads children stuff
            for (int i = 0; i < Children.Count; i++)
                Children[i].FinishLoading(data);
            //Load this stuff
            for (int i = 0; i < Methods.Count; i++)
                Methods[i].Invoke(this, data);
            Methods = null;
        }
        /// <summary>Search for value in this array incase it does not exist returns value with <paramref name="name"/> = null and value = null</summary>
        public DefValue GetValue(string name) {
            for (int i = 0; i < Values.Count; i++)
                if (Values[i].name == name)
                    return Values[i];
            return new DefValue();
        }
        public bool ContainsValue(string name) { return GetValue(name).value != null; }
        /// <summary>
        /// A new name adds the given instance itself. For an existing name, replace=false leaves it
        /// alone; otherwise an empty string value removes every value of that name, and any other
        /// text overwrites the existing entry's value while keeping its File and Line.
        /// </summary>
        public void AddOrReplaceValue(DefValue value, bool replace = true) {
            DefValue val = GetValue(value.name);
            if (val.name == null) {
                Values.Add(value);
                return;
            }
            if (replace) {
                if (value.value == "") Values.Remove(other => other.name == value.name);
                else val.value = value.value;
            }
        }
        public void AddOrReplaceChild(DefValueArray child, bool replace = true) {
            // The lookup goes through GetChild, so a name containing ':' is treated as a path. A
            // new child is adopted by setting its parent; an existing one absorbs the child's
            // contents instead.
            DefValueArray arr = GetChild(child.name);
            if (arr == null) {
                Children.Add(child);
                child.parent = this;
            }
            else arr.AddOrReplaceInformation(child, replace);
        }
        public void AddOrReplaceInformation(DefValueArray definition, bool replace = true) {
            for (int i = 0; i < definition.Values.Count; i++)
                AddOrReplaceValue(definition.Values[i], replace);

            // Methods is recreated if this node was already finished, so merged methods run on a
            // later FinishLoading.
            if (definition.Methods != null && definition.Methods.Count > 0) {
                if (Methods == null) Methods = new GrowArray<IMethod>(definition.Methods.Count);
                Methods.Add(definition.Methods);
            }

            for (int i = 0; i < definition.Children.Count; i++) {
                // A child named, for example, "Tree" is skipped when this node already has a child
                // "Tree.Ignore".
                if (GetChild(definition.Children[i].name + ".Ignore") != null)
                    continue;
                //Check for remove value
                if (definition.Children[i].name.EndsWith(".Remove")) {
                    // "Tree.Remove" deletes this node's child "Tree", only when replacing, and is
                    // never added itself.
                    if (replace) {
                        string _name = definition.Children[i].name.Replace(".Remove", "");
                        Children.Remove(other => other.name == _name);
                    }
                    continue;
                }

                AddOrReplaceChild(definition.Children[i], replace);
            }
        }
        /// <summary>
        /// Counts the space-separated pieces of every value in the subtree; an empty value still
        /// counts as one.
        /// </summary>
        public int GetWordCount() {
            int total = 0;
            for (int i = 0; i < Values.Count; i++)
                total += Values[i].value.Split(" ").Length;
            for (int i = 0; i < Children.Count; i++)
                total += Children[i].GetWordCount();
            return total;
        }
        public DefValueArray GetChild(string name_path) {
            var path = name_path.Split(':');
            return GetChild(path, 0);
        }

        /// <summary>
        /// Returns the children whose names match the pattern anywhere, as IsMatch does, in their
        /// stored order.
        /// </summary>
        public DefValueArray[] GetChildArray(Regex regex) {
            GrowArray<DefValueArray> array = new GrowArray<DefValueArray>(1);
            for (int i = 0; i < Children.Count; i++)
                if (regex.IsMatch(Children[i].name))
                    array.Add(Children[i]);
            return array.ToArray();
        }
        public string[] GetChildNameArray() {
            string[] names = new string[Children.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = Children[i].Name;
            return names;
        }
        public DefValue[] GetValueArray(Regex regex) {
            GrowArray<DefValue> array = new GrowArray<DefValue>(1);
            for (int i = 0; i < Values.Count; i++)
                if (regex.IsMatch(Values[i].name))
                    array.Add(Values[i]);
            return array.ToArray();
        }
        /// <summary>Gets child through a path separated by <c>:</c> examples: "Starting:X", "Path:Childish:Child" </summary>
        DefValueArray GetChild(string[] path, int pos) {
            // An exhausted path returns this node. Children sharing a name are tried in order, so
            // if the first "A" has no "B" the next "A" is searched; null means no branch matches.
            if (pos == path.Length) return this;
            DefValueArray array = null;
            for (int i = 0; i < Children.Count; i++)
                if (Children[i].name == path[pos]) {
                    array = Children[i].GetChild(path, pos + 1);
                    if (array != null) return array;
                }

            return null;
        }

        /// <summary>
        /// Like every getter below, the default is used only when the name is missing; a present
        /// value that cannot be parsed is still handed to the converter.
        /// </summary>
        public string GetString(string name, string default_value) {
            DefValue value = GetValue(name);
            if (value.value == null) return default_value;
            return value.value;
        }
        public int GetInt(string name, int default_value) {
            DefValue value = GetValue(name);
            if (value.value == null) return default_value;
            return value.GetInt();
        }
        public uint GetUInt(string name, uint default_value) {
            DefValue value = GetValue(name);
            if (value.value == null) return default_value;

            return value.GetUInt();
        }
        public float GetFloat(string name, float default_value) {
            DefValue value = GetValue(name);
            if (value.value == null) return default_value;

            return value.GetFloat();
        }
        public bool GetBool(string name, bool default_value) {
            DefValue value = GetValue(name);
            if (value.value == null) return default_value;

            return value.GetBool();
        }
        public VectorRectangle GetVectorRectangle(string name, VectorRectangle default_value) {
            DefValue value = GetValue(name);
            if (value.value == null) return default_value;

            return value.GetVectorRectangle();
        }
        public object GetEnum(string name, object default_value, Type type) {
            DefValue value = GetValue(name);
            if (value.value == null) return default_value;

            return value.GetEnum(type);
        }
        public string[] GetArray(string name, string[] default_value) {
            DefValue value = GetValue(name);
            if (value.value == null) return default_value;
            return value.GetArray();
        }
        /// <summary>Gets array of comma-separated integer</summary>
        public int[] GetIntArray(string name, int[] default_value) {
            DefValue value = GetValue(name);
            if (value.value == null) return default_value;
            return value.GetIntArray();
        }
        /// <summary>
        /// Gets array of comma-separated integer, while allowing inteval and range equations
        /// <![CDATA[
        /// Intervals: i=x|y    example: i=1|9   is valid as 1,2,3,4,5,6,7,8,9
        /// Ranges:    i=r=x.y.z  example: i=r=1.2.9   is valid as 1,3,5,7,9
        /// ]]> 
        /// </summary>
        public int[] GetIntArrayParsed(string name, int[] default_value) {
            // Each comma-separated entry is expanded by AppendArrayParsed and the results are
            // joined in order, so "1|3,7" gives 1, 2, 3, 7.
            DefValue value = GetValue(name);
            if (value.value == null) return default_value;
            var array = value.GetArray();
            GrowArray<int> result = new GrowArray<int>(8);
            for (int i = 0; i < array.Length; i++)
                AppendArrayParsed(result, array[i]);
            return result.ToArray();
        }
        public float[] GetFloatArray(string name, float[] default_value) {
            DefValue value = GetValue(name);
            if (value.value == null) return default_value;
            return value.GetFloatArray();
        }
        /// <summary>Write a name value pair in this definition</summary>
        public void Write(string name, object value) {
            // Appends without checking for an existing name, so a repeated name gives duplicate
            // entries, and GetValue only ever returns the first.
            DefValue val = new DefValue();
            val.name = name;
            val.value = value.ToString();
            Values.Add(val);
        }

        /// <summary>
        /// Handles one comma-separated item. "9|7" counts down and yields 9, 8, 7; equal ends yield
        /// one number.
        /// </summary>
        private void AppendArrayParsed(GrowArray<int> array, string line) {
            line = line.Trim();

            //Check for interval
            if (line.Contains("|")) {
                string[] parts = line.Split('|');
                int start = EquationParser.GetInt(parts[0]);
                int end = EquationParser.GetInt(parts[1]);
                if (start < end)
                    for (; start <= end; start++)
                        array.Add(start);
                else
                    while (start >= end)
                        array.Add(start--);
                return;
            }

            //Check for range
            if (line.Length > 2 && line[0] == 'r' && line[1] == '=') {
                // A range needs exactly three '.'-separated parts: start, step and end. "r=1.2.9"
                // adds 1, 3, 5, 7, 9, stopping once start passes end; with any other part count
                // the whole item falls through to plain parsing.
                string[] parts = line.Substring(2).Split('.');
                if (parts.Length == 3) {
                    int start = EquationParser.GetInt(parts[0]);
                    int increment = EquationParser.GetInt(parts[1]);
                    int end = EquationParser.GetInt(parts[2]);
                    while (start <= end) {
                        array.Add(start);
                        start += increment;
                    }
                    return;
                }
            }

            //Just value
            array.Add(EquationParser.GetInt(line));
        }
        public override string ToString() {
            return name;
        }
        #region IO
        /// <summary>
        /// Writes name and Line, then the counts and contents of values, methods (through each
        /// method's parser) and children; SetData must read in exactly this order.
        /// </summary>
        public void GetData(SavingStream stream) {
            stream += name;
            stream += Line;
            //Values
            stream += Values.Count;
            for (int i = 0; i < Values.Count; i++)
                Values[i].GetData(stream);
            //Methods
            stream += Methods.Count;
            for (int i = 0; i < Methods.Count; i++)
                Methods[i].Parser.GetData(stream);
            //Children
            stream += Children.Count;
            for (int i = 0; i < Children.Count; i++)
                Children[i].GetData(stream);
        }
        /// <summary>
        /// File is not in the stream, so the caller sets File first, and it is copied to each value
        /// and child before they read. Methods are rebuilt by name through
        /// DefValueParser.TryReadMethod using the given custom list.
        /// </summary>
        public void SetData(ReadingStream stream, IMethodCustom[] methods = null) {
            name = (string)stream;
            Line = (int)stream;

            //Values
            int length = (int)stream;
            Values.EnsureCapacity(length);
            for (int i = 0; i < length; i++) {
                DefValue val = new DefValue();
                val.File = File;
                val.SetData(stream);
                Values.Add(val);
            }

            //Methods
            length = (int)stream;
            Methods.EnsureCapacity(length);
            for (int i = 0; i < length; i++) {
                MethodParser parser = new MethodParser(stream);
                Methods.Add(DefValueParser.TryReadMethod(parser, methods));
            }

            //Children
            length = (int)stream;
            Children.EnsureCapacity(length);
            for (int i = 0; i < length; i++) {
                DefValueArray arr = new DefValueArray();
                arr.File = File;
                arr.SetData(stream, methods);
                Children.Add(arr);
            }
        }
        #endregion
    }
}
