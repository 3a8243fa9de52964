using System;
using System.Drawing;
using System.Globalization;

namespace LORDELIX.Conversion
{
    public static class TryConvert
    {
        public static bool InvariantCultureByDefault { get; set; } = true;
        /// <summary>
        /// Read by ToLongRGB and ToColorRGB(long); a value packed under one setting and unpacked
        /// under the other comes back with red and blue swapped.
        /// </summary>
        public static bool ColorLongMQLCompatible { get; set; } = true;

        /// <summary>
        /// The Unix epoch in UTC, the zero point for ToLongUnixTime and ToDateTime(long) and the
        /// fallback result when AddSeconds leaves the DateTime range.
        /// </summary>
        static DateTime unix_epoch_time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        #region "Basic"
        /// <summary>
        /// An empty string passes because the loop in IsContainingOnly never runs, while null
        /// fails; length is not limited, so a 30-digit string also passes.
        /// </summary>
        public static bool IsNumericUInt(string value) { return IsContainingOnly(value, "0123456789"); }
        /// <summary>
        /// Sign characters are accepted at any position and in any count, so "1-2+" passes; only
        /// the characters are checked, not the syntax.
        /// </summary>
        public static bool IsNumericInt(string value) { return IsContainingOnly(value, "+-01234567890"); }
        public static bool IsNumericFloat(string value) { return IsContainingOnly(value, "+-.01234567890"); }

