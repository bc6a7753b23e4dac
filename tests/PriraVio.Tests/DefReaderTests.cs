/*
 * Exercises the definition reader end to end. It parses text, files and streams into a
 * DefValueArray tree, applies the # constants that choose which lines reach the parser, links with
 * FinishLoading, reads typed values, edits the tree, writes text back and round-trips the binary
 * form. Load is the parse-then-FinishLoading path that link and setv need, and the shared linked
 * text gives those tests their sources. Names and Text flatten a tree to strings, so a whole tree
 * is compared in one assertion.
 */
using PriraVio.DefReader;
using PriraVio.IO;
using PriraVio.Utility;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace PriraVio.Tests
{
    public class DefReaderTests
    {
        /// <summary>setv(name, value); writes name = value into its definition</summary>
        class SetValue : IMethodCustom, IMethod
        {
            MethodParser parser;
            public string Name => "setv";
            public MethodParser Parser => parser;
            /// <summary>
            /// Each setv call in the text gets its own SetValue holding that call's parser; the
            /// instance in methods serves as the factory.
            /// </summary>
            public IMethod Get(MethodParser parser) => new SetValue { parser = parser };
            /// <summary>
            /// inputs[0] is the value name and inputs[1] its text, so setv(q, 9) gives the sender q
            /// = 9.
            /// </summary>
            public void Invoke(DefValueArray sender, GrowArray<DefValueArray> data) => sender.Write(parser.inputs[0], parser.inputs[1]);
        }

        static readonly IMethodCustom[] methods = { new SetValue() };
        /// <summary>
        /// Base has nested children to merge. The two Kind definitions differ only by type, so
        /// link(Kind, type, ice) must pick the second one.
        /// </summary>
        const string linked = "Base { a = 1; Sub { s = 2; Deep { d = 3; } } Keep { k = 1; } }\n" +
            "Kind { type = fire; } Kind { type = ice; Part { p = 4; } }\n";

        /// <summary>
        /// Tests that need link or setv results load through here, so FinishLoading runs on the
        /// parsed children.
        /// </summary>
        static DefValueArray Load(string text)
        {
            DefValueArray root = DefValueParser.Get(text, "t.def", true, methods);
            root.FinishLoading(root.Children);
            return root;
        }

        static string Names(DefValueArray definition) => string.Join(",", definition.GetChildNameArray());

        /// <summary>
        /// Writes name{values;children} recursively, so two trees give the same string only when
        /// names, values and the order of both match.
        /// </summary>
        static string Text(DefValueArray definition)
        {
            StringBuilder text = new StringBuilder(definition.Name + "{");
            for (int i = 0; i < definition.Values.Count; i++)
                text.Append(definition.Values[i] + ";");
            for (int i = 0; i < definition.Children.Count; i++)
                text.Append(Text(definition.Children[i]));
            return text.Append('}').ToString();
        }

        [Fact]
        public void ParsesValuesChildrenAndEmptyDefinitions()
        {
            // A // comment ends at the line break, a value may hold spaces and a bare name with ;
            // makes an empty child. B! is found as A:B, so the ! is not part of the name.
            DefValueArray root = DefValueParser.Get("A { v = 1; // note\n w = two words; Empty; B! { x = 2; } }\nC;", "t.def");
            Assert.Equal("A,C", Names(root));
            Assert.Equal("two words", root.GetChild("A").GetString("w", null));
            Assert.Equal("Empty,B", Names(root.GetChild("A")));
            Assert.Equal(2, root.GetChild("A:B").GetInt("x", 0));
            // A comment between a name and its {, and one inside a comma list, are skipped, and v
            // still reads 1, 2.
            Assert.Equal(new[] { 1, 2 }, DefValueParser.Get("A // note\n{ v = 1, // one\n 2; }", "t.def").GetChild("A")?.GetIntArray("v", null));
        }

        [Fact]
        public void ReadsFilesAndStreams()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "A { v = 1; }");
            Assert.Equal(path, DefValueParser.GetChildren(path)[0].File);
            DefValueArray from_stream = DefValueParser.Get(new MemoryStream(Encoding.UTF8.GetBytes("A { v = 1; }")));
            Assert.Equal(1, from_stream.GetChild("A").GetInt("v", 0));
        }

        [Theory]
        [InlineData("A { = 1; }", "Value mus have a name", 0)]
        [InlineData("A { v = 1;\n v = 2; }", "Definition already contains value named v.", 1)]
        [InlineData("A { }\n}", "Curly bracket \"}\" is invalid.", 1)]
        [InlineData("{ v = 1; }", "Definition child must have a name before {.", 0)]
        [InlineData("A { unknown(1); }", "Method is invalid \"unknown(1)\".", 0)]
        public void FaultsRaiseDefReaderExceptionWithFileAndLine(string text, string message, int line)
        {
            // Lines count from 0, so a fault on the second line reports 1, and Path starts with
            // "line: N ".
            DefReaderException e = Assert.Throws<DefReaderException>(() => DefValueParser.Get(text, "e.def"));
            Assert.Equal(message, e.Message);
            Assert.Equal("e.def", e.File);
            Assert.StartsWith("line: " + line + " ", e.Path);
        }

        [Fact]
        public void ConstantsChooseTheBranch()
        {
            // The trailing array holds the defined constants. With X defined, P is kept, R under
            // #else is dropped and S after #endif stays.
            DefValueArray root = DefValueParser.Get("#if X\nP;\n#else\nR;\n#endif\nS;", "t.def", true, null, new[] { "X" });
            Assert.Equal("P,S", Names(root));
        }

        /// <summary>
        /// Cases: #elif takes Q when only Y is defined, ! negates, and a nested #if drops P when Y
        /// is missing. #stopif cuts every later line once its constant is defined. A # that does
        /// not start the line, as in c = #fff, is left as value text.
        /// </summary>
        [Theory]
        [InlineData("#if X\nP;\n#elif Y\nQ;\n#else\nR;\n#endif\nS;", "Y", "Q,S")]
        [InlineData("#if X\nP;\n#elif Y\nQ;\n#else\nR;\n#endif\nS;", "", "R,S")]
        [InlineData("#if X\nP;\n#endif\nS;", "", "S")]
        [InlineData("#if !X\nP;\n#endif\nS;", "", "P,S")]
        [InlineData("#if !X\nP;\n#endif\nS;", "X", "S")]
        [InlineData("#if X\n  #if Y\n  P;\n  #endif\nQ;\n#endif\nS;", "X", "Q,S")]
        [InlineData("P;\n#stopif X\nQ;", "X", "P")]
        [InlineData("P;\n#stopif X\nQ;", "", "P,Q")]
        [InlineData("#if X\nc = #fff;\n#endif\nS;", "", "S")]
        [InlineData("#if X\nA { c = #fff; }\n#endif\nS;", "X", "A,S")]
        [InlineData("P; // note\n#if X\nQ;\n#endif\nS;", "X", "P,Q,S")]
        public void ConstantForms(string text, string constants, string names)
        {
            // RemoveEmptyEntries turns "" into no constants rather than one empty name.
            DefValueArray root = DefValueParser.Get(text, "t.def", true, null, constants.Split(',', StringSplitOptions.RemoveEmptyEntries));
            Assert.Equal(names, Names(root));
        }

        [Fact]
        public void IgnoreLeavesConstantLinesAsText()
        {
            // After #ignore, # lines pass through unchanged even with X defined; only the #ignore
            // line's break remains of it.
            Assert.Equal("\n#if X\nP;", DefValueConstants.Validate("#ignore\n#if X\nP;", new[] { "X" }));
        }

        [Fact]
        public void LinkMergesWithoutReplacing()
        {
            // L's own a = 9 is kept over Base's a = 1, while Sub:Deep still arrives through the
            // link.
            DefValueArray l = Load(linked + "L { link(Base); a = 9; }").GetChild("L");
            Assert.Equal(9, l.GetInt("a", 0));
            Assert.Equal(3, l.GetChild("Sub:Deep").GetInt("d", 0));
        }

        /// <summary>
        /// A path argument brings Sub:Deep's d straight into L. link(Kind, type, ice) chooses the
        /// Kind whose type is ice, and a fourth argument then takes Part from it.
        /// </summary>
        [Theory]
        [InlineData("link(Base, Sub:Deep);", "d", "3")]
        [InlineData("link(Kind, type, ice);", "type", "ice")]
        [InlineData("link(Kind, type, ice, Part);", "p", "4")]
        [InlineData("setv(q, 9);", "q", "9")]
        public void MethodsFindTheirSource(string method, string name, string value)
        {
            Assert.Equal(value, Load(linked + "L { " + method + " }").GetChild("L").GetString(name, null));
        }

        [Fact]
        public void IgnoreKeepsALinkedChildOutAndRemoveDropsOne()
        {
            // Keep.Ignore keeps Keep from arriving through the link. Sub.Remove in Patch deletes
            // L's Sub when Patch is applied through AddOrReplaceInformation, which also sets a.
            DefValueArray root = Load(linked + "L { link(Base); Keep.Ignore; }\nPatch { Sub.Remove; a = 5; }");
            DefValueArray l = root.GetChild("L");
            Assert.Null(l.GetChild("Keep"));
            l.AddOrReplaceInformation(root.GetChild("Patch"));
            Assert.Null(l.GetChild("Sub"));
            Assert.Equal(5, l.GetInt("a", 0));
        }

        [Fact]
        public void ReadsValuesWithDefaults()
        {
            // Text is read per type: 2*3 evaluates to 6, Friday parses to a DayOfWeek, and 1,2,3,4
            // gives width 2 (3 minus 1), so the numbers are read as corners rather than position
            // and size.
            DefValueArray x = DefValueParser.Get("X { i = 2*3; f = 1.5; b = true; e = Friday; r = 1,2,3,4; arr = a,b; " +
                "ia = 1, 2+1; fa = 0.5, 2; p = 1|3, r=1.2.5, 7; }", "t.def").GetChild("X");
            Assert.Equal(6, x.GetInt("i", 0));
            Assert.Equal(6u, x.GetUInt("i", 0));
            Assert.Equal(1.5f, x.GetFloat("f", 0));
            Assert.True(x.GetBool("b", false));
            Assert.Equal(DayOfWeek.Friday, x.GetEnum("e", null, typeof(DayOfWeek)));
            Assert.Equal(2f, x.GetVectorRectangle("r", default).Width);
            Assert.Equal(new[] { "a", "b" }, x.GetArray("arr", null));
            Assert.Equal(new[] { 1, 3 }, x.GetIntArray("ia", null));
            Assert.Equal(new[] { 0.5f, 2f }, x.GetFloatArray("fa", null));
            // | is an inclusive range: 1|3 gives 1, 2, 3, and 3|1 below gives 3, 2, 1. r=1.2.5
            // expands to 1, 3, 5, and 7 stays as it is.
            Assert.Equal(new[] { 1, 2, 3, 1, 3, 5, 7 }, x.GetIntArrayParsed("p", null));
            Assert.Equal(42, x.GetInt("missing", 42));
            // Only the first = splits name from value; later = signs stay in the value.
            Assert.Equal("r=1.2.5", DefValue.Get("p = r=1.2.5").value);
        }

        [Fact]
        public void FindsAndChangesChildrenAndValues()
        {
            DefValueArray root = DefValueParser.Get("A { B { C { w = one two; } } B2; x1 = 1; x2 = 2; y = 3; d = 3|1; }", "t.def");
            DefValueArray a = root.GetChild("A");
            Assert.Equal("one two", root.GetChild("A:B:C").GetString("w", null));
            Assert.Null(root.GetChild("A:C"));
            // ^B matches B and B2, not C, which sits one level deeper.
            Assert.Equal(2, a.GetChildArray(new Regex("^B")).Length);
            Assert.Equal(2, a.GetValueArray(new Regex("^x")).Length);
            Assert.Equal(new[] { 3, 2, 1 }, a.GetIntArrayParsed("d", null));
            Assert.Equal(6, a.GetWordCount());
            a.Write("z", 7);
            // Empty text removes y instead of storing it.
            a.AddOrReplaceValue(new DefValue { name = "y", value = "" });
            // With false, the existing x1 = 1 is kept.
            a.AddOrReplaceValue(new DefValue { name = "x1", value = "5" }, false);
            // Replacing B2 keeps the child order B, B2.
            a.AddOrReplaceChild(new DefValueArray("t.def", 0, "B2"));
            Assert.Equal(7, a.GetInt("z", 0));
            Assert.False(a.ContainsValue("y"));
            Assert.Equal(1, a.GetInt("x1", 0));
            Assert.Equal("B,B2", Names(a));
        }

        [Fact]
        public void WrittenDefinitionsParseBackToTheSameTree()
        {
            DefValueArray tree = DefValueParser.Get("A { v = 1; Empty; B { x = two words; } }\nC;", "t.def");
            DefValueWriter writer = new DefValueWriter();
            writer.WriteComment("made by a test");
            writer.Write(tree);
            // Every writer call after the tree must still give text the parser accepts: D stays
            // open until ExitDefinition, so E lands inside it, and WriteLine adds G as raw text.
            writer.trim = true;
            writer.WriteDefinition("D");
            writer.WriteValue("s", "1");
            writer.WriteValueSpaceless("t", "2");
            writer.WriteValueArray("arr", new object[] { 1, 2, 3 }, 2);
            writer.WriteDefinitionWithValueSignleLine("E", "e", "5");
            writer.ExitDefinition();
            writer.WriteEmptyDefinition("F");
            writer.WriteLine("G { g = 1; }");
            string path = Path.GetTempFileName();
            writer.Save(path);

            DefValueArray back = DefValueParser.Get(path);
            // Only A is compared whole; the written D to G are checked by name and value.
            Assert.Equal(Text(tree.GetChild("A")), Text(back.GetChild("A")));
            Assert.Equal("A,C,D,F,G", Names(back));
            Assert.Equal(new[] { 1, 2, 3 }, back.GetChild("D").GetIntArray("arr", null));
            Assert.Equal(3, back.GetChild("D").GetInt("s", 0) + back.GetChild("D").GetInt("t", 0));
            Assert.Equal(5, back.GetChild("D:E").GetInt("e", 0));
        }

        [Fact]
        public void BinaryFormFinishesLoadingAsParsed()
        {
            // The tree is saved before FinishLoading, so in both trees the link and setv results
            // come from FinishLoading run after the load, and the results must match.
            DefValueArray parsed = DefValueParser.Get(linked + "L { link(Base); Child { setv(q, 9); } }", "t.def", true, methods);
            SavingStream stream = new SavingStream();
            parsed.GetData(stream);
            DefValueArray back = DefValueParser.Get(new ReadingStream(stream.ToArray()), "t.def", methods);
            parsed.FinishLoading(parsed.Children);
            back.FinishLoading(back.Children);
            Assert.Equal(Text(parsed), Text(back));
            Assert.Equal("9", back.GetChild("L:Child").GetString("q", null));
        }
    }
}
