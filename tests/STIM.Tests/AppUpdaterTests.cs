/*
 * Drives the updater against the update manifest served by the stubs: a check-only pass, an
 * unconfirmed update that rolls back, one whose started app is ended first, and a start by the
 * update that keeps backups. Each updater writes into the test's log list, which the assertions
 * read. A few static helpers are checked directly.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using LORDELIX.AppUpdate;
using Xunit;

namespace STIM.Tests
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel, which matters because
    /// RejectsAPathOutsideItsFolder rewrites the shared build.inf.
    /// </summary>
    [Collection("stubs")]
    public class AppUpdaterTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts with an empty log.
        /// </summary>
        readonly List<string> log = new List<string>();

        /// <summary>
        /// The 500 ms handshake timeout keeps unconfirmed starts short; the expected log line
        /// reports it as 0 s.
        /// </summary>
        AppUpdater Updater(string main, bool checkOnly = false, bool startedByUpdate = false) => new AppUpdater(new AppUpdaterOptions
        {
            MainFolder = main,
            ResourceAssembly = typeof(AppUpdaterTests).Assembly,
            CheckOnly = checkOnly,
            StartedByUpdate = startedByUpdate,
            HandshakeTimeoutMs = 500,
            Log = log.Add,
        });

        [Fact]
        public void FindsANewerBuildAndRollsBackWithoutConfirmation()
        {
            string main = Stubs.TempFolder();
            File.WriteAllText(Path.Combine(main, "notes.txt"), "notes of build 1");
            var check = Updater(main, true);
            Assert.Equal(1, check.CurrentBuild);
            Assert.Equal("stimtest", check.AppId);
            Assert.False(check.CheckAndUpdate());
            Assert.Contains("check only: would update from build 1 to 2", log);

            // The new version is not there to confirm its start, so the old files come back.
            Assert.False(Updater(main).CheckAndUpdate());
            Assert.True(log.Contains("rollback done, previous version restored"), string.Join("|", log));
            Assert.Equal("notes of build 1", File.ReadAllText(Path.Combine(main, "notes.txt")));
            Assert.False(Directory.Exists(Path.Combine(main, "Update")));

            // The new version (app_exe) starts but never confirms: it is ended before the rollback.
            string app = Path.Combine(main, "app.sh");
            // exec keeps the shell's process id, so pid holds the id of the sleeping process the
            // updater has to end.
            File.WriteAllText(app, "#!/bin/sh\necho $$ > pid\nexec sleep 30\n");
            Process.Start("chmod", "+x " + app).WaitForExit();
            Assert.False(Updater(main).CheckAndUpdate());
            Assert.Contains("no confirmation of the new version within 0 s", log);
            // GetProcessById throws ArgumentException when no process has that id, which shows the
            // app was ended rather than left sleeping for 30 s.
            Assert.Throws<ArgumentException>(() => Process.GetProcessById(int.Parse(File.ReadAllText(Path.Combine(main, "pid")).Trim())));

            // A start by the update keeps the backups until the updater has its confirmation.
            File.WriteAllText(Path.Combine(main, "notes.txt.old"), "notes of build 0");
            Assert.False(Updater(main, false, true).CheckAndUpdate());
            Assert.True(File.Exists(Path.Combine(main, "notes.txt.old")));
        }

        [Fact]
        public void RejectsAPathOutsideItsFolder()
        {
            string manifest = Stubs.FileArea("stim", "update", "build.inf");
            string good = File.ReadAllText(manifest);
            try
            {
                File.WriteAllText(manifest, "app_id=stimtest\nbuild=3\nfile_copy=../outside.txt\n");
                string main = Stubs.TempFolder();
                Assert.False(Updater(main).CheckAndUpdate());
                Assert.Contains(log, l => l.StartsWith("download failed: file_copy rejected: path leaves its base folder"));
            }
            finally
            {
                // Restoring the original text lets the other tests in the collection read the
                // usual manifest.
                File.WriteAllText(manifest, good);
            }
        }

        [Fact]
        public void ReplacesFilesWithBackups()
        {
            string dir = Stubs.TempFolder();
            string dest = Path.Combine(dir, "STIM.exe"), src = Path.Combine(dir, "new.exe");
            File.WriteAllText(dest, "old");
            File.WriteAllText(src, "new");
            string error;
            Assert.True(AppUpdater.ReplaceWithRename(src, dest, out error));
            Assert.Equal("new", File.ReadAllText(dest));
            Assert.False(File.Exists(dest + ".old"));
            // A three-byte file fails the size check, giving this error.
            Assert.False(Updater(dir).VerifyExecutable(dest, false, true, out error));
            Assert.Equal("file missing or too small", error);
            string text;
            Assert.False(AppUpdater.DownloadText("ftp://files.vendor.example/x", 1000, out text, out error));
            Assert.Equal("https required", error);
        }
    }
}
