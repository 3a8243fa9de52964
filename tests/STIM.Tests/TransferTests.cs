/*
 * Exercises the HTTP helpers and the CFTP client against the Stubs hosts: fetching, downloading,
 * URL encoding round trips, posting, and FTP file creation, upload, download and a refused login.
 * Files uploaded over FTP are read back over HTTP from the same file area.
 */
using System.IO;
using LORDELIX.Internet;
using Xunit;

namespace STIM.Tests
{
    [Collection("stubs")]
    public class TransferTests
    {
        [Fact]
        public void HttpAndFtpTransferFiles()
        {
            Assert.StartsWith("<?xml", HTTP.Get("https://files.vendor.example/stim/config.xml"));
            // A missing page yields null rather than an empty string.
            Assert.Null(HTTP.Get("http://files.vendor.example/none.txt"));
            string dir = Stubs.TempFolder();
            Assert.True(HTTP.DownLoad(Path.Combine(dir, "e.rtf"), "http://files.vendor.example/st/x26/panel5/eula.rtf"));
            Assert.Contains("licence agreement", File.ReadAllText(Path.Combine(dir, "e.rtf")));
            Assert.Equal("a b/c", HTTP.URLDecode(HTTP.URLEncode("a b/c")));
            // An https URL is first asked for over https, and the reply comes back in the buffer.
            string reply = "a=1";
            // PostContent replaces the buffer with the reply; this endpoint answers status=err
            // because no file is sent, but the call itself still returns true.
            Assert.True(HTTP.PostContent(ref reply, "https://sts.mirror-two.example:443/sts/stl_upload.php"));
            Assert.Equal("status=err;msg=no file;", reply);

            var ftp = new CFTP();
            ftp.Setup("127.0.0.1:2121", "stdeploy", "st-ftp-pass");
            Assert.True(ftp.CreateTextFile("st/x26/one.txt", "one"));
            Assert.Equal("one", ftp.ReadTextFile("st/x26/one.txt"));
            File.WriteAllText(Path.Combine(dir, "two.txt"), "two");
            Assert.True(ftp.Upload("st/ftp/deep/two.txt", Path.Combine(dir, "two.txt")));
            // Files written over FTP are served over HTTP, so the same path reads back "two".
            Assert.Equal("two", HTTP.Get("http://files.vendor.example/st/ftp/deep/two.txt"));
            Assert.True(ftp.Download("st/ftp/deep/two.txt", Path.Combine(dir, "back.txt")));
            Assert.Equal("two", File.ReadAllText(Path.Combine(dir, "back.txt")));
            // A null local folder makes UploadDirectory return -1.
            Assert.Equal(-1, ftp.UploadDirectory("st/ftp", null));

            var denied = new CFTP();
            denied.Setup("127.0.0.1:2121", "stdeploy", "wrong");
            // With the wrong password ReadTextFile returns null and Upload returns false.
            Assert.Null(denied.ReadTextFile("st/x26/one.txt"));
            Assert.False(denied.Upload("st/ftp/x.txt", Path.Combine(dir, "two.txt"), true, 1));
        }
    }
}
