/*
 * Tests uploads to the STS server: STLUpload of a plain file, and HTTPBinaryUpload. Its helpers
 * derive the upload endpoint from a server script URL and split a target path into folder and file
 * name. Upload then sends the file with a key, so the helpers run first. Server replies show that
 * an existing file is kept unless overwrite is true (409), and that a wrong key gives 403.
 */
using System.IO;
using Xunit;
using STSPHP;
using STS = global::STSPHP.STSPHP;

namespace STIM.Tests
{
    [Collection("stubs")]
    public class UploadTests
    {
        /// <summary>
        /// Each call writes report.txt into its own new temp folder and returns its path.
        /// </summary>
        static string LocalFile(string text)
        {
            string file = Path.Combine(Stubs.TempFolder(), "report.txt");
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void UploadsToTheStsServer()
        {
            Assert.True(STS.IsReachable());
            Assert.Contains("status=ok;", STS.STLUpload(LocalFile("stl data")));
            Assert.Equal("stl data", File.ReadAllText(Path.Combine(Stubs.Root, "uploads", "report.txt")));

            string endpoint, error;
            // The endpoint keeps the scheme and host and replaces the script name with
            // upload_binary.php.
            Assert.True(HTTPBinaryUpload.TryGetUploadEndpoint("https://sts.primary-host.example/sts/stsx.php", out endpoint, out error));
            Assert.Equal("https://sts.primary-host.example/sts/upload_binary.php", endpoint);
            string target, name;
            // st/bin/tool.ex5 splits into folder st/bin and name tool.ex5, which is where the file
            // lands in the vendor file area.
            Assert.True(HTTPBinaryUpload.TrySplitTargetFile("st/bin/tool.ex5", out target, out name, out error));
            string local = LocalFile("binary v1");
            HTTPBinaryUploadResult result;
            Assert.True(HTTPBinaryUpload.Upload(endpoint, "st-upload-key", target, name, local, true, out result), result.Error);
            Assert.Equal("binary v1", File.ReadAllText(Stubs.FileArea("st", "bin", "tool.ex5")));

            // With overwrite false the server answers 409 and the first content stays.
            Assert.False(HTTPBinaryUpload.Upload(endpoint, "st-upload-key", target, name, LocalFile("binary v2"), false, out result));
            Assert.Equal(409, result.StatusCode);
            Assert.Equal("binary v1", File.ReadAllText(Stubs.FileArea("st", "bin", "tool.ex5")));

            Assert.False(HTTPBinaryUpload.Upload(endpoint, "wrong-key", target, "other.ex5", local, true, out result));
            Assert.Equal(403, result.StatusCode);
            Assert.Contains("invalid upload key", result.Error);
        }

        [Fact]
        public void RejectsBadTargetsBeforeSending()
        {
            string target, name, error, endpoint;
            // Rejected before any request: a path with no folder, a folder containing "..", a name
            // holding "=" or ";", and a non-HTTP endpoint.
            Assert.False(HTTPBinaryUpload.TrySplitTargetFile("tool.ex5", out target, out name, out error));
            Assert.False(HTTPBinaryUpload.TrySplitTargetFile("st/../x/tool.ex5", out target, out name, out error));
            Assert.Equal("HTTPUpload: Target directory is invalid", error);
            Assert.False(HTTPBinaryUpload.TrySplitTargetFile("st/a=b;", out target, out name, out error));
            Assert.False(HTTPBinaryUpload.TryGetUploadEndpoint("ftp://host/x", out endpoint, out error));
            HTTPBinaryUploadResult result;
            // An empty key together with a local file that does not exist fails as well.
            Assert.False(HTTPBinaryUpload.Upload("http://sts.mirror-two.example/sts/upload_binary.php", "", "st", "a", "none", false, out result));
        }
    }
}
