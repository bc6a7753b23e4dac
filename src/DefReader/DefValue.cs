/*
 * Holds one name/value pair from a definition file, with typed getters that convert its text on
 * demand and a binary round trip. Numbers go through EquationParser, so a value may be an
 * expression rather than a literal.
 */
using PriraVio.IO;
using PriraVio.Utility;
using System;

namespace PriraVio.DefReader {
    public class DefValue {
        public string name, value;
        public string File { get; internal set; }
        /// <summary>zero based value of line position </summary>
        public int Line { get; internal set; }
        /// <summary>
        /// Splits at the first '=' only, so "a = b=c" gives name "a" and value "b=c"; a line
        /// without '=' leaves both name and value null.
        /// </summary>
        public static DefValue Get(string line) {
            DefValue val = new DefValue();
            if (line.Contains("=")) {
                string[] content = line.Split('=', 2);
                val.name = content[0].Trim();
                val.value = content[1].Trim();
            }
            return val;
        }
        #region Get value as ...
        /// <summary>
        /// The float result is truncated toward zero by the cast, so 2.9 gives 2.
        /// </summary>
        public int GetInt() { return (int)EquationParser.GetFloat(value); }
        public uint GetUInt() { return (uint)EquationParser.GetFloat(value); }
        public float GetFloat() { return EquationParser.GetFloat(value); }
        public bool GetBool() { return bool.Parse(value); }
        /// <summary>
        /// One entry is passed alone and two entries as a pair; any other count reads the first
        /// four entries.
        /// </summary>
        public VectorRectangle GetVectorRectangle() {
            string[] array = value.Split(',');
            if (array.Length == 1)
                return new VectorRectangle(EquationParser.GetFloat(array[0]));
            if (array.Length == 2)
                return new VectorRectangle(EquationParser.GetFloat(array[0]), EquationParser.GetFloat(array[1]));
            return new VectorRectangle(EquationParser.GetFloat(array[0]), EquationParser.GetFloat(array[1]),
                    EquationParser.GetFloat(array[2]), EquationParser.GetFloat(array[3]));
        }
        public object GetEnum(Type type) { return Enum.Parse(type, value); }
        public string[] GetArray() { return value.Split(','); }
        /// <summary>
        /// Each piece is trimmed before parsing; an empty value still yields one piece.
        /// </summary>
        public int[] GetIntArray(char split = ',') {
            var array = value.Split(split);
            int[] result = new int[array.Length];
            for (int i = 0; i < array.Length; i++)
                result[i] = EquationParser.GetInt(array[i].Trim());
            return result;
        }
        public float[] GetFloatArray(char split = ',') {
            var array = value.Split(split);
            float[] result = new float[array.Length];
            for (int i = 0; i < array.Length; i++)
                result[i] = EquationParser.GetFloat(array[i].Trim());
            return result;
        }
        #endregion
        public override string ToString() {
            return name + " = " + value;
        }
        #region I/O
        /// <summary>
        /// Writes name, value, then Line; SetData reads them back in this same order, and File is
        /// not stored.
        /// </summary>
        public void GetData(SavingStream stream) {
            stream += name;
            stream += value;
            stream += Line;
        }
        public void SetData(ReadingStream stream) {
            name = (string)stream;
            value = (string)stream;
            Line = (int)stream;
        }
        #endregion
    }
}