        /// <summary>
        /// General conversion for all Basic-Types
        /// </summary>
        public static T ChangeType<T>(object value, T defaultValue = default(T))
        {
            // Any exception below, including the InvalidCastException from the (string) casts when
            // value is not text, ends in the catch and yields defaultValue.
            try
            {
                // Additional check for doubles given as text; a number converts below
                if (typeof(T) == typeof(double) && value is string) return (T)(object)ToDouble((string)value, (double)(object)defaultValue);
                // Additional check for floats
                if (typeof(T) == typeof(float) && value is string) return (T)(object)ToFloat((string)value, (float)(object)defaultValue);
                // Additional check for decimals
                if (typeof(T) == typeof(decimal) && value is string) return (T)(object)ToDecimal((string)value, (decimal)(object)defaultValue);
                // Additional check for IntPtrs
                if (typeof(T) == typeof(IntPtr)) return (T)(object)ToIntPtr((string)value);
                // Additional check for bools
                if (typeof(T) == typeof(bool)) return (T)(object)ToBool((string)value);
                // Booleans become "1" or "0", not "True" or "False", which is the form
                // ToBool(string) reads back.
                if (typeof(T) == typeof(string) && (value is bool)) return (T)(object)ToString((bool)value);
                // Unboxing an enum straight to int succeeds only when its underlying type is int;
                // a byte- or long-based enum throws and gets defaultValue, as does a null value,
                // which throws at GetType.
                if (typeof(T) == typeof(int) && value.GetType().IsEnum) return (T)(object)((int)value);

                // A nullable target converts to its underlying type.
                Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                // For example, with T = int? and value "42" the conversion produces int 42, which
                // then unboxes into int?; a null value with a reference target such as string
                // comes back as null, not as defaultValue.
                if (InvariantCultureByDefault) return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                else return (T)Convert.ChangeType(value, target);
            }
            catch
            {
                return defaultValue;
            }
        }
        public static bool ChangeType<T>(object value, out T valueout, T defaultValue = default(T))
        {
            // Rejecting null first means a reference-type target never reports success with a null
            // result.
            if(value == null) {
                valueout = defaultValue;
                return false;
            }
            try
            {
                // Text that no number can be read from fails, as it does for the other types.
                if ((typeof(T) == typeof(double) || typeof(T) == typeof(float) || typeof(T) == typeof(decimal)) && value is string && double.IsNaN(ToDouble((string)value, double.NaN))) throw new FormatException();
                if (typeof(T) == typeof(double) && value is string) valueout = (T)(object)ToDouble((string)value, 0);
                else
                if (typeof(T) == typeof(float) && value is string) valueout = (T)(object)ToFloat((string)value, 0);
                else
                if (typeof(T) == typeof(decimal) && value is string) valueout = (T)(object)ToDecimal((string)value, 0);
                else
                if (typeof(T).IsEnum)
                {
                    int tmp;
                    // Enum targets match a member name or numeric text, ignoring case, and are
                    // taken only if the value is a declared member.
                    if (TryParseEnumInt(typeof(T), value.ToString(), true, out tmp)) valueout = (T)(object)(tmp);
                    else valueout = defaultValue;
                }
                else
                if (InvariantCultureByDefault) valueout = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                else valueout = (T)Convert.ChangeType(value, typeof(T));
                return true;
            }
            catch
            {
                valueout = defaultValue;
                return false;
            }
        }
        public static bool TryParseEnumInt(Type enumType, string value, bool ignoreCase, out int result)
        {
            result = default;
            // A non-enum type is turned away here because Enum.Parse would throw for it.
            if (!enumType.IsEnum) return false;
            try
            {
                // Enum.Parse accepts both names and numeric strings, so IsDefined is what rejects
                // a number with no member, such as "99" for an enum whose members are 0 and 1, and
                // a flag list such as "A, B" that has no single member of its own.
                var obj = Enum.Parse(enumType, value, ignoreCase);
                if (Enum.IsDefined(enumType, obj))
                {
                    // This unbox throws for enums whose underlying type is not int; the catch then
                    // leaves result at 0 and returns false.
                    result = (int)obj;
                    return true;
                }
            }
            catch { }
            return false;
        }
        /// <summary>
        /// Convert to Int
        /// </summary>
        public static int ToInt(string value, int defaultvalue = 0)
        {
            try
            {
                int ret;
                // TryParse uses the current culture and integer style, so "1.5", "1,000" or null
                // all return defaultvalue.
                if (int.TryParse(value, out ret)) return ret;
                return defaultvalue;
            }
            catch
            {
                return defaultvalue;
            }
        }
        public static int ToInt(uint value, int defaultvalue = 0)
        {
            try
            {
                // Values above int.MaxValue, such as 3000000000, throw OverflowException and yield
                // defaultvalue.
                return Convert.ToInt32(value);
            }
            catch
            {
                return defaultvalue;
            }
        }
        public static int ToInt(float value, int defaultvalue = 0)
        {
            try
            {
                // Convert.ToInt32 rounds to the nearest integer with ties to even, so 2.5f gives 2
                // and 3.5f gives 4; NaN and out-of-range values overflow to defaultvalue.
                return Convert.ToInt32(value);
            }
            catch
            {
                return defaultvalue;
            }
        }
        public static int ToInt(double value, int defaultvalue = 0)
        {
            try
            {
                // Same rounding as the float overload: 1.5 gives 2, -0.5 gives 0, and 1e10 falls
                // back to defaultvalue.
                return Convert.ToInt32(value);
            }
            catch
            {
                return defaultvalue;
            }
        }

        /// <summary>
        /// Convert to Unsigned integer
        /// </summary>
        public static uint ToUInt(string value, uint defaultvalue = 0)
        {
            try
            {
                // Unlike ToInt(string), this uses Convert with the current culture; "-1" overflows
                // to defaultvalue, and null text converts to 0 rather than to defaultvalue.
                return Convert.ToUInt32(value);
            }
            catch
            {
                return defaultvalue;
            }
        }
        public static uint ToUInt(int value, uint defaultvalue = 0)
        {
            try
            {
                // Negative input overflows, so -5 returns defaultvalue.
                return Convert.ToUInt32(value);
            }
            catch
            {
                return defaultvalue;
            }
        }

