/*
 * Evaluates an arithmetic expression string by recursive descent over one shared cursor. GetNext
 * reads an operand and passes it to PerformOperation. The operand can be a number, a signed or
 * slash-prefixed operand, or a parenthesised group with an optional (int) or (float) cast.
 * PerformOperation reads the next operator and either applies it to the following operand or
 * returns so that a caller applies it. ParseState.operation holds the operator whose right side is
 * being read and serves as a precedence guard. Values are carried as SmartNumber, and an invalid
 * expression or a division by zero yields SmartNumber.Get().
 */
using System;

namespace PriraVio.Utility
{
    public static class EquationParser
    {
        public static float GetFloat(string text)
        {
            // Empty text is handled here because GetNext reads Text[pos] before any length check.
            if (text == null || text == "")
            {
                return 0;
            }

            SmartNumber n = GetNext(new ParseState(text));
            return n.GetFloat();
        }

        public static int GetInt(string text)
        {
            // The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
            return (int)GetFloat(text);
        }

        private static SmartNumber GetNext(ParseState state)
        {
            // Skips leading whitespace; text that is whitespace to the end yields the default
            // number.
            while (char.IsWhiteSpace(state.Text[state.pos]))
            {
                state.pos++;

                if (state.pos == state.Text.Length)
                {
                    return SmartNumber.Get();
                }
            }

            char c = state.Text[state.pos];

            if (char.IsDigit(c))
            {
                return PerformOperation(SmartNumber.Get(ReadNumber(state)), state);
            }
            else if (c == '/')
            {
                // A '/' at operand position comes from PerformOperation stepping back onto a
                // division operator. The operand after it is read here and marked as a divisor.
                state.pos++;
                SmartNumber number;

                if (char.IsDigit(state.NextChar()))
                {
                    number = SmartNumber.Get(ReadNumber(state));
                }
                else
                {
                    number = GetNext(state);
                }

                number.div = true;
                return PerformOperation(number, state);
            }
            else if (c == '+')
            {
                state.pos++;
                SmartNumber number;

                if (char.IsDigit(state.NextChar()))
                {
                    number = SmartNumber.Get(ReadNumber(state));
                }
                else
                {
                    number = GetNext(state);
                }
                return PerformOperation(number, state);
            }
            else if (c == '-')
            {
                state.pos++;
                SmartNumber number;

                if (char.IsDigit(state.NextChar()))
                {
                    number = SmartNumber.Get(ReadNumber(state));
                }
                else
                {
                    // Only the operand is negated: the terms after it are read once it is.
                    Operation prev_operation = state.operation;
                    // Div is the highest enum value, so the nested PerformOperation returns after
                    // the first operand: "-(2)*3" negates 2 and only then multiplies by 3.
                    state.operation = Operation.Div;
                    number = GetNext(state);
                    state.operation = prev_operation;
                }

                number.Multiply(-1);
                return PerformOperation(number, state);
            }
            else if (c == '(')
            {
                state.pos++;

                //The code inside parenthesis supports it's own type conversions
                //The parenthesis itsef, might also have a conversion after it, default is float
                bool to_float = true;
                // After the optional cast, the substate reads on to the next ')' at its level or
                // to the end, so "(int)3.7+1.5" converts the whole 5.2.
                if (Match(state, "float)"))
                {
                    state.pos += "float)".Length;
                }
                else if (Match(state, "int)"))
                {
                    to_float = false;
                    state.pos += "int)".Length;
                }

                // A fresh state starts with operation Add and no force_finish. The group therefore
                // parses on its own, and the ')' that ends it does not end the outer expression.
                ParseState substate = new ParseState(state.Text);
                substate.pos = state.pos;
                SmartNumber number = GetNext(substate);

                if (to_float)
                {
                    number.ConvertToFloat();
                }
                else
                {
                    number.ConvertToInt();
                }

                // Resumes the outer expression after the group's text.
                state.pos = substate.pos;
                return PerformOperation(number, state);
            }

            return SmartNumber.Get();
        }

        /// <summary>
        /// The order is the precedence: a higher value binds tighter.
        /// </summary>
        private enum Operation
        {
            Add,
            Modulus,
            Mult,
            Div
        }

