/*
 * Tokenizes definition text after DefValueConstants has applied the conditional directives.
 * GetNextContent scans character by character until one token is complete: a value "name = text;",
 * a child start "name {", a child end "}", an empty child "name;" or a method "(...);". It records
 * the token's span in content for ExtractValue and ExtractText. Lines count from zero, and "//"
 * starts a comment running to the end of the line.
 */
namespace PriraVio.DefReader {
    class DefValueReader {
        #region Variables
        private string text, file;
        private int pos;
        DefValueReaderContent content;
        /// <summary>
        /// Counts the '\n' characters seen, starting at zero to match the zero-based Line stored on
        /// values and definitions.
        /// </summary>
        public int Current_line { get; private set; }
        public int Current_line_pos { get; private set; }
        char Current_char => text[pos];
        char Next_char => text[pos + 1];
        bool Next_char_valid => pos < text.Length - 1;
        public ReaderContentType Current_content {
            get { return content.content_type; }
            private set { content.content_type = value; }
        }
        public bool Finished => pos >= text.Length;
        #endregion
        public DefValueReader(string text, string file, string[] constants) {
            this.text = DefValueConstants.Validate(text, constants);
            this.file = file;
            pos = 0;
            content = new DefValueReaderContent();
            Current_line = 0;
            Current_line_pos = 0;
        }

        /// <summary>
        /// Clears the previous token, then reads until a type is set or the text ends; at the end
        /// the type can stay Empty.
        /// </summary>
        public void GetNextContent() {
            content.Invalidate();
            while (!Finished && Current_content == ReaderContentType.Empty)
                ReadNext();
        }

        public void ThrowException(string text) {
            throw new DefReaderException(text, file, $"line: {Current_line}   position: {Current_line_pos}");
        }

        public DefValue ExtractValue(bool trim_value) {
            return content.ExtractValue(text, trim_value);
        }
        public string ExtractText() {
            return content.ExtractText(text);
        }

        /// <summary>
        /// Skips blanks first; after the switch, pos++ moves past the handled character, including
        /// the ';' that ReadToTheTarget stops on.
        /// </summary>
        void ReadNext() {
            GetNextCharacter();
            if (Finished) {
                content.Invalidate();
                return;
            }

            switch (Current_char) {
                // A ';' with nothing before it is ignored; text followed by ';' without '=' or '{'
                // becomes an empty child.
                case ';': {
                        content.end = pos - 1;
                        if (content.start == -1)
                            content.Invalidate();
                        else if (Current_content == ReaderContentType.Empty)
                            Current_content = ReaderContentType.ChildEmpty;
                        break;
                    }
                case '=': {
                        if (Current_content == ReaderContentType.Value)
                            ThrowException("Equal is declared several times. Did you miss semicolon?");
                        if (content.start == -1)
                            content.start = pos;
                        // The value runs to the next ';', across line breaks, and the token span
                        // ends just before it.
                        ReadToTheTarget(';');
                        content.end = pos - 1;
                        Current_content = ReaderContentType.Value;
                        break;
                    }
                case '{': {
                        if (content.start == -1)
                            ThrowException("Definition child must have a name before {.");
                        content.end = pos - 1;
                        Current_content = ReaderContentType.ChildStart;
                        break;
                    }
                case '}':
                    content.end = pos;
                    Current_content = ReaderContentType.ChildEnd;
                    break;
                case '\n':
                    StartNewLine();
                    break;
                // Like a value, a method runs to the next ';' whatever lines it spans.
                case '(':
                    ReadToTheTarget(';');
                    content.end = pos - 1;
                    Current_content = ReaderContentType.Method;
                    break;
                // For "//" the rest of the line is skipped; GetNextLine counts the line, and the
                // trailing pos++ then steps over the '\n' so it is not counted twice.
                case '/':
                    //Check comments
                    if (Next_char_valid && Next_char == '/')
                        GetNextLine();
                    else {
                        //Start - Add if any
                        if (content.start == -1)
                            content.start = pos;
                    }
                    break;
                default: {
                        if (content.start == -1)
                            content.start = pos;
                        break;
                    }
            }
            pos++;
        }
        void StartNewLine() {
            Current_line++;
            // The column restarts at 1 while lines count from 0.
            Current_line_pos = 1;
        }
        void GetNextCharacter() {
            while (!Finished && CharEmpty(Current_char)) {
                Current_line_pos++;
                pos++;
            }
        }
        void GetNextLine() {
            while (!Finished && Current_char != '\n') {
                Current_line_pos++;
                pos++;
            }
            StartNewLine();
        }
        /// <summary>
        /// Stops on target without consuming it, or at the text end if target never appears.
        /// </summary>
        void ReadToTheTarget(char target) {
            while (!Finished && Current_char != target) {
                if (Current_char == '\n')
                    StartNewLine();
                Current_line_pos++;
                pos++;
            }
        }
        /// <summary>
        /// '\r' is a blank, so CRLF line ends count once, through their '\n'.
        /// </summary>
        static bool CharEmpty(char character) {
            return character == ' ' || character == '\t' || character == '\r';
        }
    }
}