        /// <summary>
        /// Convert to Double
        /// </summary>
        public static double ToDouble(string value, double defaultvalue = 0)
        {
            if (string.IsNullOrEmpty(value)) return defaultvalue;
            try
            {
                if (InvariantCultureByDefault)
                {
                    // Commas count as decimal marks only when no dot is present: "1,5" becomes 1.5
                    // and "1,234" becomes 1.234, while "1,234.5" keeps its comma, which the
                    // invariant culture reads as a group separator, giving 1234.5; "1,2,3" becomes
                    // "1.2.3" and fails.
                    if (value.IndexOf(".") < 0) value = value.Replace(",", ".");
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
                // With the switch off, the text is read in the current culture and commas are left
                // as they are.
                return Convert.ToDouble(value);
            }
            catch
            {
                return defaultvalue;
            }
        }
        public static float ToFloat(string value, float defaultvalue = 0)
        {
            // Both the parsed value and the default go through the double overload and are then
            // narrowed to float.
            return (float)ToDouble(value, defaultvalue);
        }
        public static float ToFloatMQL(string value, float defaultvalue = 0)
        {
            return (float)ToDoubleMQL(value, defaultvalue);
        }
        public static double ToDouble(decimal value, double defaultvalue = 0)
        {
            try
            {
                return Convert.ToDouble(value);
            }
            catch
            {
                return defaultvalue;
            }
        }
        public static double ToDoubleMQL(string value, double defaultvalue = 0)
        {
            if (string.IsNullOrEmpty(value)) return defaultvalue;
            try
            {
                if (value.IndexOf(".") < 0) value = value.Replace(",", ".");
                return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return defaultvalue;
            }
        }
        public static decimal ToDecimal(double value, decimal defaultvalue = 0)
        {
            try
            {
                // NaN, infinities and magnitudes beyond the decimal range throw OverflowException
                // and yield defaultvalue.
                return Convert.ToDecimal(value);
            }
            catch
            {
                return defaultvalue;
            }
        }

        public static decimal ToDecimal(string value, decimal defaultvalue = 0)
        {
            if (string.IsNullOrEmpty(value)) return defaultvalue;
            try
            {
                return InvariantCultureByDefault ? Convert.ToDecimal(value, CultureInfo.InvariantCulture) : Convert.ToDecimal(value);
            }
            catch
            {
                return defaultvalue;
            }
        }

        public static decimal ToDecimalMQL(string value, decimal defaultvalue = 0)
        {
            if (string.IsNullOrEmpty(value)) return defaultvalue;
            try
            {
                // Always invariant, ignoring the switch, and likewise without rewriting commas.
                return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
            }
            catch
            {
                return defaultvalue;
            }
        }
        /// <summary>
        /// Convert to Long
        /// </summary>
        public static long ToLong(double value, int defaultvalue = 0)
        {
            try
            {
                // Rounds ties to even like ToInt(double); the int default widens to long.
                return Convert.ToInt64(value);
            }
            catch
            {
                return defaultvalue;
            }
        }
        public static long ToLong(string value, long defaultvalue = 0)
        {
            try
            {
                long ret;
                if (long.TryParse(value, out ret)) return ret;
                return defaultvalue;
            }
            catch
            {
                return defaultvalue;
            }
        }
        public static long ToLong(ulong value, long defaultvalue = 0)
        {
            try
            {
                // Values above long.MaxValue overflow to defaultvalue.
                return Convert.ToInt64(value);
            }
            catch
            {
                return defaultvalue;
            }
        }
        public static ulong ToULong(string value, ulong defaultvalue = 0)
        {
            try
            {
                ulong ret;
                // Negative text does not parse as ulong and returns defaultvalue.
                if (ulong.TryParse(value, out ret)) return ret;
                return defaultvalue;
            }
            catch
            {
                return defaultvalue;
            }
        }
        public static ulong ToULong(long value, ulong defaultvalue = 0)
        {
            try
            {
                // Negative input overflows, so -1 returns defaultvalue.
                return Convert.ToUInt64(value);
            }
            catch
            {
                return defaultvalue;
            }
        }
        /// <summary>
        /// Convert to Bool
        /// </summary>
        public static bool ToBool(int value)
        {
            return value != 0;
        }
        public static bool ToBool(string value)
        {
            if (value == null) return false;
            // Only "1" and any casing of "true" count; "yes", " true" with a space, and "" all
            // give false.
            return value == "1" || value.ToLower() == "true";
        }
        public static string ToString(bool value)
        {
            return value ? "1" : "0";
        }
        public static int ToInt(bool value)
        {
            return value ? 1 : 0;
        }
        /// <summary>
        /// Convert to String with fixed digit count
        /// </summary>
        public static string ToString(double value, int digits)
        {
            // For digits 2 the pattern is "0.00", so 3.14159 gives "3.14"; digits of zero or less
            // give the pattern "0", which rounds to a whole number, so 2.7 gives "3".
            var d = (digits <= 0) ? "0" : "0." + new string('0', digits);
            if (InvariantCultureByDefault) return value.ToString(d, CultureInfo.InvariantCulture);
            return value.ToString(d);
        }
        public static string ToString(float value, int digits)
        {
            var d = (digits <= 0) ? "0" : "0." + new string('0', digits);
            if (InvariantCultureByDefault) return value.ToString(d, CultureInfo.InvariantCulture);
            return value.ToString(d);
        }

        #endregion
        #region "Time"
        /// <summary>
        /// DateTime subtraction ignores Kind, so a Local or Unspecified value is counted as though
        /// it were UTC; the cast truncates toward zero, so 1.9 seconds after the epoch gives 1.
        /// </summary>
        public static long ToLongUnixTime(this DateTime value, long defaultvalue = 0)
        {
            try
            {
                TimeSpan elapsed = value - unix_epoch_time;
                return (long)elapsed.TotalSeconds;
            }
            catch
            {
                return defaultvalue;
            }
        }
        public static DateTime ToDateTime(long unix_time)
        {
            try
            {
                // Results carry DateTimeKind.Utc from the epoch field; a second count that leaves
                // the DateTime range throws, and the epoch itself is returned.
                return unix_epoch_time.AddSeconds(unix_time);
            }
            catch
            {
                return unix_epoch_time;
            }
        }
        /// <summary>
        /// Convert Date&Time format 
        /// </summary>
        public static bool ParseTime(string value, out DateTime result, string format = null)
        {
            // Without a format, the current culture's full date-time pattern must match exactly,
            // so text in any other layout fails.
            if (format == null) format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern;
            try
            {
                // A null provider makes ParseExact use the current culture for names and
                // separators; null or mismatched text throws and becomes false with MinValue.
                result = DateTime.ParseExact(value, format, null);
            }
            catch
            {
                result = DateTime.MinValue;
                return false;
            }
            return true;
        }
        public static DateTime ToDateTime(string value, string format = null)
        {
            DateTime result;
            if (ParseTime(value, out result, format))
                return result;
            // Callers cannot tell a failure from input that really is DateTime.MinValue.
            return DateTime.MinValue;
        }
        public static DateTime ToDate(string value)
        {
            // The current culture's short date pattern, so the same text may parse on one machine
            // and fail on another.
            var format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            return ToDateTime(value, format);
        }
        public static DateTime ToTime(string value)
        {
            // A format with no date part makes ParseExact fill in the current date.
            var format = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern;
            return ToDateTime(value, format);
        }
        #endregion
        #region "Colors"
        /// <summary>
        /// Convert to Long Color ARGB
        /// </summary>
        public static long ToLongARGB(this System.Drawing.Color color)
        {
            // Each byte is promoted to int before shifting, so an alpha of 128 or more sets the
            // sign bit: opaque black yields -16777216 rather than 4278190080, and ToColorARGB
            // still recovers alpha 255 because it masks after shifting.
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }
        /// <summary>
        /// With ColorLongMQLCompatible set, red goes in the low byte and blue in bits 16-23, as
        /// ToColorRGB reads it back.
        /// </summary>
        public static long ToLongRGB(this System.Drawing.Color color)
        {
            // Pure red (255, 0, 0) packs to 255 here and to 16711680 in the other layout; alpha is
            // dropped in both.
            if (ColorLongMQLCompatible) return (color.B << 16) | (color.G << 8) | color.R;
            return (color.R << 16) | (color.G << 8) | color.B;
        }
        public static System.Drawing.Color ToColorARGB(long color_argb)
        {
            // Each component is shifted into the low byte and masked, so bits above 31 and the
            // sign are ignored.
            int a = (int)(color_argb >> 24) & 0xFF;
            int r = (int)(color_argb >> 16) & 0xFF;
            int g = (int)(color_argb >> 8) & 0xFF;
            int b = (int)(color_argb) & 0xFF;
            return System.Drawing.Color.FromArgb(a, r, g, b);
        }
        /// <summary>
        /// Alpha is fixed at 255 because the packed RGB value carries none.
        /// </summary>
        public static System.Drawing.Color ToColorRGB(long color_long)
        {
            int r, g, b;
            if (ColorLongMQLCompatible)
            {
                b = (int)(color_long >> 16) & 0xFF;
                g = (int)(color_long >> 8) & 0xFF;
                r = (int)(color_long) & 0xFF;
            }
            else
            {
                r = (int)(color_long >> 16) & 0xFF;
                g = (int)(color_long >> 8) & 0xFF;
                b = (int)(color_long) & 0xFF;
            }
            return System.Drawing.Color.FromArgb(255, r, g, b);
        }
        public static System.Drawing.Color ToColorRGB(string color_long)
        {
            // Text that does not parse as a long becomes 0, which decodes to opaque black in
            // either layout.
            return ToColorRGB(ToLong(color_long));
        }
        public static System.Drawing.Color ToColor(int r, int g, int b, int a = 255)
        {
            // Color.FromArgb throws ArgumentException for any component outside 0-255, and nothing
            // here catches it.
            return System.Drawing.Color.FromArgb(a, r, g, b);
        }
        #endregion
        #region "Strings and System"
        /// <summary>
        /// Decode Unicode into UTF-8
        /// </summary>
        public static string Decode64(string instr)
        {
            try
            {
                // The input is read as characters each followed by a NUL, keeping the even-indexed
                // ones: "A\0B\0" becomes "AB".
                int len = instr.Length, i; if (len == 0) return instr;
                if (len % 2 > 0) return instr;
                // Only the second character is checked for NUL; empty, odd-length or otherwise
                // shaped input is returned unchanged.
                if (instr.Substring(1, 1) != "\x00") return instr;

                var ret = "";
                for (i = 0; i < len; i += 2)
                {
                    string cut = instr.Substring(i, 1);
                    ret += cut;
                }
                return ret;
            }
            catch
            {
                // Null input throws at Length and is returned as null.
                return instr;
            }
        }
        public static bool IsContainingOnly(in string value, string chars)
        {
            if (value == null || chars == null) return false;
            int len = value.Length;
            for (int i = 0; i < len; i++)
            {
                // Each character of value is looked up in chars one at a time; the first one not
                // found ends the check with false.
                string cut = value.Substring(i, 1);
                if (chars.IndexOf(cut) < 0) return false;
            }
            return true;
        }
        public static IntPtr ToIntPtr(string value)
        {
            try
            {
                // Text that is not a long gives IntPtr.Zero; in a 32-bit process a value outside
                // the int range makes the IntPtr constructor throw, which also ends in
                // IntPtr.Zero.
                if (long.TryParse(value, out long val))
                {
                    return new IntPtr(val);
                }
            }
            catch
            {
                return IntPtr.Zero;
            }
            return IntPtr.Zero;
        }
        #endregion
    }
}
