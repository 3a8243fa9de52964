/*
 * Checks the string array, key-value array and line-file array types through small add, find, sort
 * and file round-trip cases.
 */
using System.IO;
using LORDELIX.Common;
using Xunit;

namespace STIM.Tests
{
    public class ArrayTests
    {
        [Fact]
        public void ArrayStringAddsFindsAndSorts()
        {
            var a = new CArrayString { UniqueItems = true };
            a.Add("b");
            a.Add("a");
            // With UniqueItems the second b is dropped, so Length is 2 and a sits at index 1 until
            // Sort.
            a.Add("b");
            Assert.Equal(2, a.Length);
            Assert.Equal(1, a.IndexOf("a"));
            a.Sort();
            Assert.Equal("a;b", a.ToString(";"));
            Assert.True(a.Delete("a"));
            Assert.Equal("b", a[0]);
        }

        [Fact]
        public void ArrayString2KeepsKeyValuePairs()
        {
            var a = new CArrayString2();
            a.Add("x", "1");
            a.Add("y");
            // The third argument makes x take the new value instead of becoming a third entry.
            a.Add("x", "2", true);
            Assert.Equal(2, a.Length);
            Assert.Equal("2", a.Get("x"));
            Assert.Equal("", a.Get("y"));
            Assert.Equal("y", a.GetVar(1));
            Assert.Null(a.Get("z"));
        }

        [Fact]
        public void LineArrayWritesAndReadsFiles()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "lines.txt");
            var lines = new CLineArray { FileName = file };
            // With no lines and a folder not yet made, writing fails; the later successful write
            // and read show that the folder gets created.
            Assert.False(lines.WriteToFile());
            lines.Add("one", 1);
            lines.Add("", 2);
            // Trailing spaces are expected to be trimmed on the way back, so this line reads as
            // two.
            lines.Add("two  ", 3);
            Assert.True(lines.WriteToFile());
            var read = new CLineArray { FileName = file };
            Assert.True(read.ReadFromFile());
            Assert.Equal(3, read.Length);
            Assert.False(read.IsEof());
            Assert.Equal("one", read.Read());
            Assert.Equal("two", read.Read(2));
            Assert.True(read.IsEof());
            Assert.Null(read.Read());
            Assert.False(new CLineArray { FileName = file + ".missing" }.ReadFromFile());
        }
    }
}