        private static SmartNumber PerformOperation(SmartNumber left, ParseState state)
        {
            //Called after left has been read
            Operation operation = ReadOperation(state);
            // Saved so the caller's guard is back in place after this operator's right side is
            // read.
            Operation prev_operation = state.operation;

            if (!state.Valid)
            {
                return SmartNumber.Get();
            }

            // Returns the left operand when the input or group has ended, or when a tighter
            // pending operator must apply to it first. Stepping back leaves the operator for the
            // caller's ReadOperation. In "2*3+4", reading 3 under Mult meets '+', so 3 is returned
            // and 2*3 is formed before the '+' is handled.
            if (state.Finished || state.operation > operation)
            {
                if (!state.Finished)
                {
                    state.pos--;
                }

                return left;
            }
            if (operation == Operation.Add || operation == Operation.Div)
            {
                // Stepping back onto '+', '-' or '/' lets GetNext read the sign or slash together
                // with the operand. Subtraction thus becomes adding a negated number: "5-3+1" is 5
                // + (-3 + 1).
                state.pos--;
            }
            // Guards the right operand: any operator after it that binds less tightly is left for
            // this level.
            state.operation = operation;

            SmartNumber right = GetNext(state);

            if (!state.Valid)
            {
                return SmartNumber.Get();
            }

            switch (operation)
            {
                case Operation.Add:
                    left.Add(right);
                    break;
                case Operation.Div:
                    // Division by zero yields the default number rather than throwing.
                    if (right.GetFloat() == 0)
                    {
                        return SmartNumber.Get();
                    }

                    // A left operand that is itself a divisor multiplies with the next divisor, so
                    // chained divisions group as a/(b*c). In "8/2/2" the divisors 2 and 2 give 4,
                    // and 8 / 4 = 2.
                    if (left.div)
                    {
                        left.Multiply(right);
                    }
                    else
                    {
                        left.Divide(right);
                    }
                    break;
                case Operation.Mult:
                    left.Multiply(right);
                    break;
                case Operation.Modulus:
                    left.Modulus(right);
                    break;
            }
            state.operation = prev_operation;

            if (state.Finished)
            {
                return left;
            }

            // Continues left to right, one recursion level per operator.
            return PerformOperation(left, state);
        }

        private class ParseState
        {
            public string Text { get; private set; }
            public bool Valid { get; private set; }
            public int pos;
            /// <summary>
            /// Set when ReadOperation meets ')', which ends the current group early.
            /// </summary>
            public bool force_finish;

            /// <summary>
            /// The operator whose right side is being parsed; it starts at Add, the lowest.
            /// </summary>
            public Operation operation;

            public char this[int i] => Text[i];
            public bool Finished => pos == Text.Length || force_finish;

            public ParseState(string text)
            {
                Text = text;
                Valid = true;
            }

            public char NextChar()
            {
                for (int i = pos; i < Text.Length; i++)
                {
                    if (!char.IsWhiteSpace(Text[i]))
                    {
                        return Text[i];
                    }
                }

                // A space is returned at the end of the text so that callers' digit tests fail.
                return ' ';
            }

            public void Invalidate(string text)
            {
                // Text is replaced by the message, so afterwards Finished compares pos against the
                // message length.
                Text = text + " at " + pos.ToString();
                Valid = false;
            }

            public override string ToString()
            {
                string s = "";
                for (int i = 0; i < pos; i++)
                {
                    s += Text[i].ToString();
                }

                s += '[' + Text[pos].ToString() + ']';

                for (int i = pos + 1; i < Text.Length; i++)
                {
                    s += Text[i].ToString();
                }

                return s;
            }
        }

        private static object ReadNumber(ParseState state, bool force_float = false)
        {
            // Digits accumulate into value without regard to any decimal point. decimal_at records
            // the point, and the scaling at the end divides by one power of ten per digit after
            // it: "12.75" gives 1275 / 10^(5 - 2 - 1) = 12.75.
            float value = 0;
            int start = -1;
            int decimal_at = -1;
            bool float_force = force_float;
            bool negative = false;

