/*
 * Reads and edits flat strings of name=value entries joined by a separator, by default "a=1;b=2",
 * and lists of such strings stored as "id<data>" blocks. CStringService does all the position
 * finding and string splicing, and each edit writes a new string back through a ref parameter.
 * CNamedArgs owns one buffer and its own CStringService and forwards every lookup and edit to it.
 * CNamedArgsV adds a change flag, and CNamedArgsList picks blocks out of a list and hands their
 * data to CNamedArgs, CArgs or other _CArgsBase objects. When ValidateChars is on, separators
 * inside values are swapped for a placeholder on write and restored on read, and a value in double
 * quotes may hold separators.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using LORDELIX.NamedArgs;

namespace LORDELIX.NamedArgs
{
    /// <summary>
    /// Stateless apart from its settings and the enumerator kept between First and GetNext, so one
    /// instance can serve many buffers, provided they share the separator, assign string and case
    /// rule.
    /// </summary>
    public class CStringService
    {
        /// <summary>
        /// Placeholder that ValidateSet puts in place of each separator inside a value and that
        /// ValidateGet turns back into the separator.
        /// </summary>
        private   string SeparatorReplacement;
        /// <summary>
        /// A value that starts with this character right after the assign string is read up to the
        /// next unescaped one, so it may contain separators.
        /// </summary>
        private const string _quote = "\"";
        /// <summary>
        /// Set by First and read by GetNext, so GetNext needs a prior First, and IsContaining
        /// replaces it.
        /// </summary>
        private CArgs enumInstance;
        public string _Separator { get; set; }

        public bool ValidateChars { get; set; }
        public string AssignChar { get; set; }

        /// <summary>
        /// Used only for the name search in GetExpPos. CNamedArgs.IgnoreCase switches it between
        /// Ordinal and OrdinalIgnoreCase.
        /// </summary>
        public StringComparison ComparisonType = StringComparison.Ordinal;
        public CStringService()
        {
            _Separator = ";";
            AssignChar = "=";
            SeparatorReplacement = "$%s%$";
            ValidateChars = true;
        }
        /// <summary>
        /// The default is turned into text so that a missing entry comes back from GetExpression as
        /// that text, and TryConvert.ChangeType then converts whichever string it gets, with the
        /// default as its fallback.
        /// </summary>
        public T Get<T>(ref string buffer, string var, T defaultValue)
        {
            return LORDELIX.Conversion.TryConvert.ChangeType<T>(GetExpression(ref buffer, var, defaultValue.ToString()), defaultValue);
        }
        public bool Set<T>(ref string buffer, string varName, T value)
        {
            return SetExpression(ref buffer, varName, value.ToString());
        }
        /// <summary>
        /// Finds the first entry named varName. On success p is the name start (one more for a
        /// quoted value), pvalue the first value character and pend the last value character,
        /// quotes excluded. An empty value gives pend = pvalue - 1. Other methods take the value as
        /// Substring(pvalue, pend - pvalue + 1) and splice new text between pvalue and pend.
        /// </summary>
        public bool GetExpPos(string buffer, string varName, out int p, out int pend, out int pvalue)
        {
            if (buffer == null)
            {
                p = -1;
                pend = 0;
                pvalue = -1;
                return false;
            }
            // Searching for separator+name+assign first keeps a name from matching the tail of a
            // longer one, such as "b=" inside "ab=".
            p = buffer.IndexOf(_Separator + varName + AssignChar, ComparisonType);
            if (p < 0)
            {
                // Without a leading separator, a match only counts at index 0, the first entry of
                // the buffer.
                p = buffer.IndexOf(varName + AssignChar, ComparisonType);
                if (p != 0)
                {
                    pend = pvalue = -1;
                    return false;
                }

            }
            else p = p + 1;

            int varlen = varName.Length;
            // varlen + 1 skips the name and a one-character assign string to look at the first
            // value character.
            if (buffer.Substring(p + varlen + 1).StartsWith(_quote, StringComparison.Ordinal))
            {
                // komplizierter fall
                p = p + 1;
                // Starts the search right after the opening quote. With p moved one place on, p +
                // varlen + 1 is two places past the assign string.
                int search = p + varlen + 1;
                for (; ; )
                {
                    pend = buffer.IndexOf(_quote, search);
                    // A quote preceded by a backslash is skipped and the search goes on after it.
                    // If no closing quote exists, pend is -1 and the value runs to the end of the
                    // buffer.
                    if ((pend < 0) || ((pend - p) > 1 && buffer.Substring(pend - 1, 1) != @"\")) break;

                    search = pend + 1;
                }

            }
            else
            {
                // standardfall
                pend = buffer.IndexOf(_Separator, p + 1);
            }

            // Converts the position of the closing quote or next separator into the last value
            // character. With none found, the value ends at the buffer's last character.
            if (pend == -1)
            {
                pend = buffer.Length - 1;
            }
            else
            {
                pend = pend - 1;
            }
            // Example "a=1;b=22;c=3", name "b": ";b=" is at 3, so p = 4 and the next separator is
            // at 8, giving pend = 7, pvalue = 6 and the value "22". For 'b="x;y"' the quotes at 6
            // and 10 give pvalue = 7 and pend = 9, so the value is "x;y".
            pvalue = p + varlen + 1;
            // Logs the name to the console and reports not found when the value would start past
            // the buffer's end.
            if (pvalue > buffer.Length)
            {
                System.Console.WriteLine("NamedArgs 649: Empty expression at end of string. Return false?: " + varName);
                return false;
            }

            return true;

        }
        /// <summary>
        /// increase a integer value by a value, or create it, if it does not exist.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="varName"></param>
        /// <param name="value"></param>
        public bool Increase(ref string buffer, string varName, long value = 1)
        {
            int p, pend;
            int pvalue;
            // A missing entry is appended as separator+name+assign+value, even to an empty buffer,
            // so "" with "n" becomes ";n=1". The leading separator is still found by GetExpPos.
            if (!GetExpPos(buffer, varName, out p, out pend, out pvalue))
            {
                buffer = buffer + _Separator + varName + AssignChar + value;
                return true;
            }
            // The existing value must parse as a long, or long.Parse throws, and an empty value
            // throws too. Example: "n=5;m=2" increased by 3 gives "n=8;m=2". A quoted number keeps
            // its quotes, because only the text between pvalue and pend is replaced.
            long current = long.Parse(buffer.Substring(pvalue, pend - pvalue + 1));
            buffer = buffer.Substring(0, pvalue) + (current + value) + buffer.Substring(pend + 1);
            return true;

        }
        /// <summary>
        /// Any failure, including a non-numeric or out-of-range value, is caught and gives
        /// defaultValue, unlike GetExpressionLong.
        /// </summary>
        public int GetExpressionInt(ref string buffer, string varName, int defaultValue)
        {
            try
            {
                var value = GetExpression(ref buffer, varName);
                if (value == null) return defaultValue;
                return int.Parse(value);
            }
            catch
            {
                return defaultValue;
            }

        }
        /// <summary>
        /// No catch here, so a present but non-numeric value makes long.Parse throw. Only a missing
        /// entry gives the default, widened from int.
        /// </summary>
        public long GetExpressionLong(ref string buffer, string varName, int defaultValue)
        {
            var value = GetExpression(ref buffer, varName);
            if (value != null) return long.Parse(value);
            return defaultValue;
        }
        public double GetExpressionDouble(ref string buffer, string varName, double defaultValue)
        {
            var buf = GetExpression(ref buffer, varName);
            if (buf != null) return LORDELIX.Conversion.TryConvert.ToDouble(buf, defaultValue);
            return defaultValue;

        }

        /// <summary>
        /// Returns defaultValue for a null buffer or name or a missing entry. The buffer is never
        /// changed here, even though it is passed by ref.
        /// </summary>
        public string GetExpression(ref string buffer, string varName, string defaultValue = null)
        {
            if (buffer == null || varName == null) return defaultValue;
            int p, pend;
            int pvalue;
            if (!GetExpPos(buffer, varName, out p, out pend, out pvalue)) return defaultValue;
            int len = pend - pvalue + 1;
            // A present but empty entry returns "", which callers such as IsDefined use to tell it
            // apart from a missing one, which returns null by default.
            if (len <= 0) return "";
            string value = buffer.Substring(pvalue, len);
            if (ValidateChars)
                ValidateGet(ref value);
            return value;

        }

        /// <summary>
        /// Removes the entry and the separator before it, keeping the one after. Example:
        /// "a=1;b=2;c=3" without b gives "a=1;c=3". For the first entry p is moved to 1 so nothing
        /// before it is cut, and "a=1;b=2" without a becomes ";b=2". An entry with an empty value
        /// goes too, and a quoted one with its quotes.
        /// </summary>
        public string ExtractExpression(ref string buffer, string varName, string defaultValue = null)
        {
            if (buffer == null || varName == null) return defaultValue;
            int p, pend;
            int pvalue;
            if (!GetExpPos(buffer, varName, out p, out pend, out pvalue)) return defaultValue;
            int len = pend - pvalue + 1;
            string value = len <= 0 ? "" : buffer.Substring(pvalue, len);
            if (ValidateChars)
                ValidateGet(ref value);
            // Widens p and pend over the quotes so the removal below takes them along with the
            // value.
            WholeEntry(buffer, pvalue, ref p, ref pend);
            if (p == 0) p = 1;
            // pend can reach the buffer length only when a quoted value has no closing quote and
            // WholeEntry has moved pend one past the last character. In that case everything from
            // the entry's separator onward is dropped.
            if (pend >= buffer.Length)
            {
                buffer = buffer.Substring(0, p - 1);
            }
            else
            {
                buffer = buffer.Substring(0, p - 1) + buffer.Substring(pend + 1);
            }
            return value;

        }
        /// <summary>
        /// GetExpPos puts p and pend of a quoted value inside its quotes; this widens them to the
        /// whole entry, quotes included.
        /// </summary>
        private void WholeEntry(string buffer, int pvalue, ref int p, ref int pend)
        {
            // pvalue - 1 holds the quote only in the quoted case. Otherwise it holds the assign
            // character and nothing changes.
            if (buffer.Substring(pvalue - 1, 1) == _quote) { p--; pend++; }
        }
        /// <summary>
        /// Splits at the first occurrence of separator, so "k=a=b" gives mainString "k" and args
        /// "a=b". args is always unescaped through ValidateGet, whatever ValidateChars is. With no
        /// separator, the whole input is mainString and args is null.
        /// </summary>
        public bool Split(in string inString, out string mainString, out string args, string separator = "=")
        {
            var p = inString.IndexOf(separator);
            if (p >= 0)
            {
                args = inString.Substring(p + 1);
                ValidateGet(ref args);
                mainString = inString.Substring(0, p);
                return true;
            }
            else
            {
                args = null;
                mainString = inString;
                return false;
            }
        }
        /// <summary>
        /// Avoids a leading separator when the buffer is null or empty, so a first entry starts at
        /// index 0.
        /// </summary>
        private void AddExp(ref string buffer, string varName, string args)
        {
            if (String.IsNullOrEmpty(buffer)) buffer = varName + this.AssignChar + args;
            else buffer = buffer + this._Separator + varName + this.AssignChar + args;

        }

        /// <summary>
        /// A null value means delete, and the return value is false only when a delete finds
        /// nothing to remove. The value is escaped before any branch, so appended and replaced
        /// values are stored in the same form.
        /// </summary>
        public bool SetExpression(ref string buffer, string varName, string value = null, bool appendAlways = false)
        {
            bool delete = false;
            if (value == null)
            {
                value = "";
                delete = true;
            }
            if (ValidateChars)
                ValidateSet(ref value);
            int p, pend;
            int pvalue;
            // appendAlways adds a new entry even if the name exists. Lookups keep finding the
            // first occurrence, so the new one stays hidden from Get until the earlier one is
            // removed.
            if (appendAlways)
            {
                if (delete) return false;
                AddExp(ref buffer, varName, value);
                return true;
            }
            if (!GetExpPos(buffer, varName, out p, out pend, out pvalue))
            {
                if (delete)
                    return false;
                AddExp(ref buffer, varName, value);
                return true;
            }
            // Cuts only the entry itself and keeps the separators on both sides, so "a=1;b=2;c=3"
            // without b becomes "a=1;;c=3". ExtractExpression removes one separator as well.
            if (delete)
            {
                WholeEntry(buffer, pvalue, ref p, ref pend);
                buffer = buffer.Substring(0, p) + buffer.Substring(pend + 1);
                return true;
            }
            // Writes only when the text differs, so the buffer string is left as it is when the
            // value is unchanged. An existing quoted entry keeps its quotes around the new text.
            if (buffer.Substring(pvalue, pend - pvalue + 1) != value)
                buffer = buffer.Substring(0, pvalue) + value + buffer.Substring(pend + 1);
            return true;
        }

        /// <summary>
        /// True when every name=value term in compareTerms, split with this separator, is found in
        /// buffer with exactly that value. An empty term list never reaches the loop and gives
        /// true.
        /// </summary>
        public bool IsContaining(ref string buffer, string compareTerms)
        {
            if (buffer == null || string.IsNullOrEmpty(compareTerms)) return false;
            CArgs c = new CArgs(compareTerms, _Separator);
            c.Enum();
            string item;
            while (c.EnumGetNext(out item))
            {
                // A term without an assign character makes First return null for both name and
                // value, and GetExpression with a null name returns null. null equals null, so
                // such a term is passed over.
                if (GetExpression(ref buffer, First(item, out var stritem)) != stritem) return false;
            }
            return true;
        }


        /// <summary>
        /// Sets up enumInstance on a fresh CArgs over buffer with this service's separator, then
        /// returns the first item that has a name.
        /// </summary>
        public string First(string buffer, out string value)
        {
            enumInstance = new CArgs(null, ";");
            enumInstance._Init(buffer, _Separator);
            enumInstance.Enum();
            return GetNext(out value);
        }
        /// <summary>
        /// The loop calls Get&lt;string&gt;(-1) until it yields null. Empty items, and items whose
        /// assign string is missing or at index 0, are skipped.
        /// </summary>
        public string GetNext(out string value)
        {
            string strItem = enumInstance.Get<string>(-1);
            while (strItem != null)
            {
                if (strItem != "")
                {
                    // The first assign string splits name from value, so the value may itself
                    // contain the assign character: "k=a=b" gives name "k" and value "a=b".
                    var n = strItem.IndexOf(AssignChar);
                    if (n > 0)
                    {
                        value = strItem.Substring(n + 1);
                        if (ValidateChars)
                            ValidateGet(ref value);
                        return strItem.Substring(0, n);
                    }
                }
                strItem = enumInstance.Get<string>(-1);
            }
            value = null;
            return null;
        }


        /// <summary>
        /// Example with ";": "x;y" is stored as "x$%s%$y", so the entry cannot be split at its
        /// inner separator.
        /// </summary>
        public void ValidateSet(ref string buffer)
        {
            if (buffer.IndexOf(_Separator) >= 0)
            {
                buffer = buffer.Replace(_Separator, SeparatorReplacement);
            }
        }
        /// <summary>
        /// Reverses ValidateSet. It works on any text, so placeholder text that was in a value from
        /// the start also comes back as a separator.
        /// </summary>
        public void ValidateGet(ref string buffer)
        {
            if (buffer.IndexOf(SeparatorReplacement) >= 0)
            {
                buffer = buffer.Replace(SeparatorReplacement, _Separator);
            }
        }
        /// <param name="buffer"></param>
        /// <param name="left"></param>
        /// <param name="remove">remove the string from buffer</param>
        public string GetStringBetween(ref string buffer, string left, string right, bool remove = false)
        {
            // Uses the first left marker and the first right marker after it. Example: "x[ab]y"
            // with "[" and "]" returns "ab", and with remove the buffer becomes "xy". Either
            // marker missing returns null and leaves the buffer alone.
            int pstart = buffer.IndexOf(left);
            if (pstart < 0) return null;
            int len1 = left.Length;
            int pend = buffer.IndexOf(right, pstart + len1);
            if (pend < 0) return null;
            var str = buffer.Substring(pstart + len1, pend - pstart - len1);
            if (remove)
            {
                buffer = buffer.Substring(0, pstart) + buffer.Substring(pend + right.Length);
            }
            return str;

        }


        /// <summary>
        /// Removes multiple characters
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="chars_to_remove">The chars_to_remove.</param>
        public string Pack(string value, string chars_to_remove = "")
        {
            // A null input becomes "", and the value is trimmed before the characters are removed.
            // Example: " a-b " with "-" gives "ab".
            if (value == null) return "";
            value = value.Trim();
            if (!string.IsNullOrEmpty(chars_to_remove))
            {
                foreach (var letter in chars_to_remove)
                {
                    value = value.Replace(letter.ToString(), "");
                }
            }
            return value;
        }


    }

    /// <summary>
    /// Argumenteintrag fuer Einzelargumente id=wert
    /// </summary>
    public class CNamedArg : _CArgsBase
    {
        /// <summary>
        /// The typed constructors build "name=value" with a fixed "=". Numbers use their default
        /// ToString, so a double follows the current culture's format.
        /// </summary>
        public CNamedArg(string var, string value)
        {
            _Buffer = var + "=" + value;
        }
        public CNamedArg(string var, int value)
        {
            _Buffer = var + "=" + value.ToString();
        }
        public CNamedArg(string var, long value)
        {
            _Buffer = var + "=" + value.ToString();
        }
        public CNamedArg(string var, double value)
        {
            _Buffer = var + "=" + value.ToString();
        }
        public CNamedArg(string var, uint value)
        {
            _Buffer = var + "=" + value.ToString();
        }
        public CNamedArg(string var, ulong value)
        {
            _Buffer = var + "=" + value.ToString();
        }

        /// <summary>
        /// Only this constructor sets the base Separator to "=". VarName and Value read parts 0 and
        /// 1 of the buffer through the base _Get.
        /// </summary>
        public CNamedArg(string buffer)
        {
            _Buffer = buffer;
            Separator = "=";
        }
        public string VarName
        {
            get
            {
                return _Get(0);
            }
        }
        public string Value
        {
            get
            {
                return _Get(1);
            }
        }
    }


    /// <summary>
    /// enthält die Verwaltung fuer die Variable_ohne_Lesezugriff=wert;variable2=wert2;variable3=wert3; Argument strings 
    /// </summary>

    public class CNamedArgs : _CArgsBase, IEnumerable<string>
    {
        /// <summary>
        /// Every instance has its own service, so Separator, SafeMode and IgnoreCase settings are
        /// never shared between instances.
        /// </summary>
        protected CStringService m_service;
        protected bool m_validation;
        /// <summary>
        /// kennzeichner id für Listen
        /// </summary>
        public   string Id { get; set; }
        /// <summary>
        /// Yields only the text after the first "=" of each item, not the names. Enumeration stops
        /// at the first null item or the first item without "=", even if later items would match.
        /// </summary>
        public  IEnumerator<string> GetEnumerator()
        {
            Enum();

            string item;
            while(EnumGetNext(out item))
            {
                if (item == null) break;
                var p = item.IndexOf("=");
                if (p < 0)
                    break;
                yield return item.Substring(p+1);
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Starts with a null buffer and with separator escaping off.
        /// </summary>
        public CNamedArgs()
        {
            _Buffer = null;
            m_validation = false;
            this.m_service = new CStringService();
            m_service.ValidateChars = false;
        }

        /// <summary>
        /// Sets only the service's separator, used for lookups and edits, not the base Separator.
        /// </summary>
        public CNamedArgs(string buffer,string separator=";")
        {
            _Buffer = buffer;
            this.m_service = new CStringService();
            m_service._Separator = separator;
            m_service.ValidateChars = false;
        }
        /// <summary>
        /// Assign runs before escaping is switched off, so the service's separator comes from the
        /// list's data separator.
        /// </summary>
        public CNamedArgs(CNamedArgsList db, string elementId = null)
        {
            this.m_service = new CStringService();
            Assign(db, elementId);

            m_service.ValidateChars = false;
        }
        /// <summary>
        /// separator
        /// </summary>
        public string Separator
        {
            get { return this.m_service._Separator; }
            set { this.m_service._Separator = value; }
        }
        /// <summary>
        /// Turns placeholder escaping on or off for both reads and writes through the shared
        /// service.
        /// </summary>
        public bool SafeMode
        {
            get { return this.m_service.ValidateChars; }
            set { this.m_service.ValidateChars = value; }
        }
        /// <summary>
        /// Affects only how names are matched, not the Split or escape searches.
        /// </summary>
        public bool IgnoreCase
        {
            get { return this.m_service.ComparisonType == StringComparison.OrdinalIgnoreCase; }
            set { this.m_service.ComparisonType = value ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal; }
        }
        /// <summary>
        /// Every Assign overload ends in OnAssign, which lets CNamedArgsV reset its change flag.
        /// </summary>
        public void Assign(string buffer, string id = null)
        {
            _Buffer = buffer;
            Id = id;
            OnAssign();
        }

        public void Assign(ref string buffer, string id = null)
        {
            _Buffer = buffer;
            Id = id;
            OnAssign();
        }
        public void Assign(CNamedArgs buffer2)
        {
            _Buffer = buffer2._Buffer;
            Id = buffer2.Id;
            OnAssign();
        }

        /// <summary>
        /// With no id, the first block of the list is taken. A missing block leaves _Buffer null,
        /// while Id is still set to the requested id. The list's data separator becomes this
        /// object's separator.
        /// </summary>
        public void Assign(CNamedArgsList db, string elementId = null)
        {
            if (elementId == null) elementId = db.First();
            _Buffer = db.Get(elementId);
            Id = elementId;
            this.Separator = db._SepData;
            OnAssign();
        }
        /// <summary>
        /// OnAssign is not called here, so a CNamedArgsV keeps its change flag.
        /// </summary>
        public void AssignFromCommandLine(string separator = ";")
        {
            string[] ss = System.Environment.GetCommandLineArgs();
            int iMax = ss.Length;

            // The entries are joined and looked up with the same separator.
            base.Separator = Separator = separator;
            _Buffer = "";
            try
            {
                // Index 0 of GetCommandLineArgs is the program itself and is skipped. Each
                // non-empty argument gets a trailing separator, so "a=1" and "b=2" give
                // "a=1;b=2;".
                for (int i = 1; i < iMax; i++)
                {
                    if (!String.IsNullOrEmpty(ss[i]))
                        _Buffer += ss[i] + _Separator;
                }
                // Line breaks inside arguments become separators, so one argument holding several
                // lines yields several entries. CRLF is replaced first so a pair gives one
                // separator, not two.
                _Buffer = _Buffer.Replace("\r\n", _Separator);
                _Buffer = _Buffer.Replace("\n", _Separator);
            }
            catch
            {
                _Buffer = "";
            }
        }

        /// <summary>
        /// Hook called after the buffer is replaced or cleared. It does nothing here, and
        /// CNamedArgsV overrides it.
        /// </summary>
        protected virtual void OnAssign()
        {
        }


        /// <summary>
        /// Eintrag zum der Argumentesammlung als Filterliste in CNamedArgsList hinzufügen
        /// </summary>
        public void CopyTo(ref CNamedArgsList db)
        {
            // Replaces the list's block with this Id, or appends a new one if none exists.
            db.Set(Id, _Buffer);
        }
        /// <summary>
        /// The output uses the same "id&lt;data&gt;" layout that CNamedArgsList stores with its
        /// default brackets.
        /// </summary>
        public override string ToString()
        {
            return Id + "<" + _Buffer + ">";
        }
        /// <summary>
        /// Leaves an empty string, not null, so later lookups find nothing instead of taking the
        /// null-buffer path.
        /// </summary>
        public void Clear()
        {
            _Buffer = "";
            Id = null;
            OnAssign();
        }

        /// <summary>
        /// Joins text directly with no separator in between, so the caller must supply one for the
        /// entries to stay apart.
        /// </summary>
        public void Append(ref string buffer2)
        {
            _Buffer += buffer2;
            OnAppend();
        }

        public void AppendByCopy(string buffer2)
        {
            _Buffer += buffer2;
            OnAppend();
        }
        public void Append(CNamedArgs buffer2)
        {
            _Buffer += buffer2._Buffer;
            OnAppend();
        }
        /// <summary>
        /// Hook called after each Append. CNamedArgsV uses it to mark the buffer as changed.
        /// </summary>
        protected virtual void OnAppend()
        {

        }
        /// <summary>
        /// Generic type retrievement of variables in the buffer
        /// </summary>
        /// <typeparam name="T"> type of the variable</typeparam>
        /// <param name="varName">name of the variable</param>
        /// <param name="defaultValue">default if not found</param>
        /// <returns>the value</returns>
        public T Get<T>(string varName, T defaultValue = default)
        {
            // Unlike Get(string), this reads the position itself, so a conversion failure is
            // caught, logged to the console and turned into the default.
            if (_Buffer == null || varName == null) return defaultValue;
            int p, pend;
            int pvalue;
            if (!m_service.GetExpPos(_Buffer, varName, out p, out pend, out pvalue)) return defaultValue;
            try
            {
                string str = _Buffer.Substring(pvalue, pend - pvalue + 1);
                if (SafeMode)
                    m_service.ValidateGet(ref str);
                return LORDELIX.Conversion.TryConvert.ChangeType<T>(str, defaultValue);
            }
            catch
            {
                System.Console.WriteLine("Error 1052 CNAmedArgs::Get " + varName);
                return defaultValue;
            }
        }
        /// <summary>
        /// retrieve a variable by name
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="defaultValue"></param>
        public string Get(string varName, string defaultValue = null)
        {
            // Returns null for a missing entry unless a default is given, and "" for an empty one.
            return this.m_service.GetExpression(ref _Buffer, varName, defaultValue);
        }
        /// <summary>
        /// retrieve a variable by name
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="defaultValue"></param>
        public int GetInt(string varName, int defaultValue = 0)
        {
            // Missing, empty or non-integer values all give the default, because GetExpressionInt
            // catches parse errors.
            return m_service.GetExpressionInt(ref _Buffer, varName, defaultValue);

        }
        public bool GetBool(string varName, bool defaultValue = false)
        {
           // A missing entry is read as "1" or "0" from the default and goes through the same
           // ToBool conversion as a stored value.
           return LORDELIX.Conversion.TryConvert.ToBool(m_service.GetExpression(ref _Buffer, varName, defaultValue?"1":"0"));
        }
        public System.DateTime GetDateTimeUnix(string varname)
        {
            // A missing entry converts the number 0. A non-numeric value throws from long.Parse
            // inside GetExpressionLong, as in both color getters.
            return LORDELIX.Conversion.TryConvert.ToDateTime(this.m_service.GetExpressionLong(ref _Buffer, varname, 0));
        }

        /// <summary>
        /// The stored value is one long that TryConvert.ToColorRGB turns into a Color. SetColorRGB
        /// writes it with ToLongRGB.
        /// </summary>
        public Color GetColorRGB(string varname)
        {
            return LORDELIX.Conversion.TryConvert.ToColorRGB(this.m_service.GetExpressionLong(ref _Buffer, varname, 0));
        }
        public Color GetColorARGB(string varname)
        {
            return LORDELIX.Conversion.TryConvert.ToColorARGB(this.m_service.GetExpressionLong(ref _Buffer, varname, 0));
        }

        public double GetDouble(string varName, double defaultValue = 0)
        {
            return this.m_service.GetExpressionDouble(ref _Buffer, varName, defaultValue);
        }
        /// <summary>
        /// index access
        /// </summary>
        /// <param name="varName"></param>
        public string this[string varName]
        {
            // Reading a missing name gives null.
            get { return this.m_service.GetExpression(ref _Buffer, varName); }
            // Assigning null deletes the entry, while Set<T> with null stores an empty value
            // instead.
            set { this.m_service.SetExpression(ref _Buffer, varName, value); }
        }

        /// <summary>
        /// entfernt das erste Auftreffen des varname argumente und gibt den wert zurück(wird im buffer zurück gespeichert).
        /// </summary>
        ///<param name="varName"></param>
        ///<param name="defaultValue"></param>
        public string Extract(string varName, string defaultValue = null)
        {
            // Removes the entry and its separator from this object's buffer and returns the
            // unescaped value, or the default if it is missing.
            return this.m_service.ExtractExpression(ref _Buffer, varName, defaultValue);
        }


        /// <summary>
        /// sets the value at the variable, if not exists, then create one
        /// </summary>
        /// <param name="varname"></param>
        ///<param name="value"></param>
        /// <param name="appendalways"> set to true, if the desired variable should be put at the end of the buffer </param>
        public bool SetBool(string varname, bool value, bool appendalways=false)
        {
            // The bool is stored in whatever text form TryConvert.ToString produces, and GetBool
            // reads it back with TryConvert.ToBool.
            return this.m_service.SetExpression(ref _Buffer, varname, LORDELIX.Conversion.TryConvert.ToString(value),appendalways);
        }
        public bool SetColorARGB(string varname, Color value, bool appendalways = false)
        {
            return
                this.m_service.SetExpression(ref _Buffer, varname, LORDELIX.Conversion.TryConvert.ToLongARGB(value).ToString(),appendalways);

        }
        public bool SetColorRGB(string varname, Color value, bool appendalways = false)
        {                                                                                                                                
            return
                this.m_service.SetExpression(ref _Buffer, varname, LORDELIX.Conversion.TryConvert.ToLongRGB(value).ToString(), appendalways);
        }
        public bool SetDateTimeUnix(string varname, System.DateTime value, bool appendalways = false)
        {
            return this.m_service.SetExpression(ref _Buffer, varname, LORDELIX.Conversion.TryConvert.ToLongUnixTime(value,0).ToString(), appendalways);
        }
        /// <summary>
        /// Always stores something: a null value becomes an empty entry "name=", never a deletion.
        /// </summary>
        public bool Set<T>(string varName, T value, bool appendAlways = false)
        {
            if (value == null) return m_service.SetExpression(ref _Buffer, varName, "", appendAlways);
            return m_service.SetExpression(ref _Buffer, varName, value.ToString(), appendAlways);
        }
        /// <summary>
        /// increase a integer value by a value, or create it, if it does not exist.
        /// </summary>
        /// <param name="varName"></param>
        /// <param name="value"></param>
        public bool Increase(string varName, long value = 1)
        {
            // A missing entry is created with value as its start. An existing non-numeric value
            // makes long.Parse throw.
            return m_service.Increase(ref _Buffer, varName, value);

        }
        public bool IsDefined(string varName)
        {
            // An entry with an empty value counts as defined, because GetExpression returns "" for
            // it, not null.
            return this.m_service.GetExpression(ref _Buffer, varName) != null;
        }

        /// <summary>
        /// Starts the base enumeration again and returns the first name, so GetNext must follow a
        /// First.
        /// </summary>
        public string First()
        {
            Enum();
            return GetNext();
        }

        /// <summary>
        /// Skips items that have no "=" within their own range and returns the text before the "=".
        /// Returns null when the items run out.
        /// </summary>
        public string GetNext()
        {
            int offset;
            int len;
            int p1;
            for (; ; )
            {
                if (!GetNextPos(out offset, out len)) return null;
                p1 = _Buffer.IndexOf("=", offset);
                // The "=" search runs to the end of the buffer, so the bound check keeps a "="
                // from a later item from counting for this one.
                if (p1 >= 0 && p1 < offset + len)
                {
                    break;
                }
            }
            return _Buffer.Substring(offset, p1 - offset);
        }
        public bool GetNext(out string value)
        {
            value = GetNext();
            return value != null;   

        }


        /// <summary>
        /// Example: a buffer "a=1;b=2" contains "b=2" but not "b=3" or "a=1;b=3".
        /// </summary>
        public bool IsContaining(string buffer2)
        {
            return this.m_service.IsContaining(ref _Buffer, buffer2);
        }


        /// <summary>
        /// Compares against the other object's raw buffer, split with this object's separator.
        /// </summary>
        public bool IsContaining(CNamedArgs buffer2)
        {
            return this.m_service.IsContaining(ref this._Buffer, buffer2._Buffer);
        }
    }
    /// <summary>
    /// CNamedArgs with some chage tracking.
    /// </summary>
    public class CNamedArgsV : CNamedArgs
    {
        /// <summary>
        /// Set by Set&lt;T&gt;, Increase and OnAppend, and cleared by OnAssign and ResetChanges.
        /// SetBool, the indexer, Extract and the other typed setters leave it unchanged.
        /// </summary>
        bool m_isChanged;
        public CNamedArgsV():base()
        {
            m_isChanged = false;
            // Turns escaping on, unlike the base default constructor.
            m_service.ValidateChars = true;
        }

        /// <summary>
        /// Any Assign or Clear counts as a fresh state and clears the flag.
        /// </summary>
        protected override void OnAssign()
        {
            m_isChanged = false;
        }
        protected override void OnAppend()
        {
            m_isChanged = true;
        }
        /// <summary>
        /// Hides the base Set, so a call through a CNamedArgs reference bypasses the tracking.
        /// </summary>
        public new bool Set<T>(string varName, T value, bool appendAlways = false)
        {
            var buf = _Buffer;
            if (!base.Set(varName, value, appendAlways)) return false;
            // Strings compare by content here, so writing the same value again does not set the
            // flag.
            if (buf != _Buffer) m_isChanged = true;
            return true;
        }
        public bool IsChanged()
        {
            return m_isChanged;
        }
        public void ResetChanges()
        {
            m_isChanged = false;
        }
        public void FlagChanges()
        {
            m_isChanged = true;
        }
        /// <summary>
        /// Sets the flag before the call, so even a failed parse leaves the buffer marked as
        /// changed.
        /// </summary>
        public new bool Increase(string varName, long value = 1)
        {
            m_isChanged = true;
            return m_service.Increase(ref _Buffer, varName, value);

        }

    }
    /// <summary>
    /// Argument liste 
    /// listname<buffer>listname2<buffer2>
    /// </summary>
    public class CNamedArgsList : _CArgsBase, IEnumerable<string>
    {
        /// <summary>
        /// Opening bracket between a block id and its data, "&lt;" by default. The lookups assume
        /// it is one character long.
        /// </summary>
        public string _BLeft;
        /// <summary>
        /// Closing bracket after a block's data. Separators also makes it the base separator, so
        /// each base item reads "id&lt;data".
        /// </summary>
        public string _BRight;
        /// <summary>
        /// Separator for the name=value data inside each block. CNamedArgs.Assign(CNamedArgsList)
        /// copies it into the target.
        /// </summary>
        public string _SepData;
        /// <summary>
        /// Object reused by every EnumGetNext(ref CNamedArgs) call and handed out each time.
        /// </summary>
        CNamedArgs m_enum_na;
        /// <summary>
        /// Object reused by every EnumGetNext(ref CArgs) call, in the same way as m_enum_na.
        /// </summary>
        CArgs m_enum_args;
        /// <summary>
        /// Yields block ids only, and stops at the first item that has no opening bracket.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            Enum();

            string item;
            while (EnumGetNext(out item))
            {
                yield return item;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public CNamedArgsList()
        {
            _Buffer = null;
            this.Separators("<", ">", ";");
        }
        public CNamedArgsList(string buffer)
        {
            _Buffer = buffer;
            this.Separators("<", ">", ";");
        }
        public CNamedArgsList(_CArgsBase baseObj)
        {
            _Buffer = baseObj._Buffer;
            // Keeps the default brackets but takes the data separator from the given object.
            this.Separators("<", ">", baseObj._Separator);
        }
        /// <summary>
        /// Copies both brackets and the data separator as well as the buffer, so a list with other
        /// brackets keeps working.
        /// </summary>
        public void Assign(CNamedArgsList db)
        {
            _Buffer = db._Buffer;
            this.Separators(db._BLeft, db._BRight, db._SepData);
        }

        /// <summary>
        /// Resets the brackets and data separator to the defaults "&lt;", "&gt;" and ";", as
        /// Assign(ref string) does.
        /// </summary>
        public void AssignByVal(string buffer)
        {
            _Buffer = buffer;
            this.Separators("<", ">", ";");
        }
        public void Assign(ref string buffer)
        {
            _Buffer = buffer;
            this.Separators("<", ">", ";");
        }
        public void Assign(_CArgsBase baseObj)
        {
            _Buffer = baseObj._Buffer;
            this.Separators("<", ">", baseObj._Separator);
        }
        /// <summary>
        /// Notfalls gibt es Chaos
        /// </summary>
        /// <param name="chars"></param>

        public void Separator(string chars)
        {
            // Changes only the data separator. The brackets and the base separator stay as they
            // are.
            this._SepData = chars;
        }
        /// <summary>
        /// Every constructor and Assign goes through here, so the base separator and _BRight always
        /// match after them. Example: "a&lt;x=1&gt;b&lt;y=2&gt;" splits into the items "a&lt;x=1"
        /// and "b&lt;y=2".
        /// </summary>
        protected void Separators(string left, string right, string dataSeparator)
        {
            this._BLeft = left;
            this._BRight = right;
            this._Separator = this._BRight;
            this._SepData = dataSeparator;
        }

        public bool IsEmpty
        {
            get
            {
                return String.IsNullOrEmpty(_Buffer);
            }
        }

        /// <summary>
        /// Erstes Element aus der Liste der Listen: the id of the first block
        /// </summary>
        public string First()
        {
            // Restarts the enumeration and returns the first block id, or null if there is none.
            Enum();
            string block_id;
            EnumGetNext(out block_id);
            return block_id;
        }
        /// <summary>
        /// Erstes Element aus der Liste der Listen
        /// </summary>
        /// <param name="obj"></param>
        public string First(ref _CArgsBase obj)
        {
            Enum();
            return GetNext(ref obj);
        }

        /// <summary>
        /// naechstes Element aus der Liste der Listen
        /// </summary>
        /// <param name="obj"></param>
        public string GetNext(ref _CArgsBase obj)
        {
            // The second value from GetNextPos is the item length. The data starts after the
            // opening bracket and runs to the end of the item.
            int pos;
            int header_endpos;
            if (!GetNextPos(out pos, out header_endpos))
            {
                obj._Init(null);
                return null;
            }
            int p1 = _Buffer.IndexOf(_BLeft, pos);

            var str = _Buffer.Substring(pos, p1 - pos);

            obj._Init(_Buffer.Substring(p1 + 1, header_endpos - (p1 - pos) - 1));
            return str;
        }
        /// <summary>
        /// Erstes Element aus der Liste der Listen
        /// </summary>
        /// <param name="obj"></param>
        public bool First(ref CNamedArgs obj)
        {
            Enum();
            return GetNext(ref obj);
        }

        /// <param name="obj"></param>
        public bool EnumGetNext(ref CNamedArgs obj)
        {
            // The same object comes back on every call, so each step overwrites the data the
            // caller got before. A caller must copy anything it wants to keep.
            if (m_enum_na == null) m_enum_na = new CNamedArgs();
            if (!GetNext(ref m_enum_na))
            {
                obj = null;
                return false;
            }
            obj = m_enum_na;
            return true;
        }

        public bool EnumGetNext(ref CArgs obj)
        {
            if (m_enum_args == null) m_enum_args = new CArgs(null, ";");
            if (!GetNext(ref m_enum_args))
            {
                obj = null;
                return false;
            }
            obj = m_enum_args;
            return true;
        }

        /// <param name="block_id"></param>
        public bool EnumGetNext(out string block_id)
        {
            // Returns only the id. An item with no opening bracket inside its range reports false,
            // which ends a loop even if valid items follow.
            int offset;
            int len;
            if (!GetNextPos(out offset, out len))
            {
                block_id = null;
                return false;
            }
            int p1 = _Buffer.IndexOf(_BLeft, offset);
            if (p1 < 0 || p1 > offset + len)
            {
                block_id = null;
                return false;
            }
            block_id = _Buffer.Substring(offset, p1 - offset);
            return true;
        }
        /// <summary>
        /// naechstes Element aus der Liste der Listen
        /// </summary>
        /// <param name="obj"></param>

        public bool GetNext(ref CNamedArgs obj)
        {
            // Example with item "a<x=1" at offset 0 with length 5: p1 = 1, so Id is "a" and the
            // data is Substring(2, 3) = "x=1".
            int offset;
            int len;
            if (!GetNextPos(out offset, out len))
            {
                obj._Init(null);
                return false;
            }
            int p1 = _Buffer.IndexOf(_BLeft, offset);
            if (p1 < 0 || p1 > offset + len)
            {
                // A malformed item returns false without changing obj.
                return false;
            }
            try
            {
                var str = _Buffer.Substring(offset, p1 - offset);
                obj._Init(_Buffer.Substring(p1 + 1, len - (p1 - offset) - 1));
                obj.Id = str;
                return true;
            }
            catch
            {
                // Any Substring failure leaves obj cleared, with an empty buffer and no Id.
                obj.Clear();
                return false;
            }
        }

        /// <summary>
        /// naechstes Element aus der Liste der Listen
        /// </summary>
        /// <param name="block_id"></param>
        /// <param name="buffer"></param>

        public bool GetNext(out string block_id, out string buffer)
        {
            // Gives id and data as plain strings. Both outputs are null whenever the result is
            // false.
            int offset;
            int len;
            if (!GetNextPos(out offset, out len))
            {
                block_id = null;
                buffer = null;
                return false;
            }
            int p1 = _Buffer.IndexOf(_BLeft, offset);
            if (p1 < 0 || p1 > offset + len)
            {
                block_id = null;
                buffer = null;
                return false;
            }
            try
            {
                block_id = _Buffer.Substring(offset, p1 - offset);
                buffer = _Buffer.Substring(p1 + 1, len - (p1 - offset) - 1);
                return true;
            }
            catch
            {
                block_id = null;
                buffer = null;
                return false;
            }
        }

        /// <summary>
        /// naechstes Element aus der Liste der Listen
        /// </summary>
        /// <param name="obj"></param>
        public bool GetNext(ref CNamedArgsV obj)
        {
            // The same extraction as GetNext(ref CNamedArgs), but without the catch, so a
            // Substring failure reaches the caller.
            int offset;
            int len;
            if (!GetNextPos(out offset, out len))
            {
                obj._Init(null);
                return false;
            }
            int p1 = _Buffer.IndexOf(_BLeft, offset);
            if (p1 < 0 || p1 > offset + len)
            {
                return false;
            }
            var str = _Buffer.Substring(offset, p1 - offset);
            obj._Init(_Buffer.Substring(p1 + 1, len - (p1 - offset) - 1));
            obj.Id = str;
            return true;

        }
        /// <summary>
        /// naechstes Element aus der Liste der Listen
        /// </summary>
        /// <param name="obj"></param>

        public bool GetNext(ref CArgs obj)
        {
            // Same as the CNamedArgs version, but obj is a CArgs whose Id is set as well.
            int offset;
            int len;
            if (!GetNextPos(out offset, out len))
            {
                obj._Init(null);
                return false;
            }
            int p1 = _Buffer.IndexOf(_BLeft, offset);
            if (p1 < 0 || p1 > offset + len)
            {
                // Error
                return false;
            }
            var str = _Buffer.Substring(offset, p1 - offset);
            obj._Init(_Buffer.Substring(p1 + 1, len - (p1 - offset) - 1));
            obj.Id = str;
            return true;
        }

        /// <summary>
        /// Element zurückliefern
        /// </summary>
        /// <param name="block_id"></param>
        public string Get(string block_id)
        {
            // An empty id returns null at once.
            if (_Buffer == null) return null;
            int len1 = block_id.Length;
            if (len1 == 0) return null;
            // Putting the closing bracket in front of the buffer lets the first block match, and
            // requiring ">id<" keeps "b" from matching inside "ab<". The index found in the
            // prefixed string equals the id's start in _Buffer.
            int p0 = (_BRight + _Buffer).IndexOf(_BRight + block_id + _BLeft);
            if (p0 < 0) return null;
            int p1 = _Buffer.IndexOf(_BRight, p0 + 1);
            if (p1 < 0) return null;

            // Example: in "a<x=1>bb<y=2>", Get("bb") finds p0 = 6 and the next ">" at 12, so the
            // result is Substring(9, 3) = "y=2". Data that contains the closing bracket ends at
            // its first occurrence.
            return _Buffer.Substring(p0 + len1 + 1, p1 - p0 - len1 - 1);
        }

        /// <summary>
        /// Element zurückliefern
        /// </summary>
        /// <param name="block_id"></param>
        public string Extract(string block_id)
        {
            if (_Buffer == null) return null;
            int len1 = block_id.Length;
            if (len1 == 0) return null;
            int p0 = (_BRight + _Buffer).IndexOf(_BRight + block_id + _BLeft);
            if (p0 < 0) return null;
            int p1 = _Buffer.IndexOf(_BRight, p0 + 1);
            if (p1 < 0) return null;
            string value = _Buffer.Substring(p0 + len1 + 1, p1 - p0 - len1 - 1);
            // Cuts the whole "id<data>" block, brackets included, and leaves the blocks around it
            // unchanged.
            _Buffer = _Buffer.Substring(0, p0) + _Buffer.Substring(p1 + 1);
            return value;
        }
        /// <summary>
        /// Element zurückliefern
        /// </summary>
        /// <param name="block_id"></param>
        /// <param name="buffer"></param>
        public bool Get(string block_id, ref string buffer)
        {
            // The buffer argument is left unchanged when the block is not found.
            if (_Buffer != null)
            {
                int len1 = block_id.Length;
                if (len1 > 0)
                {
                    int p0 = (_BRight + _Buffer).IndexOf(_BRight + block_id + _BLeft);
                    if (p0 >= 0)
                    {
                        int p1 = _Buffer.IndexOf(_BRight, p0 + 1);
                        if (p1 >= 0)
                        {
                            buffer = _Buffer.Substring(p0 + len1 + 1, p1 - p0 - len1 - 1);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// weist Element eine _CArgsBase obj zu
        /// </summary>
        /// <param name="block_id"></param>
        /// <param name="obj"></param>
        public bool Get(string block_id, ref _CArgsBase obj)
        {
            // Writes straight into the object's buffer field, so no OnAssign hook runs and a
            // CNamedArgsV keeps its change flag.
            return Get(block_id, ref obj._Buffer);
        }
        /// <summary>
        /// weist Element eine CArgs obj zu
        /// </summary>
        /// <param name="block_id"></param>
        /// <param name="obj"></param>
        public bool Get(string block_id, ref CArgs obj)
        {
            return Get(block_id, ref obj._Buffer);
        }
        /// <summary>
        /// weist CNamedargs zu
        /// </summary>
        /// <param name="obj"></param>
        public bool Get(ref CNamedArgs obj)
        {
            // Uses the object's current Id as the key.
            return Get(obj.Id, ref obj._Buffer);
        }

        /// <summary>
        /// weist CArgs zu
        /// </summary>
        /// <param name="obj"></param>
        public bool Get(ref CArgs obj)
        {
            return Get(obj.Id, ref obj._Buffer);
        }


        /// <summary>
        /// weist CNamedargs zu
        /// </summary>
        /// <param name="block_id"></param>
        /// <param name="obj"></param>
        public bool Get(string block_id, ref CNamedArgs obj)
        {
            // Id follows the outcome: the block id on success, null on a miss.
            if (!Get(block_id, ref obj._Buffer))
            {
                obj.Id = null;
                return false;
            }
            obj.Id = block_id;
            return true;
        }

        /// <summary>
        /// weist CNamedargs zu
        /// </summary>
        /// <param name="block_id"></param>
        /// <param name="obj"></param>
        public bool Get(string block_id, ref CNamedArgsV obj)
        {
            if (!Get(block_id, ref obj._Buffer))
            {
                obj.Id = null;
                return false;
            }
            obj.Id = block_id;
            return true;
        }
        /// <summary>
        /// Element hinzufuegen
        /// </summary>
        /// <param name="block_id"></param>
        /// <param name="data"></param>
        public void Add(string block_id, string data="")
        {
            // Duplicate ids are not checked. Get, Set and Delete act on the first matching block.
            _Buffer = _Buffer + block_id + _BLeft + data + _BRight;
        }
        /// <summary>
        /// Element hinzufuegen
        /// </summary>
        /// <param name="obj"></param>
        public void Add(_CArgsBase obj)
        {
            // Appends the object's buffer as it is, so it must already be in "id<data>" form.
            _Buffer += obj._Buffer;
        }

        /// <summary>
        /// Element hinzufuegen
        /// </summary>
        /// <param name="obj"></param>
        public void Add(CNamedArgs obj)
        {
            // Wraps the object's buffer in its own Id and the list brackets.
            _Buffer = _Buffer + obj.Id + _BLeft + obj._Buffer + _BRight;
        }


        /// <summary>
        /// Element hinzufuegen
        /// </summary>
        /// <param name="data"></param>
        public void AddRaw(string data)
        {
            _Buffer += data;
        }

        /// <summary>
        /// Element hinzufuegen
        /// </summary>
        /// <param name="block_id"></param>
        /// <param name="data"></param>
        public void Insert(string block_id, string data)
        {
            // Puts the block first, so it takes precedence over later blocks with the same id.
            _Buffer = block_id + _BLeft + data + _BRight + _Buffer;
        }
        /// <summary>
        /// Element entfernen
        /// </summary>
        /// <param name="block_id"></param>
        public bool Delete(string block_id)
        {
            // Removes only the first block with this id.
            if (_Buffer == null) return false;
            int p0 = (_BRight + _Buffer).IndexOf(_BRight + block_id + _BLeft);
            if (p0 < 0) return false;
            int p1 = _Buffer.IndexOf(_BRight, p0 + 1);
            if (p1 < 0) return false;
            _Buffer = _Buffer.Substring(0, p0) + _Buffer.Substring(p1 + 1);
            return true;
        }

        public bool Set(CNamedArgs data)
        {
            return Set(data.Id, data._Buffer);
        }
        public bool Set(CArgs data)
        {
            return Set(data.Id, data._Buffer);
        }


        public bool Set(string block_id, string data)
        {
            if (String.IsNullOrEmpty(_Buffer))
            {
                _Buffer = _Buffer + block_id + _BLeft + data + _BRight;
                return true;
            }
            {
                // Replaces the first block with this id in place, or appends one at the end.
                // Example: Set("a","z") on "a<x=1>b<y=2>" gives "a<z>b<y=2>".
                int p0 = (_BRight + _Buffer).IndexOf(_BRight + block_id + _BLeft);
                if (p0 < 0)
                {
                    _Buffer = _Buffer + block_id + _BLeft + data + _BRight;
                }
                else
                {
                    int p1 = _Buffer.IndexOf(_BRight, p0 + 1);
                    if (p1 < 0) return false;
                    _Buffer = _Buffer.Substring(0, p0) + block_id + _BLeft + data + _BRight + _Buffer.Substring(p1 + 1);
                }
            }

            return true;
        }
        /// <summary>
        /// gesamter Buffer wird geloescht, nicht nur Inhalt
        /// </summary>
        public void Clear()
        {
            // Leaves the brackets and data separator untouched.
            _Buffer = "";
        }

        public bool IsDefined(string block_id)
        {
            if (_Buffer == null) return false;
            // Uses the same ">id<" pattern as Get, so only whole ids count.
            int p0 = (_BRight + _Buffer).IndexOf(_BRight + block_id + _BLeft);
            if (p0 < 0) return false;
            if (p0 == 0) return true;
            return
            _Buffer.Substring(p0 - 1, 1) == _BRight;
        }
        /// <summary>
        /// Element zurückliefern
        /// </summary>
        /// <param name="idname"></param>
        public string this[string idname]
        {
            // Read-only: returns the block's data, or null.
            get
            {
                return Get(idname);
            }
        }
    }

    /// <summary>
    /// Holds one shared CStringService with the default ";" and "=" settings. Changing its
    /// properties changes them for every caller that uses it.
    /// </summary>
    public static class StringService
    {
        public static CStringService Service = new CStringService();
    }

}
