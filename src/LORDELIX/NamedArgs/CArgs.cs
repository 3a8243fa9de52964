using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using LORDELIX.Conversion;

namespace LORDELIX.NamedArgs
{
    /// <summary>
    /// تکنولوژی سریع آنالیز آرگومان ها بدون کپی در حافظه
    /// </summary>
    public class _CArgsBase
    {
        /// <summary>
        /// Holds all values joined by the separator. Null and empty both mean no values.
        /// </summary>
        public string _Buffer; // public for speed

        /// <summary>
        /// Set the separator through this property. Writing _Separator directly leaves
        /// separatorLength unchanged.
        /// </summary>
        public string Separator
        {
            get { return _Separator; }
            set
            {
                _Separator = value;
                separatorLength = _Separator.Length;
            }
        }

        /// <summary>
        /// With SafeMode on, a separator inside a value is stored as "&amp;sep&amp;" and turned
        /// back on reading. For example, "a;b" is stored as "a&amp;sep&amp;b". A value that already
        /// contains "&amp;sep&amp;" therefore comes back with a separator in its place.
        /// </summary>
        public bool SafeMode { get; set; } = false;
        public string _Separator = ";"; // default 

        private string _SeparatorReplacement = "&sep&";
        /// <summary>
        /// -1 means enumeration has not started. GetNextPos and GetRemaining call Enum() lazily in
        /// that case.
        /// </summary>
        protected int enumPos; // start position of ourrent enum
        protected int enumLen; // lenght ток
        protected int separatorLength = 1;
        protected int enumIndex; // number of current enum


        public _CArgsBase()
        {
            _Buffer = null;
            enumPos = -1;
        }

        /// <summary>
        /// With SafeMode on, value must not be null, since IndexOf is called on it.
        /// </summary>
        protected void OnApplySafeMode_Set(ref string value)
        {
            // If Safemode then we must replace separator char:
            if (SafeMode && value.IndexOf(_Separator) >= 0)
                value = value.Replace(_Separator, _SeparatorReplacement);
        }

        protected void OnApplySafeMode_Get(ref string value)
        {
            // If safe-mode then we must replace separator char:
            if (SafeMode && value.IndexOf(_SeparatorReplacement) >= 0)
                value = value.Replace(_SeparatorReplacement, _Separator);
        }

