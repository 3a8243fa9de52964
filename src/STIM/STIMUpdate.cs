using System;
using System.IO;
using LORDELIX.AppUpdate;

namespace STIM
{
    /// <summary>
    /// The build of this STIM (the embedded build.inf) and the STIM copy that terminals start.
    /// </summary>
    internal static class STIMUpdate
    {
        private static readonly AppUpdater Updater = new AppUpdater(new AppUpdaterOptions
        {
            ResourceAssembly = typeof(STIMUpdate).Assembly,
            Log = Log,
        });

        public static int CurrentBuildNumber { get { return Updater.CurrentBuild; } }

        /// <summary>Downloads STIM.exe into folder, checks it and replaces the copy there.</summary>
        public static bool InstallStimCopy(string url, string folder, out string error)
        {
            string target = Path.Combine(folder, "STIM.exe");
            string download = target + ".download";
            if (!AppUpdater.DownloadHttps(url, download, 600000, out error))
                return false;
            if (!Updater.VerifyExecutable(download, false, false, out error) || !AppUpdater.ReplaceWithRename(download, target, out error))
            {
                File.Delete(download);
                return false;
            }
            return true;
        }

        public static void Log(string text)
        {
            try
            {
                File.AppendAllText(Path.Combine(Program.LogDirectory, "STIM_Log.txt"), text + Environment.NewLine);
            }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }
    }
}
