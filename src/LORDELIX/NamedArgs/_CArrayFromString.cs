/*
 * Keeps a fixed-width list of string fields cut from one '|'-separated string, typed access by
 * position, and a check that the field count matches _ElementsToMatch. Every _AssignData overload
 * resets the state, fills data and cnt_elements, then goes through _AssignFinish, which applies
 * the count check and then OnAssignData to set IsValidData. Derived classes set the expected count
 * and override the hook. The _AssignS methods build the input string one value at a time through
 * CArgs and then reparse it.
 */
using System;
using LORDELIX.Conversion;

namespace LORDELIX.NamedArgs
{
    // used for definating The dKF script arrays, using indexes, that was defined in each 
    // scriptm when an _AssignData(array) called
    public class _CArrayFromString
    {
        /// <summary>
        /// Readers bound every access by cnt_elements, not by data.Length.
        /// </summary>
        protected string[] data;
        private int cnt_elements;

        /// <summary>
        /// When above zero, _AssignFinish rejects any count that differs; the protected setter
        /// leaves it to this class and derived ones.
        /// </summary>
        public int _ElementsToMatch { get; protected set; }
        public bool IsValidData { get; protected set; }
        protected char separator_char = '|';

        public _CArrayFromString(string array = null)
        {
            if (array != null) _AssignData(array);
        }

        /// <summary>
        /// Empty fields are kept: "a||b" gives three elements, the middle one empty.
        /// </summary>
        public bool _AssignData(string array)
        {
            IsValidData = false;
            cnt_elements = 0;

           data = null;

            if (array == null)
                return false;

            data = array.Split(new char[] { separator_char });
            cnt_elements = data.Length;

            return _AssignFinish();
        }

        // count==-1 means all elements
        public bool _AssignData(string array, int fromindex, int cnt = -1)
        {
            IsValidData = false;
            cnt_elements = 0;
            

            data = null;

            if (array == null)
                return false;

            string[] d_array;

            d_array = array.Split(new char[] { separator_char });


            // The data array always takes _ElementsToMatch slots, whatever cnt is, so Length ends
            // up as _ElementsToMatch. For example, "x|a|b|c" with fromindex 1, cnt 2 and
            // _ElementsToMatch 3 gives ["a","b",null].
            if (cnt <= 0)
                cnt = _ElementsToMatch;
            data = new string[_ElementsToMatch];

            try
            {
                // An index past either array throws; the catch logs it and returns false, and
                // IsValidData stays false.
                for (int i = fromindex; i < fromindex + cnt; i++)
                    data[i - fromindex] = d_array[i];

                cnt_elements = data.Length;

            }
            catch
            {
                Console.WriteLine(
                    "Error in _AssignData(array,from,cnt)\narray = " + array + "\nfrom =" +
                    fromindex.ToString() + "\ncnt =" + cnt.ToString() + "\nAPI Error");
                cnt_elements = 0;
                return false;
            }
            return _AssignFinish();
        }

        public bool _AssignData(_CArrayFromString source)
        {
            IsValidData = false;
            data = new string[source.Length];
            source._CopyDataTo(ref data);
            cnt_elements = data.Length;

            return _AssignFinish();
        }

        /// <summary>
        /// Runs only after the count check passes, and its result becomes IsValidData.
        /// </summary>
        protected virtual bool OnAssignData() { return true; }

        public int Length { get { return cnt_elements; } }

        // get value and convert to any type:
        public T Get<T>(object indexenum)
        {
            // Unboxing needs an int or an int-based enum; any other boxed type throws
            // InvalidCastException. An index out of range gives default(T).
            int index = (int)indexenum;
            if (index < 0 || index >= cnt_elements)
                return default(T);

            return TryConvert.ChangeType<T>(data[index], default(T));
        }

        public string this[int index]
        {
            get
            {
                if (index < 0 || index >= cnt_elements)
                    return null;


                return data[index];
            }
        }


        // Assemeble char des in one string
        public override string ToString()
        {
            // ["a","b","c"] gives "a|b|c"; with no elements the result is null, not "".
            if (cnt_elements == 0)
                return null;

            string s = "";
            for (int i = 0; i < cnt_elements - 1; i++)
                s += data[i] + separator_char;

            s += data[cnt_elements - 1];

            return s;
        }



        private CArgs new_data;

        /// <summary>
        /// _AssignSBegin must run before _AssignSAdd. Because the new CArgs keeps SafeMode false,
        /// an added value that contains '|' splits into several elements in _AssignSEnd.
        /// </summary>
        public void _AssignSBegin()
        {
            new_data = new CArgs(null, separator_char.ToString());
        }

        public void _AssignSAdd<T>(T value)
        {
            new_data.Add<T>(value);
        }

        public bool _AssignSEnd()
        {
            return _AssignData(new_data._Buffer);
        }


        private bool _AssignFinish()
        {
            // Check for Minimum and maximum elements
            if (_ElementsToMatch > 0 && cnt_elements != _ElementsToMatch)
                return false;

            IsValidData = OnAssignData();

            return IsValidData;
        }

        /// <summary>
        /// dest must have room from dest_begin_index for all elements. Without data nothing is copied.
        /// </summary>
        public void _CopyDataTo(ref string[] dest, int dest_begin_index = 0)
        {
            data?.CopyTo(dest, dest_begin_index);
        }

    }
}
