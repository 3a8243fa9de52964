/*
 * Checks CStringExpression and CStringService, which read and write key=value pairs held in one
 * separated string: defaults for missing keys, removal, case handling, a custom separator, key
 * order on update, and cutting text between markers.
 */
using VelraLio;
using Xunit;

namespace STIM.Tests
{
    public class StringExpressionTests
    {
        [Fact]
        public void ExpressionReadsAndWritesValues()
        {
            var e = new CStringExpression("a=1;b=x;");
            Assert.Equal(1, e.GetInt("a"));
            Assert.Equal(7, e.GetInt("c", 7));
            // A value may contain the separator itself: "v;w" is stored and read back whole.
            Assert.True(e.Set("c", "v;w"));
            Assert.Equal("v;w", e.Get("c"));
            // Set with no value removes the key, so Get returns null; removing it a second time
            // returns false.
            Assert.True(e.Set("b"));
            Assert.Null(e.Get("b"));
            Assert.False(e.Set("b"));
        }

        [Fact]
        public void LineSeparatorAndCase()
        {
            // With "\n" as separator the "\r" before it is not part of the value: Name reads as
            // "A".
            var e = new CStringExpression("Name=A\r\nb=2\r\n", "\n");
            Assert.Equal("A", e.Get("Name"));
            Assert.Null(e.Get("name"));
            e.CaseSensitive = false;
            Assert.Equal("A", e.Get("name"));
            var ignoreCase = new CStringService { CaseSensitive = false };
            string keys = "Key=1;";
            // When case is ignored, the stored key takes the spelling passed in: Key=1 becomes
            // key=2.
            Assert.True(ignoreCase.SetExpression(ref keys, "key", "2"));
            Assert.Equal("key=2;", keys);
            string buffer = "n=3;d=2.5";
            var service = new CStringService();
            Assert.Equal(3, service.GetExpressionInt(ref buffer, "n"));
            Assert.Equal(2.5, service.GetExpressionDouble(ref buffer, "d", 0));
            Assert.Equal(7, service.GetExpressionInt(ref buffer, "nope", 7));
            Assert.Equal(9.5, service.GetExpressionDouble(ref buffer, "nope", 9.5));
        }

        [Fact]
        public void ServiceSetsTheFirstKeyAndCutsBetweenMarkers()
        {
            var service = new CStringService();
            string buffer = "user=bob;path=x;";
            Assert.True(service.SetExpression(ref buffer, "user", "al"));
            // Setting an existing key moves it to the end: user=bob;path=x; becomes
            // path=x;user=al;.
            Assert.Equal("path=x;user=al;", buffer);
            buffer = "user=bob;path=x;";
            Assert.True(service.SetExpression(ref buffer, "user"));
            Assert.Null(service.GetExpression(ref buffer, "user"));
            buffer = "a<<v>>b";
            // With true, the found text and both markers are cut from the buffer, leaving "ab".
            Assert.Equal("v", service.GetStringBetween(ref buffer, "<<", ">>", true));
            Assert.Equal("ab", buffer);
        }
    }
}
