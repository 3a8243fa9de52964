using System;
using System.IO;

namespace STIM.Tests
{
    /// <summary>The running stand-ins (stubs/start): their data folder and switched-off hosts.</summary>
    static class Stubs
    {
        public static readonly string Root = Environment.GetEnvironmentVariable("STIM_STUB_ROOT") ?? "/tmp/stim-stubs";
        public static string FileArea(params string[] parts) => Path.Combine(Root, "www", "files.vendor.example", Path.Combine(parts));

        /// <summary>The named hosts do not answer until the returned object is disposed.</summary>
        public static IDisposable Offline(params string[] hosts)
        {
            File.WriteAllLines(Path.Combine(Root, "offline.txt"), hosts);
            return new Restore();
        }

        sealed class Restore : IDisposable
        {
            public void Dispose()
            {
                File.Delete(Path.Combine(Root, "offline.txt"));
                global::STSPHP.STSPHP.IsReachable();
            }
        }

        public static string TempFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "stim-test-" + Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    /// <summary>Tests that share the stand-ins' state run one after another.</summary>
    [Xunit.CollectionDefinition("stubs", DisableParallelization = true)]
    public class StubsCollection { }
}