            while (state.pos < state.Text.Length)
            {
                char c = state[state.pos];

                if (char.IsDigit(c))
                {
                    if (start == -1)
                    {
                        start = state.pos;
                    }
                    value = value * 10 + c - '0';
                }
                else if (char.IsWhiteSpace(c))
                {
                    // Whitespace is skipped before the first digit and while value is still 0, so
                    // "0 5" reads as 5. Otherwise whitespace ends the number.
                    if (start != -1 && value != 0)
                    {
                        break;
                    }
                }
                else if (c == '.' || c == ',')
                {
                    if (start == -1)
                    {
                        state.Invalidate("Invalid . at number");
                        break;
                    }
                    decimal_at = state.pos;
                    float_force = true;
                }
                else if (c == 'f')
                {
                    if (start == -1)
                    {
                        state.Invalidate("Invalid f at number");
                        break;
                    }
                    // 'f' forces a float and ends the number. pos has moved past the 'f', so
                    // decimal_at moves too: "1.5f" ends with pos 4 and decimal_at 2, giving 15 /
                    // 10 = 1.5.
                    float_force = true;
                    state.pos++;

                    if (decimal_at == -1)
                    {
                        break;
                    }
                    decimal_at++;

                    break;//Should be ending of number: }1f*1 = 1}f*1 
                }
                else if (c == '-')
                {
                    // A sign is accepted only before the digits. This is how the exponent's sign
                    // in "1e-3" is read, since GetNext consumes an operand's own sign first.
                    if (start != -1)
                    {
                        break;
                    }
                    start = state.pos;
                    negative = true;
                }
                else if (c == '+')
                {
                    if (start != -1)
                    {
                        break;
                    }
                    start = state.pos;
                }
                else if (c == 'e' || c == 'E')
                {
                    if (start == -1)
                    {
                        state.Invalidate("Invalid e notation");
                        break;
                    }
                    int e_at = state.pos;
                    state.pos++;
                    // The exponent is read recursively as a float and leaves pos after it, so the
                    // loop exits without the step at its bottom.
                    float e_num = (float)ReadNumber(state, true);
                    value *= (float)Math.Pow(10, e_num);

                    if (decimal_at != -1)
                    {
                        // The exponent holds no fraction digits, so decimal_at follows it: 1.5e3
                        // gives 1500.
                        decimal_at += state.pos - e_at;
                    }

                    break;
                }
                else
                {
                    break;
                }
                state.pos++;
            }

            if (!state.Valid)
            {
                return null;
            }

            if (decimal_at != -1)
            {
                value /= (float)Math.Pow(10, state.pos - decimal_at - 1);
            }

            if (negative)
            {
                value = -value;
            }

            // The result is an int unless a point, comma or 'f' forced a float. An exponent alone
            // does not, so "2e-1" truncates 0.2 to 0.
            return float_force ? (object)value : (int)(value);
        }

        private static Operation ReadOperation(ParseState state)
        {
            while (state.pos < state.Text.Length)
            {
                char c = state[state.pos];

                switch (c)
                {
                    // Both signs map to Add, because PerformOperation steps back and the operand
                    // carries its own sign.
                    case '+':
                    case '-':
                        state.pos++;
                        return Operation.Add;

                    case '*':
                        state.pos++;
                        return Operation.Mult;

                    case '/':
                        state.pos++;
                        return Operation.Div;

                    case '%':
                        state.pos++;
                        return Operation.Modulus;

                    // ')' is consumed and marks the state finished, and the loop then ends with
                    // Add returned.
                    case ')':
                        state.pos++;
                        state.force_finish = true;
                        break;

                    default:
                        if (char.IsWhiteSpace(c))
                        {
                            state.pos++;
                            continue;
                        }
                        break;
                }
                break;
            }

            // Any other character that is not whitespace leaves the state unfinished and
            // invalidates it.
            if (!state.Finished)
            {
                state.Invalidate("Invalid operator " + state.Text[state.pos]);
            }

            return Operation.Add;
        }

        private static bool Match(ParseState state, string text)
        {
            // Fails early when the text is too short to hold the match at pos.
            if (state.Text.Length < text.Length + state.pos)
            {
                return false;
            }

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != state.Text[state.pos + i])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
