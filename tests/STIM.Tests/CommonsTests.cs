/*
 * Checks the path and URL helpers, file copying and listing, and the lookup of a terminal's folder
 * from its data path, using a fresh temp folder.
 */
using System.IO;
using LORDELIX.Common;
using Xunit;

namespace STIM.Tests
{
    public class CommonsTests
    {
        [Fact]
        public void SplitsPathsAndUrls()
        {
            // The trailing backslash of the base and the leading slash of the part collapse into a
            // single slash.
            Assert.Equal("http://a.example/b/c.xml", Commons.SafeUrl("http://a.example/b\\", "/c.xml"));
            Assert.Equal("c.xml", Commons.GetFileName("http://a.example/b/c.xml"));
            Assert.Equal("http://a.example/b", Commons.GetFileName("http://a.example/b/c.xml", Commons.FileName.Path));
            Assert.Equal("setup", Commons.GetFileName("http://a.example/x/setup.xml", Commons.FileName.Basename));
            Assert.Equal("xml", Commons.GetFileName("http://a.example/x/setup.xml", Commons.FileName.Suffix));
            // SafePath turns slashes into backslashes and keeps a leading double slash as a
            // network path prefix.
            Assert.Equal("a\\b\\c", Commons.SafePath("a/b", "c"));
            Assert.Equal("\\\\server\\share", Commons.SafePath("//server/share"));
            Assert.Null(Commons.GetFileName("http://a.example/b/", Commons.FileName.Basename));
            Assert.Equal("a/", Commons.AddEndSlash("a"));
            Assert.Equal("a", Commons.RemoveEndSlash("a/"));
            Assert.True(Commons.IsEmpty(""));
        }

        [Fact]
        public void CopiesAndFiltersFiles()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "a.ex4"), "x");
            File.WriteAllText(Path.Combine(dir, "b.txt"), "y");
            // The sub folder does not exist yet, so a true result means the copy creates it.
            Assert.True(Commons.CopyFile(Path.Combine(dir, "a.ex4"), Path.Combine(dir, "sub", "c.ex4")));
            Assert.Equal("x", File.ReadAllText(Path.Combine(dir, "sub", "c.ex4")));
            Assert.False(Commons.CopyFile(Path.Combine(dir, "none"), Path.Combine(dir, "d")));
            Assert.Equal(2, Commons.GetDirectoryFiles(dir).Length);
            Assert.Single(Commons.GetDirectoryFiles(dir, ".ex4"));
            // A missing folder gives null, not an empty array.
            Assert.Null(Commons.GetDirectoryFiles(Path.Combine(dir, "none")));

            // A terminal's data path names its installation folder in hex.
            File.WriteAllText(Path.Combine(dir, "terminal64.exe"), "");
            // Each character of the folder path becomes its code in two upper-case hex digits, so
            // a path starting with /t starts with 2F74.
            string hex = string.Concat(System.Linq.Enumerable.Select(dir, c => ((int)c).ToString("X2")));
            Assert.Equal(Commons.SafePath(dir), Commons.GetExePathByDataPath("terminal64.exe", "/data/" + hex + "/D1"));
        }
    }
}
