/*
 * Checks the name=value buffers: the args class, the string service, change tracking, id-keyed
 * blocks, plain separated lists, line files and bar-separated arrays. Several cases pin that a
 * name is matched whole, never as the tail of a longer name, and how null values and separators
 * inside values are stored.
 */
using LORDELIX.NamedArgs;
using Xunit;

namespace STIM.Tests
{
    public class NamedArgsTests
    {
        [Fact]
        public void NamedArgsReadSetAndDelete()
        {
            var args = new CNamedArgs("host=MT4;account=12;debug=1;");
            Assert.Equal("MT4", args.Get("host"));
            Assert.Equal(12, args.GetInt("account"));
            Assert.True(args.GetBool("debug"));
            Assert.Equal("none", args.Get("missing", "none"));
            args.Set("host", "MT5");
            // SafeMode is switched on before setting a value that contains the separator, and that
            // value then reads back whole.
            args.SafeMode = true;
            args.Set("path", "a;b");
            Assert.Equal("MT5", args["host"]);
            Assert.Equal("a;b", args.Get("path"));
            // Extract returns the value and removes the name, so it is no longer defined.
            Assert.Equal("12", args.Extract("account"));
            Assert.False(args.IsDefined("account"));

            var commandLine = new CNamedArgs();
            commandLine.AssignFromCommandLine("|");
            commandLine.AppendByCopy("k=1|");
            Assert.Equal("1", commandLine.Get("k"));
        }

        [Fact]
        public void ServiceReadsAndExtractsQuotedValues()
        {
            var service = new CStringService();
            string buffer = "k=\"a\\\"b\";x=1";
            // The escaped quote stays escaped in the value; only the outer quotes are removed.
            Assert.Equal("a\\\"b", service.GetExpression(ref buffer, "k"));
            buffer = "a=1;k=\"x;y\";b=2";
            Assert.Equal("x;y", service.ExtractExpression(ref buffer, "k"));
            // Extracting removes the pair and one separator, leaving its neighbours joined.
            Assert.Equal("a=1;b=2", buffer);
            buffer = "a=1;k=\"x;y\";b=2";
            Assert.True(service.SetExpression(ref buffer, "k", null));
            // Setting null through the service removes the pair but leaves its separator, hence
            // two in a row.
            Assert.Equal("a=1;;b=2", buffer);
        }

        [Fact]
        public void ServiceDoesNotMatchTheTailOfAnotherName()
        {
            string buffer = "xhost=1;host=2";
            // host matches only the whole name, not the tail of xhost.
            Assert.Equal("2", StringService.Service.GetExpression(ref buffer, "host"));
            StringService.Service.SetExpression(ref buffer, "host", null);
            Assert.Null(StringService.Service.GetExpression(ref buffer, "host"));
            Assert.Equal("1", StringService.Service.GetExpression(ref buffer, "xhost"));
            // A missing name gives the default 5.
            Assert.Equal(5, StringService.Service.Get<int>(ref buffer, "n", 5));
        }

        [Fact]
        public void EmptyValueAtTheEndOfTheBuffer()
        {
            var args = new CNamedArgs("a=1;");
            // Unlike the service, setting null here keeps the name with an empty value, so it
            // stays defined.
            args.Set<string>("note", null);
            Assert.Equal("", args.Get("note"));
            Assert.True(args.IsDefined("note"));
            args.Set("note", "x");
            Assert.Equal("x", args.Get("note"));
        }

        [Fact]
        public void ChangeTrackingSeesOnlyRealChanges()
        {
            var v = new CNamedArgsV();
            v.Set("a", "1");
            Assert.True(v.IsChanged());
            v.ResetChanges();
            // Setting the value it already has does not count as a change.
            v.Set("a", "1");
            Assert.False(v.IsChanged());
            // Increase parses 1, stores 2 and marks a change.
            v.Increase("a");
            Assert.Equal(2, v.GetInt("a"));
            Assert.True(v.IsChanged());
            v.Set("p", "a;b");
            Assert.Equal("a;b", v.Get<string>("p"));
        }