        /// <summary>
        /// A null sep keeps the current separator. The enumeration position is always reset.
        /// </summary>
        public void _Init(string value = null, string sep = null) // all _Args clases construktore
        {
            _Buffer = value;
            enumPos = -1;
            if (sep != null)
                Separator = sep;
        }





        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(_Buffer); }
        }

        public int Length
        {
            get { return _Buffer?.Length ?? 0; }
        }

        // For implementing high speed C# _CArgs class, all f..ing functons x.._add must unticipate raw code, without OnApplySafeMode_Set !!! (for speed)
        // Thats mean separator system must be disabled while ussing _...add functions !!!

        // Add a by copy, use this form of _Add if you want to add value variable or value field or property because
        // it is possible that you want to use _Args class as helper
        // for example: val = TripleToString(1,2,3);
        public void _AddByCopy(string value)
        {
            OnApplySafeMode_Set(ref value);

            // An empty buffer is treated like null, so an empty first value is absorbed: adding ""
            // and then "b" gives "b", not ";b".
            if (string.IsNullOrEmpty(_Buffer))
                _Buffer = value;
            else
                _Buffer = _Buffer + _Separator + value;
        }

        /// <summary>
        /// Stores the value without escaping unless SafeMode is on and the value contains the
        /// separator. In that case it goes through the escaping path.
        /// </summary>
        public void _Add(ref string value)
        {
            if (SafeMode && value.LastIndexOf(_Separator) >= 0)
            {
                _AddByCopy(value);
                return;
            }

            if (string.IsNullOrEmpty(_Buffer))   // Previously value was empthy, reference is enougth
                _Buffer = value;
            else
                _Buffer = _Buffer + _Separator + value;
        }


        /// <summary>
        /// Appends with no separator, so the caller must supply one.
        /// </summary>
        public void _AddRaw(ref string value) // Only for implementing friend classes, (without safemode and checking definitions
        {
            if (string.IsNullOrEmpty(_Buffer))
                _Buffer = value;
            else
                _Buffer += value;
        }



        /// <summary>
        /// Prepends without SafeMode escaping.
        /// </summary>
        public void Insert(ref string value)
        {
            if (string.IsNullOrEmpty(_Buffer))
                _Buffer = value;
            else
                _Buffer = value + _Separator + _Buffer;
        }

        public void _InsertByCopy(string value)
        {
            OnApplySafeMode_Set(ref value);

            if (string.IsNullOrEmpty(_Buffer))
                _Buffer = value;
            else
                _Buffer = value + _Separator + _Buffer;
        }

        // devide buffer to some string and return array of strings
        public int Explode(out string[] array)
        {
            // If safe-mode: split first, then restore each value, so a stored separator stays inside
            // its value
            if (SafeMode)
            {
                array = _Buffer.Split(new string[] { _Separator }, System.StringSplitOptions.None);
                for (int i = 0; i < array.Length; i++)
                    OnApplySafeMode_Get(ref array[i]);
            }
            else
                array = _Buffer.Split(new string[] { _Separator }, System.StringSplitOptions.None);

            // An empty buffer splits into one empty element, so this returns 1 while Count returns
            // 0. A null buffer throws.
            return array.Length;
        }

        // Make Buffer from array
        public int Implode(string[] array)
        {
            // If safe-mode:
            if (SafeMode)
            {
                // An empty array leaves _Buffer null here, while string.Join below gives an empty
                // string.
                _Buffer = null;
                for (int i = array.Length, j = 0; j < i; j++)
                {
                    string b = array[j];
                    OnApplySafeMode_Set(ref b);
                    if (j == 0)
                        _Buffer = b;
                    else
                        _Buffer = _Buffer + _Separator + b;
                }
            }
            else
                _Buffer = string.Join(_Separator, array);

            return array.Length;
        }


        // Aditional Enum Mechanism
        public virtual void Enum()
        {
            // enumLen is a snapshot of the length, so values added after Enum() are not seen until
            // Enum() is called again.
            enumPos = 0;
            enumLen = Length;
            enumIndex = -1;
        }


        public int EnumIndex()
        {
            return enumIndex;
        }

        // get next string when using Enum (in fact this is EnumGetNext()
        protected virtual string _Get(int index = -1) /*friend set i_start sto -1 be all C++ versions compatible */
        {
            // An index of 0 or more repositions from the start first. -1 continues from the
            // current position.
            if (index >= 0)    // EnumGetNext() use index=-1 as default, for more speed
                EnumSetIndex(index);

            if (!GetNextPos(out int begin, out int len))    // next value dont exist
                return null;

            string ret = _Buffer.Substring(begin, len);
            // If safe-mode:
            OnApplySafeMode_Get(ref ret);
            return ret;
        }


        public virtual bool EnumGetNext(out string value)
        {
            if (!GetNextPos(out int begin, out int len))
            {
                value = null;
                return false; // next value dont exist
            }
            value = _Buffer.Substring(begin, len);

            // If safe-mode:
            OnApplySafeMode_Get(ref value);
            return true;
        }



        /// <summary>
        /// Yields the next value's span and moves past its separator. For "a;bb;c" the calls give
        /// (0,1), (2,2), (5,1), then false. A trailing separator gives no final empty value: "a;"
        /// yields only "a", though Count reports 2.
        /// </summary>
        protected bool GetNextPos(out int begin, out int len) // Only for friend class;
        {
            //  memory share with enum in friend class
            if (enumPos < 0)    //For secure !, Because default constructor set enumpos to -1
                Enum();    // icrease enum_pos if ther is a hitch

            if (enumPos >= enumLen) //All char of bufer was selected
            {
                begin = len = 0;   // next value dont exist
                return false;
            }

            enumIndex++;
            begin = enumPos; // Start sub string from enumpos charpoin
                             // find next separator chars from index i_sub

            int ret = _Buffer.IndexOf(_Separator, begin, System.StringComparison.Ordinal);
            if (ret < 0)   // Last argument length:
            {
                // Moved past the end so the next call returns false.
                enumPos = enumLen + 1;   // Stop enumeration
                len = enumLen - begin;
                return true;
            }

            // if found then add command lenght
            enumPos = ret + separatorLength;
            len = ret - begin;  // argument lenght
            return true;
        }


        /// <summary>
        /// The number of separators plus one, or 0 for a null or empty buffer. For example, "a;;b"
        /// gives 3.
        /// </summary>
        public int Count
        {
            get
            {
                if (Length == 0)
                    return 0;

                int ret = 1; // default fo first argument
                int begin = 0;

                // Find next separator:
                int i_start = _Buffer.IndexOf(_Separator, begin, System.StringComparison.Ordinal);
                while (i_start >= 0)
                {
                    // Count
                    ret++;
                    begin = i_start + separatorLength; // skip separator lenght
                                                       // Find next separator:
                    i_start = _Buffer.IndexOf(_Separator, begin, System.StringComparison.Ordinal);
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns the rest of the buffer, separators included, without advancing the enumeration.
        /// </summary>
        public string GetRemaining()
        {
            if (enumPos < 0)    //For secure !, Because default constructor set enumpos to -1
                Enum();

            if (enumPos >= enumLen) // All char of buffer was selected
                return null;

            string b = _Buffer.Substring(enumPos);

            // If safe-mode:
            OnApplySafeMode_Get(ref b);
            return b;
        }


        // dont must be called by developers (native) 
        public bool EnumSetIndex(int index)
        {
            // Restarts from the beginning and skips index separators. Returns false when there are
            // fewer values than that.
            Enum();

            if (index < 0 || _Buffer == null)
                return false;

            for (int i = 0; i < index; i++)
            {
                int n = _Buffer.IndexOf(_Separator, enumPos, System.StringComparison.Ordinal);
                if (n < 0)  // value not found
                    return false;
                enumPos = n + separatorLength;
            }

            return true;

        }

        /// <summary>
        /// Linear scan with exact ordinal comparison of the restored values, up to 0xffff values.
        /// On a match the enumeration is left just after the found value.
        /// </summary>
        public int IndexOf(string value)
        {
            Enum();
            for (int i = 0; i < 0xffff; i++)
            {
                string v = _Get();
                if (v == null)
                    return -1;

                if (v == value)
                    return i;
            }
            return -1;
        }

        // Change data order from old to new, and from new to old
        public void Reverse()
        {
            // The temporary reader has SafeMode off, so values move in their stored form. Insert
            // prepends them without escaping again.
            _CArgsBase n = new _CArgsBase()
            {
                Separator = _Separator,
                _Buffer = _Buffer
            };
            _Buffer = null;
            n.Enum();

            string v;
            while (n.EnumGetNext(out v))
                Insert(ref v);
        }

        public override string ToString()
        {
            // If safe-mode:
            if (SafeMode)
            {
                string b = _Buffer;
                OnApplySafeMode_Get(ref b);
                return b;
            }
            return _Buffer;
        }



        /// <summary>
        /// Set the current argumen to given element's index and returns it (0 based)
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string this[int index]
        {
            // Each access rescans from the start, so reading every index in a loop costs quadratic
            // time.
            get
            {
                if (!EnumSetIndex(index))
                    return null;

                return _Get();
            }
        }
    }


    /// <summary>
    /// Typed add and get over _CArgsBase, plus foreach support.
    /// </summary>
    public class CArgs : _CArgsBase, IEnumerable<string>
    {
        public string Id { get; set; } // optional

        /// <summary>
        /// Restarts enumeration and shares its position with GetNext and Get, so mixing them inside
        /// a foreach moves the loop's position.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            Enum();
            string value;
            while (EnumGetNext(out value))
                yield return value;
        }
        IEnumerator IEnumerable.GetEnumerator()
        { return GetEnumerator(); }

        public CArgs(string buffer = null, string separator = ";")
        {
            _Init(buffer, separator);
        }

        /// <summary>
        /// The ref parameter is only read, never written back.
        /// </summary>
        public void Init(ref string buffer, string separator = null)
        { _Init(buffer, separator); }

        public void InitByCopy(string buffer, string separator = null)
        { _Init(buffer, separator); }

        public void Assign(_CArgsBase obj)
        { _Init(obj._Buffer, obj._Separator); }

        /// <summary>
        /// Sets empty, not null. Both give Count 0. The enumeration starts anew.
        /// </summary>
        public void Clear()
        { _Init(string.Empty); }

        public void Assign(CArgs obj)
        { _Init(obj._Buffer, obj._Separator); Id = obj.Id; }

        // Add to end of buffer
        public void AddUnixTime(DateTime value)
        { _AddByCopy((value.ToLongUnixTime()).ToString()); }

        public void AddBool(bool value)
        { _AddByCopy(TryConvert.ToString(value)); }

        public void AddColorRGB(Color value)
        { _AddByCopy(value.ToLongRGB().ToString()); }

        public void AddColorARGB(Color value)
        { _AddByCopy(value.ToLongARGB().ToString()); }

        /// <summary>
        /// Fixed-point text with the current culture: 1.5 with digits 2 gives "1.50", or "1,50"
        /// under a comma-decimal culture.
        /// </summary>
        public void AddDouble(double value, int digits = 8)
        { _AddByCopy(value.ToString("F" + digits.ToString())); }

        // Insert to begin of buffer
        public void InsertUnixTime(DateTime value)
        { _InsertByCopy((value.ToLongUnixTime()).ToString()); }

        public void InsertBool(bool value)
        { _InsertByCopy(TryConvert.ToString(value)); }

        public void InsertColorRGB(Color value)
        { _InsertByCopy(value.ToLongRGB().ToString()); }

        public void InsertColorRGBA(Color value)
        { _InsertByCopy(value.ToLongARGB().ToString()); }

        public void InsertDouble(double value, int digits = 8)
        { _InsertByCopy(value.ToString("F" + digits.ToString())); }

        // Get Next
        public string GetNext()
        {
            return _Get();
        }

        public bool GetNext(out string value)
        {
            value = _Get();
            return value != null;
        }

        /// <summary>
        /// The value is read as a long. An index of -1 takes the next value in the enumeration.
        /// </summary>
        public DateTime GetDateTime(int index = -1)
        {
            return TryConvert.ToDateTime(Get<long>(index));
        }

        public bool GetBool(int index = -1)
        {
            return TryConvert.ToBool(Get<string>(index));
        }

        public Color GetColorRGB(int index = -1)
        {
            return TryConvert.ToColorRGB(Get<long>(index));
        }

        public Color GetColorARGB(int index = -1)
        {
            return TryConvert.ToColorARGB(Get<long>(index));
        }


        // Euqals to _Add(ref string value) but value is byvalue (value type)
        public void Add<T>(T value)
        {
            _AddByCopy(TryConvert.ChangeType<string>(value));
        }


        // Insert to begining of buffer
        public void Insert<T>(T value)
        {
            _InsertByCopy(TryConvert.ChangeType<string>(value));
        }

        /// <summary>
        /// An index out of range gives default(T). default(T) is also passed to the conversion as
        /// its fallback.
        /// </summary>
        public T Get<T>(int index = -1)
        {
            if (index >= 0)// if index=-1 then get next argument (not specified)
                if (!EnumSetIndex(index))
                    return default(T); // Out of boundrary !!!

            return TryConvert.ChangeType<T>(_Get(), default(T));
        }

        // Finds if the Buffer contains 'value' or not
        public bool IsDefined(string value)
        {
            // Only the first ordinal occurrence that stands as a whole value is tested: it starts the
            // buffer or follows the separator, and it is followed by the separator or reaches the
            // buffer end exactly.
            if (string.IsNullOrEmpty(_Buffer))
                return false;

            int n = (_Separator + _Buffer + _Separator).IndexOf(_Separator + value + _Separator, StringComparison.Ordinal);
            if (n < 0)
                return false;   // There is no such argument in argument list

            int valueLength = value.Length;
            int bufferLength = _Buffer.Length;
            // Is Only argument:
            if (n == 0 && bufferLength == valueLength)
                return true;

            if (n + valueLength + separatorLength > bufferLength)
                return (n + valueLength == bufferLength);

            // sparatetor char after value argument:
            return _Buffer.Substring(n + valueLength, separatorLength) == _Separator;
        }

        // Delete the argument from the data buffer
        public bool Delete(string value)
        {
            // Removes the first occurrence that stands as a whole value and its following separator:
            // "a;b;c" minus "b" gives "a;c". For a last value the preceding separator goes instead:
            // "a;b" minus "b" gives "a". A null buffer throws.
            int n = (_Separator + _Buffer + _Separator).IndexOf(_Separator + value + _Separator, StringComparison.Ordinal);
            if (n < 0)
                return false;   // There is no such argument in argument list

            int valueLength = value.Length;
            int bufferLength = _Buffer.Length;
            // Is Only argument:
            if (n == 0 && bufferLength == valueLength)
            {
                _Buffer = null;
                return true;
            }

            // It's last argument:
            if (n + valueLength + separatorLength > bufferLength)
            {
                if (n + valueLength != bufferLength)
                    return false;

                _Buffer = _Buffer.Substring(0, n - separatorLength);
                return true;
            }

            _Buffer = _Buffer.Substring(0, n) + _Buffer.Substring(n + valueLength + separatorLength);
            return true;
        }

        /// <summary>
        /// Shows the raw stored buffer without SafeMode restoring, for example "CArgs&lt;a;b&gt;".
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Id))
                return "CArgs<" + _Buffer + ">";

            return Id + "<" + _Buffer + ">";
        }

    }



}
