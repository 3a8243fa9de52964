/*
 * Stores named values in one string as key=value entries, each closed by a separator, for example
 * "a=1;b=2;". SetExpression adds, replaces or removes an entry, and GetExpression finds a key at
 * the start or right after a separator and returns its value. On write, any separator text in keys
 * and values is swapped for SeparatorReplacement, and it is swapped back on read, so a value may
 * contain the separator. Split and GetStringBetween are separate helpers for "name=args" text and
 * for delimited pieces.
 */
using System;
using System.Linq;

namespace VelraLio
{
    /// <summary>
    /// STRING LIST EXPRESSION
    /// </summary>
    public class CStringService
    {
        public string Separator { get; set; }
        /// <summary>
        /// Written in place of Separator inside keys and values by ValidateSet and turned back by
        /// ValidateGet.
        /// </summary>
        public string SeparatorReplacement { get; set; }

        public bool CaseSensitive { get; set; }
        public bool ValidateChars { get; set; }

        public CStringService()
        {
            this.Separator = ";";
            this.CaseSensitive = true;
            this.SeparatorReplacement = "&sep&";
            this.ValidateChars = true;
        }

        public int GetExpressionInt(ref string buffer, string expression, int defaultvalue = 0)
        {
            return LORDELIX.Conversion.TryConvert.ToInt(this.GetExpression(ref buffer, expression), defaultvalue);
        }

        public double GetExpressionDouble(ref string buffer, string expression, double defaultvalue)
        {
            return LORDELIX.Conversion.TryConvert.ToDouble(this.GetExpression(ref buffer, expression), defaultvalue);
        }

        public string GetExpression(ref string buffer, string expression)
        {
            if (buffer == null || expression == null)
            {
                return null;
            }

            // The key is escaped the same way SetExpression escaped it when storing, so a key
            // containing the separator still matches.
            this.ValidateSet(ref expression);

            StringComparison comparison = StringComparison.Ordinal;
            if (this.CaseSensitive == false)
            {
                expression = expression.ToLower();
                comparison = StringComparison.OrdinalIgnoreCase;
            }

            // Putting the separator in front keeps "b" from matching inside "ab=..."; only the
            // very start of the buffer may hold a key with no separator before it, and then i is
            // set to -1 as if a separator stood before index 0.
            int i = buffer.IndexOf(this.Separator + expression + "=", comparison);
            if (i < 0)
            {
                if (buffer.IndexOf(expression + "=", comparison) != 0)
                {
                    return null;
                }

                i = -1;
            }

            int n = expression.Length;
            int e = buffer.IndexOf(this.Separator, i+n);
            if (e < 0)
            {
                e = buffer.Length;
            }
           

            // Example with ";": buffer "a=1;b=2;", key "b" gives i=3, n=1, e=7, so the value
            // starts at 3+1+2=6 with length 7-3-1-2=1, giving "2"; key "a" at the start gives
            // i=-1, e=3 and Substring(2,1) = "1".
            string value = buffer.Substring(i + n + 2, e - i-n - 2);
            this.ValidateGet(ref value);
            return value;
        }

        public void Split(string instring, out string mainstring, out string args, string split = "=")
        {
            if (instring == null)
            {
                mainstring = null;
                args = null;
                return;
            }

            int i = instring.IndexOf(split);

            if (i >= 0)
            {
                // Everything after the first split character is trimmed and unescaped; "name= x"
                // gives mainstring "name" and args "x", and text without the split character gives
                // null args.
                args = instring.Substring(i + 1).Trim();
                this.ValidateGet(ref args);
                mainstring = instring.Substring(0, i);
                return;
            }
            args = null;
            mainstring = instring;
        }

        public string GetStringBetween(ref string buffer, string left, string right, bool remove = false)
        {
            int i = buffer.IndexOf(left);
            if (i < 0)
            {
                return null;
            }

            int n = left.Length;
            int e = buffer.IndexOf(right, i + n);
            if (e < 0)
            {
                return null;
            }

            // Example: "a[b]c" with "[" and "]" gives i=1, n=1, e=3 and result "b"; with remove,
            // the brackets and their contents are cut out, leaving "ac".
            string result = buffer.Substring(i + n, e - i - n);

            if (remove)
            {
                buffer = buffer.Substring(0, i) + buffer.Substring(e + right.Length);
            }
            return result;
        }

        public bool SetExpression(ref string buffer, string expression, string args = null, bool appendalways = false)
        {
            // A null args means delete the entry; it becomes "" only so the escaping and
            // concatenation below work.
            bool removeexp = args == null;
            if (removeexp)
            {
                args = "";
            }

            if (this.ValidateChars)
            {
                ValidateSet(ref expression);
                ValidateSet(ref args);
            }

            args = args + this.Separator;
            expression = expression + "=";

            if (buffer == null)
            {
                buffer = "";
            }

            if (appendalways)
            {
                // This skips the duplicate check, so the buffer may then hold the same key more
                // than once.
                buffer = buffer + expression + args;
                return true;
            }

            //check if expression already added, if added, remove and re-add together with settings
            // The key is compared as GetExpression compares it.
            StringComparison comparison = this.CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            int p = buffer.IndexOf(this.Separator + expression, comparison);
            bool found = p >= 0 || buffer.IndexOf(expression, comparison) == 0;
            if (!found && removeexp == false)
            {
                buffer = buffer + expression + args;
                return true;
            }
             
            // p is moved from the separator to the key (from -1, an imaginary separator, for a key at
            // the start), and e is the separator that ends this entry. An entry with no trailing
            // separator cannot be replaced and returns false.
            if(found)
            { 
                //found it
                p++;
                int e = buffer.IndexOf(this.Separator, p + 1);

                if (e < 0)
                {
                    return false;
                }

                if (removeexp)
                {
                    // Removing b from "a=1;b=2;" keeps "a=1;" and drops "b=2;" together with its
                    // separator.
                    buffer = buffer.Substring(0, p) + buffer.Substring(e + 1);
                    return true;
                }

                // The old entry is cut out and the new one appended, so a replaced key moves to
                // the end: "a=1;b=2;c=3;" with b=5 gives p=4, e=7 and then "a=1;c=3;b=5;".
                buffer = buffer.Substring(0, p) + buffer.Substring(e + 1)  + expression + args;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replace the separator in the string that the user input with the replacement string.
        /// </summary>
        /// <param name="buffer"></param>
        private void ValidateSet(ref string buffer)
        {
            if (this.ValidateChars == false)
            {
                return;
            }

            if (buffer == null)
            {
                return;
            }
            // With the defaults, the value "x;y" is stored as "x&sep&y".
            buffer = buffer.Replace(this.Separator, this.SeparatorReplacement);
        }

        /// <summary>
        /// Restore the separator from the replacement string.
        /// </summary>
        /// <param name="buffer"></param>
        private void ValidateGet(ref string buffer)
        {
            if (this.ValidateChars == false)
            {
                return;
            }

            if (buffer == null)
            {
                return;
            }
            buffer = buffer.Replace(this.SeparatorReplacement, this.Separator);
        }

    }
}