        [Fact]
        public void ArgsListKeepsBlocksById()
        {
            var list = new CNamedArgsList();
            list.Add("one", "a=1;");
            list.Set("two", "b=2;");
            // Set on an existing id replaces that block rather than adding one.
            list.Set("one", "a=3;");
            Assert.True(list.IsDefined("two"));
            var args = new CNamedArgs(list, "one");
            Assert.Equal("3", args.Get("a"));
            Assert.Equal("3", new CNamedArgs(list).Get("a"));
            var copy = new CNamedArgsList();
            copy.Assign(list);
            Assert.Equal("3", new CNamedArgs(copy, "one").Get("a"));
            Assert.True(list.Delete("two"));
            Assert.False(list.IsDefined("two"));

            // An id that ends a longer id is not that block.
            var ids = new CNamedArgsList("xa<1>a<2>");
            Assert.Equal("2", ids.Get("a"));
            ids.Set("a", "3");
            Assert.Equal("xa<1>a<3>", ids._Buffer);
            Assert.True(ids.Delete("a"));
            // Deleting a removes only its own block.
            Assert.Equal("xa<1>", ids._Buffer);
        }

        [Fact]
        public void CArgsEnumeratesAndTypes()
        {
            var args = new CArgs("a;b;c");
            Assert.Equal(3, args.Count);
            Assert.Equal("a", args.GetNext());
            Assert.Equal("b", args.GetNext());
            Assert.Equal(2, args.IndexOf("c"));
            Assert.True(args.Delete("b"));
            Assert.Equal(new[] { "a", "c" }, System.Linq.Enumerable.ToArray(args));
            args.GetNext();
            args.Clear();
            Assert.Null(args.GetNext());

            var values = new CArgs("abc;x;bc");
            // Items match whole, so bc is not found inside abc.
            Assert.False(new CArgs("abc;x").IsDefined("bc"));
            Assert.True(values.Delete("bc"));
            // Only the last item and its separator go; abc stays.
            Assert.Equal("abc;x", values._Buffer);
            // Any string can be the separator, here ::.
            var reversed = new CArgs("a::b::c", "::");
            reversed.Reverse();
            Assert.Equal("c::b::a", reversed._Buffer);
            var safe = new CArgs { SafeMode = true };
            safe._AddByCopy("a;b");
            safe._AddByCopy("c");
            // In SafeMode an added item containing ; stays one item, so Explode counts 2.
            Assert.Equal(2, safe.Explode(out string[] parts));
            Assert.Equal("a;b", parts[0]);
        }

        [Fact]
        public void StringArgsReadsLineFiles()
        {
            // A leading byte order mark and CRLF line ends do not become part of names or values.
            var args = StringArgs.FromFileContent("\uFEFFftp_url=host\r\nftp_user=u\r\nport=21\r\n");
            Assert.Equal("host", args.Get<string>("ftp_url"));
            Assert.Equal(21, args.Get<int>("port"));
            Assert.Equal(21, args.Get<int?>("port"));
            Assert.Equal("u", args.Extract("ftp_user"));
            Assert.False(args.IsDefined("ftp_user"));
        }

        [Fact]
        public void ArrayFromStringSplitsAtBars()
        {
            var a = new _CArrayFromString("1|x|2.5");
            Assert.True(a.IsValidData);
            Assert.Equal(3, a.Length);
            Assert.Equal("x", a[1]);
            // An index past the end gives null.
            Assert.Null(a[3]);
            var copy = new _CArrayFromString();
            // Assigning from an empty array succeeds and leaves the copy empty.
            Assert.True(copy._AssignData(new _CArrayFromString()));
            Assert.Equal(0, copy.Length);
        }
    }
}
