/*
 * A method that copies another loaded definition into the calling one. Invoke finds the target
 * from the parser's inputs and finishes the target's loading with the same data. It then merges
 * the target into the sender with AddOrReplaceInformation. If no target is found, nothing changes.
 */
using PriraVio.Utility;

namespace PriraVio.DefReader
{
    internal class MethodLink : IMethod
    {
        private MethodParser parser;
        public MethodParser Parser { get { return parser; } }

        public MethodLink(MethodParser parser)
        {
            this.parser = parser;
        }

        public void Invoke(DefValueArray sender, GrowArray<DefValueArray> data)
        {
            DefValueArray definition = Find(data, parser.inputs);
            if (definition == null) return;
            definition.FinishLoading(data);
            sender.AddOrReplaceInformation(definition, false);
        }

        /// <summary>
        /// The input count selects the lookup. One input is a definition name, and two add a child
        /// path. Three are a name, a value name and the string that value must equal, and four add
        /// a child path. Any other count finds nothing.
        /// </summary>
        private DefValueArray Find(GrowArray<DefValueArray> data, string[] inputs)
        {
            if (inputs.Length == 1) return Find(data, inputs[0]);
            if (inputs.Length == 2) return Find(data, inputs[0], inputs[1]);
            if (inputs.Length == 3) return Find(data, inputs[0], inputs[1], inputs[2]);
            if (inputs.Length == 4) return Find(data, inputs[0], inputs[1], inputs[2], inputs[3]);
            return null;
        }

        private DefValueArray Find(GrowArray<DefValueArray> data, string name)
        {
            for (int i = 0; i < data.Count; i++)
            {
                // Returns the first definition with that name; later ones with the same name are
                // never reached.
                if (data[i].Name == name) return data[i];
            }
            return null;
        }

        private DefValueArray Find(GrowArray<DefValueArray> data, string name, string path)
        {
            DefValueArray definition = Find(data, name);
            return definition?.GetChild(path);
        }

        private DefValueArray Find(GrowArray<DefValueArray> data, string name, string value_name, string value_value, string path = null)
        {
            for (int i = 0; i < data.Count; i++)
            {
                // GetString is given null as its default, so a definition without that value
                // matches only if value_value is also null.
                if (data[i].Name == name && data[i].GetString(value_name, null) == value_value)
                {
                    if (path != null) return data[i].GetChild(path);
                    return data[i];
                }
            }
            return null;
        }
    }
}
