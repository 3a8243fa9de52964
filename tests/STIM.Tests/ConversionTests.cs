/*
 * Checks the tolerant conversions, Unix time and colour packing, and price rounding to digits or
 * tick sizes.
 */
using System;
using System.Drawing;
using LORDELIX.Conversion;
using Xunit;

namespace STIM.Tests
{
    public class ConversionTests
    {
        [Fact]
        public void ConvertsWithDefaults()
        {
            Assert.Equal(42, TryConvert.ToInt("42"));
            Assert.Equal(-1, TryConvert.ToInt("x", -1));
            Assert.Equal(1.5, TryConvert.ToDouble("1.5"));
            Assert.True(TryConvert.ToBool("1"));
            // ChangeType returns the given default when parsing fails; the out form also returns
            // false, and the nullable form gives null.
            Assert.Equal(7, TryConvert.ChangeType<int>("7", 0));
            Assert.Equal(3, TryConvert.ChangeType<int>("no", 3));
            Assert.Equal(2.5, TryConvert.ChangeType<double>(2.5));
            Assert.Equal(4.5, TryConvert.ChangeType<double>("no", 4.5));
            Assert.False(TryConvert.ChangeType<double>("no", out double d, 4.5));
            Assert.Equal(4.5, d);
            Assert.Equal(7, TryConvert.ChangeType<int?>("7"));
            Assert.Null(TryConvert.ChangeType<int?>("no"));
            Assert.True(TryConvert.IsNumericFloat("-1.5"));
            Assert.False(TryConvert.IsNumericUInt("-1"));
        }

        [Fact]
        public void UnixTimeAndColorsRoundTrip()
        {
            var day = new DateTime(1970, 1, 2, 0, 0, 0, DateTimeKind.Utc);
            // One day after the epoch is 86400 seconds.
            Assert.Equal(86400, day.ToLongUnixTime());
            Assert.Equal(day, TryConvert.ToDateTime(86400));
            var c = Color.FromArgb(200, 10, 20, 30);
            Assert.Equal(c.ToArgb(), TryConvert.ToColorARGB(c.ToLongARGB()).ToArgb());
            var args = new LORDELIX.NamedArgs.CArgs();
            args.AddUnixTime(day);
            Assert.Equal(day, args.GetDateTime(0));
            // Red packs to 255, so red sits in the lowest byte of the RGB value.
            Assert.Equal(255, Color.Red.ToLongRGB());
            args.AddColorRGB(Color.Red);
            Assert.Equal(Color.Red.ToArgb(), args.GetColorRGB(1).ToArgb());
        }

        [Fact]
        public void PricesSnapToTickSize()
        {
            Assert.Equal(5, Normalize.GetCountDigits(0.00001));
            Assert.Equal(1.2346, Normalize.Double(1.23456, 4));
            // 1.26 over a 0.05 tick is 25.2 ticks, which rounds to 25, giving 1.25.
            Assert.Equal("1.25", Normalize.DoubleToString(1.26, 0.05));
            // The setter snaps the value: 1.3 over a 0.25 tick is 5.2 ticks, rounded to 5, so
            // Value reads 1.25.
            var price = new Price { TickSize = 0.25m, Value = 1.3m };
            Assert.Equal(1.25m, price.Value);
            Assert.Equal("1.25", $"{price}");
            var p = new PriceDouble { Digits = 2, Value = 1.006 };
            // At two digits 1.006 rounds up to 1.01.
            Assert.Equal(1.01, p.Value);
            Assert.Equal("1.01", "" + p);
            // With three digits 1.23456 rounds to 1.235.
            Assert.Equal("1.235", new Price { Digits = 3, Value = 1.23456m }.ToString());
        }
    }
}
