using System;

namespace LORDELIX.Conversion {
	/// <summary>Normalize - static rounding/formatting helpers for double and decimal prices.</summary>
	public static class Normalize {
		/// <summary>Counts decimal digits needed to represent minchg (i.e. position of first non-zero digit after point, capped at 8).</summary>
		public static int GetCountDigits(double minchg) {
			// A value of zero or below has no decimal places to count and yields 0.
			int digits = 0;
			if (minchg <= 0) {
				return digits;
			}
			// Scales by 10 until the value is whole to 8 places. For example, 0.25 becomes 2.5 and
			// then 25, giving 2. The cap of 8 ends the loop for values that never become whole,
			// such as 1/3.
			while (Math.Round(minchg, 0) != Math.Round(minchg, 8) && digits < 8) {
				minchg *= 10;
				digits++;
			}
			return digits;
		}

		/// <summary>Rounds value to digits, snapping it to ticksize when ticksize is positive.</summary>
		public static double Double(double value, int digits = 8, double ticksize = 0) {
			// Math.Round rejects a negative digit count, so a negative count falls back to 8.
			if (digits < 0) {
				digits = 8;
			}

			if (ticksize <= 0) {
				return Math.Round(value, digits);
			}

			// Snaps to the nearest whole number of ticks, then rounds again to remove binary
			// residue. For example, 1.2345 with tick 0.05 gives 24.69, then 25 ticks, then 1.25.
			// Math.Round uses banker's rounding here, so an exact half goes to the even tick
			// count.
			return Math.Round(Math.Round(value / ticksize) * ticksize, digits);
		}

		/// <summary>Same as Double() but with string output.</summary>
		public static string DoubleToString(double value, int digits = 8, double ticksize = 0) {
			if (digits < 0) {
				digits = 8;
			}
			// Fixed zero padding, so digits 3 gives "0.000" and 1.5 prints as "1.500". A digits
			// value of 0 prints no decimal point.
			string format = (digits <= 0) ? "0" : ("0." + new string('0', digits));

			// With the invariant flag, the decimal separator is always '.', whatever the thread
			// culture.
			if (TryConvert.InvariantCultureByDefault) {
				return Double(value, digits, ticksize).ToString(format, System.Globalization.CultureInfo.InvariantCulture);
			}
			return Double(value, digits, ticksize).ToString(format);
		}

		/// <summary>Same as Double(value, int, double) but number of decimal digits are detected in ticksize.</summary>
		public static double Double(double value, double ticksize) {
			// The digit count comes from the tick, so tick 0.05 gives 2 digits.
			int digits = GetCountDigits(ticksize);
			return Double(value, digits, ticksize);
		}

		/// <summary>Same as DoubleToString(value, int, double) but number of decimal digits are detected in ticksize.</summary>
		public static string DoubleToString(double value, double ticksize) {
			int digits = GetCountDigits(ticksize);
			string format = (digits <= 0) ? "0" : ("0." + new string('0', digits));

			if (TryConvert.InvariantCultureByDefault) {
				return Double(value, digits, ticksize).ToString(format, System.Globalization.CultureInfo.InvariantCulture);
			}
			return Double(value, digits, ticksize).ToString(format);
		}

		/// <summary>Same as Double() but using decimals.</summary>
		public static decimal Decimal(decimal value, int digits = 8, decimal ticksize = decimal.Zero) {
			if (digits < 0) {
				digits = 8;
			}

			if (ticksize <= decimal.Zero) {
				return Math.Round(value, digits);
			}

			return Math.Round(Math.Round(value / ticksize) * ticksize, digits);
		}

		/// <summary>Same as Decimal() but computing the digits with ticksize.</summary>
		public static decimal Decimal(decimal value, decimal ticksize) {
			// The decimal tick is passed as a double only to count its digits. The snapping itself
			// stays in decimal.
			int digits = GetCountDigits(TryConvert.ToDouble(ticksize, 0));
			return Decimal(value, digits, ticksize);
		}

		/// <summary>Same as Double() but using decimals and with string output.</summary>
		public static string DecimalToString(decimal value, int digits = 8, decimal ticksize = decimal.Zero) {
			if (digits < 0) {
				digits = 8;
			}
			// "F" formatting uses the current thread culture. This overload does not consult
			// TryConvert.InvariantCultureByDefault.
			string format = "F" + digits;
			return Decimal(value, digits, ticksize).ToString(format);
		}

		/// <summary>Same as DecimalToString(value, int, decimal) but digits computed from ticksize.</summary>
		public static string DecimalToString(decimal value, decimal ticksize) {
			int digits = GetCountDigits(TryConvert.ToDouble(ticksize, 0));
			string format = "F" + digits;
			return Decimal(value, digits, ticksize).ToString(format);
		}
	}

	/// <summary>Normalized price value (decimal).</summary>
	public class Price {
		private string m_format = "F0";
		private int m_digits;
		private decimal m_value;
		/// <summary>
		/// Defaults are tick 1 and 0 digits, so an unconfigured Price reads as whole units.
		/// </summary>
		private decimal m_ticksize = decimal.One;

		public int Digits {
			get {
				return m_digits;
			}
			set {
				m_digits = value;
				// Setting Digits clears the tick, so Value only rounds. Setting TickSize
				// afterwards recomputes the digits. Whichever is set last wins.
				m_ticksize = 0;
				m_format = "F" + m_digits;
			}
		}

		public decimal TickSize {
			get {
				return m_ticksize;
			}
			set {
				m_ticksize = value;
				// For example, tick 0.25 gives 2 digits and format "F2".
				m_digits = Normalize.GetCountDigits(TryConvert.ToDouble(m_ticksize, 0));
				m_format = "F" + m_digits;
			}
		}

		public decimal Value {
			get {
				// The raw value is kept. Normalization happens on every read, so changing Digits
				// or TickSize later changes what Value returns.
				return Normalize.Decimal(m_value, m_digits, m_ticksize);
			}
			set {
				m_value = value;
			}
		}

		/// <summary>String representation of the normalized value.</summary>
		public override string ToString() {
			return Normalize.Decimal(m_value, m_digits, m_ticksize).ToString(m_format);
		}
	}

	/// <summary>Normalized price value (double).</summary>
	public class PriceDouble {
		private string m_format = "F0";
		private int m_digits;
		private double m_value;
		private double m_ticksize = 1d;

		public int Digits {
			get {
				return m_digits;
			}
			set {
				m_digits = value;
				// Same rule as Price: setting Digits drops the tick, and setting TickSize
				// overrides the digits.
				m_ticksize = 0;
				m_format = "F" + m_digits;
			}
		}

		public double TickSize {
			get {
				return m_ticksize;
			}
			set {
				m_ticksize = value;
				m_digits = Normalize.GetCountDigits(m_ticksize);
				m_format = "F" + m_digits;
			}
		}

		public double Value {
			get {
				// The stored value stays raw and is normalized on each read.
				return Normalize.Double(m_value, m_digits, m_ticksize);
			}
			set {
				m_value = value;
			}
		}

		/// <summary>String representation of the normalized value.</summary>
		public override string ToString() {
			return Normalize.Double(m_value, m_digits, m_ticksize).ToString(m_format);
		}
	}
}
