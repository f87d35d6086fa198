/*
 * Builds and splits single CSV lines. Generate quotes each value only when needed and joins them;
 * Parse walks a line with a four-state machine, yielding one value per separator and unquoting
 * values wrapped in quotes. Separators can be any strings and are matched longest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DorriNo.Common.Csv
{
    public static class CsvHelper
    {
        private const string DefaultValueSeparator = ",";
        /// <summary>
        /// QuotationCharacter is a const, so it is set although declared later; the result is two
        /// quote characters.
        /// </summary>
        private static readonly string DuplicatedQuotationCharacter = string.Format(string.Format("{0}{1}",QuotationCharacter,QuotationCharacter));
        private const char QuotationCharacter = '"';
        /// <summary>
        /// Start is the beginning of a value, ReadChar an unquoted value with text, Quoted inside
        /// quotes, and TwoQuotes a quote seen while quoted, which is either the closing quote or
        /// the first of a doubled pair.
        /// </summary>
        private enum State
        {
            Start,
            ReadChar,
            TwoQuotes,
            Quoted
        }

        private static readonly string[] DefaultValueSeparators = new[] {DefaultValueSeparator};
        public static string Generate(IEnumerable<string> values, string valueSeparator = DefaultValueSeparator)
        {
            return string.Join(valueSeparator, values.Select(value => MakeCsvFiendly(value,valueSeparator)));
        }

        /// <summary>
        /// parses a csv line to a list of value strings.
        /// Valid for comma separated lists with quoted (") values
        /// https://stackoverflow.com/questions/37147707/split-a-line-of-csv-considering-quotes-and-without-disassembling-quoted-strings
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static IEnumerable<string> Parse(string line)
        {
            return Parse(line, DefaultValueSeparators);
        }
        /// <summary>
        /// Trace of a,"b,""c""",d: a reaches ReadChar and is yielded at the comma; the second
        /// value's comma and doubled quotes stay in Quoted/TwoQuotes, and being in TwoQuotes at the
        /// next comma unquotes it to b,"c"; d is yielded at the end. An empty line yields one empty
        /// string.
        /// </summary>
        public static IEnumerable<string> Parse(string line, string[] valueSeparators)
        {
            int start = 0;
            var state = State.Start;
            int i = 0;
            while (i < line.Length)
            {
                // end marks where the separator starts, so the yielded substring excludes it while
                // start moves past it.
                var end = i;

                if (TryConsumeLongest(valueSeparators, line, ref i))
                    switch (state)
                    {
                        case State.Quoted:
                            break;
                        case State.Start:
                        case State.ReadChar:
                            state = State.Start;
                            yield return line.Substring(start, end - start);
                            start = i;
                            break;
                        case State.TwoQuotes:
                            state = State.Start;
                            yield return Unquote(line.Substring(start, end - start));
                            start = i;
                            break;
                    }
                else if (line[i++]== '\"')
                    switch (state)
                    {
                        case State.Start:
                            state = State.Quoted;
                            break;
                        case State.ReadChar:
                            // A quote inside an unquoted value is kept as a literal character.
                            state = State.ReadChar;
                            break;
                        case State.TwoQuotes:
                            state = State.Quoted;
                            break;
                        case State.Quoted:
                            state = State.TwoQuotes;
                            break;
                    }
                else
                    switch (state)
                    {
                        case State.Start:
                        case State.ReadChar:
                            state = State.ReadChar;
                            break;
                        // Text after a closing quote puts the value back into the quoted state.
                        case State.TwoQuotes:
                            state = State.Quoted;
                            break;
                        case State.Quoted:
                            break;
                    }
            }

            // The remaining text is the last value, so a trailing separator yields a final empty
            // string and an unclosed quote leaves the value raw.
            if (state == State.TwoQuotes)
                yield return Unquote(line.Substring(start));
            else
                yield return line.Substring(start);
        }
        private static string MakeCsvFiendly(string value, string valueSeparator = DefaultValueSeparator)
        {
            // Example: say "hi" becomes "say ""hi"""; values holding the separator or the platform
            // newline are only wrapped.
            bool neededToQoute = false;
            if (value.Contains(QuotationCharacter))
            {
                value = value.Replace(QuotationCharacter.ToString(), DuplicatedQuotationCharacter);
                neededToQoute = true;
            }
            else if (value.Contains(valueSeparator) || value.Contains(Environment.NewLine))
                neededToQoute = true;
            if (!neededToQoute)
                return value;
            return string.Format("{0}{1}{2}", QuotationCharacter, value, QuotationCharacter);
        }
        private static string Unquote(string quotedString)
        {
            if (string.IsNullOrEmpty(quotedString)) 
                return quotedString;
            if (quotedString.Length > 1
                && quotedString.First() == QuotationCharacter
                && quotedString.Last() == QuotationCharacter)
            {
                // Only an even quote count is unwrapped, dropping the outer pair and turning each
                // doubled quote into one; an odd count, as in "a"b", returns the string unchanged.
                int quotationCount = quotedString.Count(x=>x==QuotationCharacter);
                //         1 -> parsed complete csv value
                // x >= 2 -> quotation used to enclose the whole value 
                //     3x -> Value connect beginning and end quotation
                if (quotationCount%2 == 0)
                    return Regex.Replace(quotedString.Substring(1, quotedString.Length - 2), DuplicatedQuotationCharacter, QuotationCharacter.ToString());  
            }
            return quotedString;
        }

        private static bool TryConsumeLongest(IEnumerable<string> tokens, string line, ref int i) => 
            TryConsumeLongest(tokens, line, ref i, out _);

        private static bool TryConsumeLongest(IEnumerable<string> tokens, string line, ref int i, out string token)
        {
            // Longer separators are tried first, so with "," and ",," the text ",," is read as one
            // separator.
            foreach (var t in tokens.OrderByDescending(a => a.Length))
            {
                if (TryConsume(t, line, ref i))
                {
                    token = t;
                    return true;
                }
            }

            token = null;
            return false;
        }

        private static bool TryConsume(string token, string line, ref int i)
        {
            // Too little text left means no match; i moves only on success.
            if (line.Length - i < token.Length)
                return false;

            if (!line.Substring(i).StartsWith(token)) return false;

            i += token.Length;
            return true;
        }
    }
}
