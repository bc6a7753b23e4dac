/*
 * Runs a line-oriented preprocessor that keeps or drops text according to #if/#elif/#else/#endif
 * blocks tested against a list of constant names, with #stopif cutting off the rest of a block and
 * a leading #ignore skipping processing. Construct copies plain runs into result and hands each
 * #if to ChooseOption, which picks one branch, processes it recursively through Construct and
 * jumps past the matching #endif. GetEndPos and GetExitPos count nested #if/#endif pairs, so inner
 * blocks never end an outer one.
 */
using System;
using System.Text;

namespace PriraVio.DefReader {
    public class DefValueConstants {
        const string Const_if = "#if", Const_elif = "#elif", Const_else = "#else", Const_endif = "#endif", Const_stopif = "#stopif", Const_ignore = "#ignore";
        StringBuilder result;
        string[] constants;
        DefValueConstants(ReadOnlySpan<char> text, string[] constants) {
            result = new StringBuilder();
            this.constants = constants ?? new string[0];
            Construct(text, 0, text.Length);
        }
        /// <summary>
        /// Text starting with "#ignore" and a whitespace character is returned without that keyword
        /// and without any processing; text with no '#' is returned unchanged.
        /// </summary>
        public static string Validate(string text, string[] constants) {
            if (text.Length >= Const_ignore.Length && text[0] == '#' && NextReads(text.AsSpan(), 0, Const_ignore))
                return text.AsSpan(Const_ignore.Length).ToString();
            else if (!HasConstants(text))
                return text;
            else
                return new DefValueConstants(text + "\n", constants).result.ToString(); // a directive on the last line ends at a line end too
        }
        static bool HasConstants(string text) {
            for (int i = 0; i < text.Length; i++)
                if (text[i] == '#')
                    return true;
            return false;
        }
        /// <summary>
        /// Copies the range from start up to end into result, leaving out directive lines and
        /// branches that were not chosen; start_pos marks the beginning of the run still waiting to
        /// be copied.
        /// </summary>
        void Construct(ReadOnlySpan<char> text, int start, int end) {
            int start_pos = start;
            for (int pos = start; pos < end;) {
                if (text[pos] == '#') {
                    if (NextReads(text, pos, Const_if)) {
                        if (start_pos < pos)
                            result.Append(text.Slice(start_pos, pos - start_pos));
                        //1- Check constants
                        pos = ChooseOption(text, pos + Const_if.Length);
                        //2- Copy content from constants
                        start_pos = pos;
                    } else if (NextReads(text, pos, Const_stopif)) {
                        //Copy until constants
                        if (start_pos < pos)
                            result.Append(text.Slice(start_pos, pos - start_pos));

                        //Check constant stop
                        start_pos = GetNextLine(text, pos + Const_stopif.Length);
                        // A true #stopif returns at once, dropping everything after its line up to
                        // end; a false one drops only its own line.
                        if (EvaluateConstant(text, pos + Const_stopif.Length)) return;
                        pos++;
                    } else
                        pos++;
                } else
                    pos++;
            }

            if (start_pos < end)
                result.Append(text.Slice(start_pos, end - start_pos));
        }
        /// <summary>
        /// "#if" followed by a space matches, while "#ifdef", or "#if" as the very last characters
        /// of the text, does not.
        /// </summary>
        static bool NextReads(ReadOnlySpan<char> text, int pos, string value) {
            for (int i = 0; i < value.Length; i++) {
                if (i + pos >= text.Length || text[pos + i] != value[i])
                    return false;
            }
            return text.Length > pos + value.Length && char.IsWhiteSpace(text[pos + value.Length]);
        }
        /// <summary>
        /// Expects pos just after "#if" and returns the start of the line after the matching
        /// #endif, or the text end if there is none.
        /// </summary>
        int ChooseOption(ReadOnlySpan<char> text, int pos) {
            //<if>
            if (EvaluateConstant(text, pos)) {
                pos = GetNextLine(text, pos);
                int end = GetEndPos(text, pos);
                Construct(text, pos, end);
            } else {
                //Falied go to <elif> <else> <endif>
                while (pos < text.Length) {
                    pos = GetEndPos(text, pos);
                    if (NextReads(text, pos, Const_endif))
                        break;
                    else if (NextReads(text, pos, Const_else)) {
                        pos = GetNextLine(text, pos + Const_else.Length);
                        int end = GetEndPos(text, pos);
                        Construct(text, pos, end);
                        break;
                    } else if (NextReads(text, pos, Const_elif)) {
                        // A failed #elif continues the loop from after its keyword, so GetEndPos
                        // finds the next branch marker at this level.
                        pos += Const_elif.Length;
                        if (EvaluateConstant(text, pos)) {
                            pos = GetNextLine(text, pos);
                            int end = GetEndPos(text, pos);
                            Construct(text, pos, end);
                            break;
                        }
                    }
                }
            }
            //Go to next <endif>
            return GetExitPos(text, pos);
        }
        /// <summary>
        /// The condition is the rest of the line, trimmed, minus the character just before
        /// line_end, which is the '\n'. A leading '!' negates it, and names compare ordinally and
        /// case-sensitively. With constants {"DEBUG"}, "#if DEBUG" is true and "#if !DEBUG" false;
        /// an empty condition is false.
        /// </summary>
        bool EvaluateConstant(ReadOnlySpan<char> text, int pos) {
            int line_end = GetNextLine(text, pos);
            text = text.Slice(pos, line_end - 1 - pos).Trim();
            if (text.Length == 0) return false;
            bool result = true;
            if (text[0] == '!') {
                text = text.Slice(1);
                result = false;
            }

            for (int i = 0; i < constants.Length; i++)
                if (text.CompareTo(constants[i].AsSpan(), StringComparison.Ordinal) == 0)
                    return result;
            return !result;
        }
        /// <summary>
        /// Returns the next #else, #elif or #endif at nesting depth zero, skipping those inside
        /// nested #if blocks, or the text length if none.
        /// </summary>
        static int GetEndPos(ReadOnlySpan<char> text, int pos) {
            int count = 0;
            //Go to next <endif>
            for (; pos < text.Length; pos++)
                if (text[pos] == '#') {
                    if (NextReads(text, pos, Const_endif)) {
                        if (count == 0)
                            return pos;
                        else count--;
                    } else if (NextReads(text, pos, Const_if))
                        count++;
                    else if (count == 0 && (NextReads(text, pos, Const_else) || NextReads(text, pos, Const_elif)))
                        return pos;
                }
            return pos;
        }
        /// <summary>
        /// Starts at depth one because pos is already inside the block; returns the start of the
        /// line after the #endif that closes it.
        /// </summary>
        static int GetExitPos(ReadOnlySpan<char> text, int pos) {
            int count = 1;
            for (; pos < text.Length; pos++)
                if (text[pos] == '#') {
                    if (NextReads(text, pos, Const_endif)) {
                        count--;
                        if (count == 0)
                            return GetNextLine(text, pos + Const_endif.Length);
                    } else if (NextReads(text, pos, Const_if))
                        count++;
                }
            return pos;
        }
        static int GetNextLine(ReadOnlySpan<char> text, int pos) {
            for (; pos < text.Length; pos++)
                if (text[pos] == '\n')
                    return pos + 1;
            return pos;
        }
    }
}
