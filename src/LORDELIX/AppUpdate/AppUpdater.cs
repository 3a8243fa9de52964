using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;

namespace LORDELIX.AppUpdate {
	// Client update mechanism for .NET Framework 4.x applications.
	//
	// The update server hosts a build.inf (key=value) plus the files it lists.
	// Paths are macros: %main%, %update%.
	//
	// Call CleanupOldFiles() as early as possible in the application startup, before anything else uses
	// the Update folder. Call CheckAndUpdate() before the form is created, check the returned value:
	// true means the application has been restarted by the update and should end.

	public class AppUpdaterOptions {
		// Application root folder (where the exe and dlls are). Default: folder of the running application.
		public string MainFolder;

		// Download and staging folder. Default: <MainFolder>\Update
		public string UpdateFolder;

		// Assembly that holds the embedded build.inf manifest. Default: the entry assembly.
		// Use this when the update check runs in a different assembly than the one with the manifest.
		public Assembly ResourceAssembly;

		// Development mode: downloaded executables are only checked for size and file header,
		// the signature check is skipped. Leave false in normal release runs.
		public bool AllowUnsigned;

		// Timeouts in milliseconds
		public int ManifestTimeoutMs = 30000;
		public int DownloadTimeoutMs = 600000;
		public int HandshakeTimeoutMs = 20000;

		// Load and print update info, but download and apply nothing.
		public bool CheckOnly;

		// True when this application instance has been started by the updater for an updated version.
		// The startup check is skipped then, so a repeated start cannot lead to an update loop, and the
		// backups of the old version are kept for a rollback.
		public bool StartedByUpdate;

		// Called before anything is downloaded or replaced.
		public Action OnStart;

		// Called every ~100 ms while the updater waits for the new version to confirm.
		public Action OnWait;

		// Output, e.g. delegate(string s){ Console.WriteLine(s); }
		public Action<string> Log;

		// Resolves a %macro% name from a file_copy/file_delete path, lower case, without the
		// percent signs. Return null or an empty string when the macro is unknown. %main% and
		// %update% are built in.
		public Func<string, string> ResolveMacro;

		// Command line for the new application instance, called with the target build and the
		// confirmation token. Default: no arguments.
		public Func<string, string, string> BuildRestartArguments;
	}

	public class AppUpdater {
		const int MinExeSize = 20 * 1024;
		const string OldExt = ".old";
		const int MaxBackups = 10;
		const string FailedExt = ".failed";
		const string ManifestName = "build.inf";

		readonly AppUpdaterOptions m_opt;
		readonly LORDELIX.NamedArgs.StringArgs m_embedded;
		string m_appExe;
		string m_updateUrl;
		bool m_checked;

		public int CurrentBuild { get; private set; }
		public string AppId { get; private set; }
		public string MainFolder { get; private set; }
		public string UpdateFolder { get; private set; }

		public AppUpdater(AppUpdaterOptions options) {
			m_opt = options ?? new AppUpdaterOptions();
			string main = m_opt.MainFolder;
			if(string.IsNullOrEmpty(main))
				main = AppDomain.CurrentDomain.BaseDirectory;
			// The trailing backslash is trimmed so later "+ \\" concatenations do not produce a
			// double separator.
			MainFolder = Path.GetFullPath(main).TrimEnd('\\');
			UpdateFolder = Path.GetFullPath(string.IsNullOrEmpty(m_opt.UpdateFolder)
				? Path.Combine(MainFolder, "Update") : m_opt.UpdateFolder).TrimEnd('\\');
			m_embedded = ReadEmbedded(m_opt.ResourceAssembly ?? Assembly.GetEntryAssembly());
			if(m_embedded != null) {
				CurrentBuild = m_embedded.Get<int>("build", 0);
				AppId = m_embedded.Get<string>("app_id", "").Trim();
				m_appExe = m_embedded.Get<string>("app_exe", "").Trim();
				m_updateUrl = m_embedded.Get<string>("updateurl", "").Trim();
			}
		}

		void Log(string msg) {
			// A throwing Log callback must not interrupt an update or a rollback.
			try { if(m_opt.Log != null) m_opt.Log(msg); } catch { }
		}

		static LORDELIX.NamedArgs.StringArgs ReadEmbedded(Assembly asm) {
			try {
				if(asm == null) return null;
				// Resource names carry a namespace prefix, hence the suffix match; the first match
				// wins.
				string res = asm.GetManifestResourceNames().FirstOrDefault(n =>
					n.EndsWith(ManifestName, StringComparison.OrdinalIgnoreCase));
				if(res == null) return null;
				using(var stream = asm.GetManifestResourceStream(res))
				using(var reader = new StreamReader(stream, System.Text.Encoding.UTF8, true)) {
					return LORDELIX.NamedArgs.StringArgs.FromFileContent(reader.ReadToEnd());
				}
			} catch {
				// Any failure leaves the updater without a manifest, which disables update and
				// cleanup.
				return null;
			}
		}

		// '\n' is the iterator separator of StringArgs. Manifest lines end with \r\n, so the trailing
		// '\r' has to be removed here.
		static List<string> GetValues(LORDELIX.NamedArgs.StringArgs manifest, string key) {
			var list = new List<string>();
			var values = new LORDELIX.NamedArgs.StringArgs(manifest.ToString(), "\n");
			// This loop ends only because Extract removes the value it returns. Working on a new
			// instance built from ToString() leaves the passed manifest untouched.
			while(values.IsDefined(key)) {
				string val = values.Extract(key, "").Trim();
				if(val.Length > 0) list.Add(val);
			}
			return list;
		}

		// Path relative to a known base folder. Backslashes only, no root, no device or UNC,
		// no .. and no escape from the base folder.
		static string ResolveIn(string baseDir, string rest, out string error) {
			error = null;
			try {
				rest = (rest ?? "").Trim().Replace('/', '\\');
				if(rest.Length == 0 || Path.IsPathRooted(rest) || rest.IndexOf(':') >= 0) {
					error = "invalid path '" + rest + "'";
					return null;
				}
				// The trailing backslash keeps a sibling such as C:\AppX from passing the prefix
				// test for base C:\App. Example: base C:\App with "..\x.dll" gives C:\x.dll, which
				// fails StartsWith("C:\App\") and is rejected. The length test rejects a path
				// equal to the base folder itself.
				string full = Path.GetFullPath(Path.GetFullPath(baseDir).TrimEnd('\\') + "\\");
				string combined = Path.GetFullPath(Path.Combine(full, rest));
				if(!combined.StartsWith(full, StringComparison.OrdinalIgnoreCase) || combined.Length == full.Length) {
					error = "path leaves its base folder '" + rest + "'";
					return null;
				}
				return combined;
			} catch(Exception ex) {
				error = ex.Message;
				return null;
			}
		}

		// Destination path with %macro% start. %main% and %update% are resolved here, other macros
		// through the optional application callback.
		string ResolveDest(string spec, out string error) {
			error = null;
			string baseDir = MainFolder;
			string rest = (spec ?? "").Trim().Replace('/', '\\');
			// Macro names are letters only, and the backslash after them is optional.
			// "%update%\data\a.txt" resolves below UpdateFolder, and a path without a macro
			// resolves below MainFolder. "%main%" alone leaves an empty rest, which ResolveIn
			// rejects.
			Match m = Regex.Match(rest, @"^%([A-Za-z]+)%\\?(.*)$");
			if(m.Success) {
				string macro = m.Groups[1].Value.ToLowerInvariant();
				rest = m.Groups[2].Value;
				if(macro == "main") baseDir = MainFolder;
				else if(macro == "update") baseDir = UpdateFolder;
				else {
					string resolved = null;
					try { resolved = m_opt.ResolveMacro != null ? m_opt.ResolveMacro(macro) : null; }
					catch { }
					if(string.IsNullOrEmpty(resolved)) {
						error = "unknown macro %" + macro + "%";
						return null;
					}
					baseDir = resolved;
				}
			}
			return ResolveIn(baseDir, rest, out error);
		}

		// file_copy lines: "<server path>" or "<server path>;<dest path>" (destination default is the server path).
		class Entry {
			public string Source;     // staging path in the Update folder, null for a deleted file
			public string Dest;       // destination path
			public bool Moved;        // old file moved away as backup
			public string Backup;     // backup path
			public bool Placed;       // new file placed
		}

		List<Entry> ReadCopies(LORDELIX.NamedArgs.StringArgs manifest, out string error) {
			error = null;
			var list = new List<Entry>();
			foreach(string line in GetValues(manifest, "file_copy")) {
				int sep = line.IndexOf(';');
				string src = (sep < 0 ? line : line.Substring(0, sep)).Trim();
				string dst = sep < 0 ? "" : line.Substring(sep + 1).Trim();
				if(dst.Length == 0) dst = src;
				string e;
				string source = ResolveIn(UpdateFolder, src, out e);
				string dest = source == null ? null : ResolveDest(dst, out e);
				// One bad line rejects the whole list, so a manifest is never applied in part.
				if(source == null || dest == null) {
					error = "file_copy rejected: " + e;
					return null;
				}
				// Source stays relative to the Update folder and is resolved again at each use.
				list.Add(new Entry { Source = src.Replace('/', '\\'), Dest = dest });
			}
			return list;
		}

		// file_delete lines: "<destination path>"
		List<Entry> ReadDeletes(LORDELIX.NamedArgs.StringArgs manifest, out string error) {
			error = null;
			var list = new List<Entry>();
			foreach(string line in GetValues(manifest, "file_delete")) {
				string e;
				string dest = ResolveDest(line, out e);
				if(dest == null) {
					error = "file_delete rejected: " + e;
					return null;
				}
				list.Add(new Entry { Dest = dest });
			}
			return list;
		}

		// Only file types that can hold the running application are signature-checked.
		// Documents, config files and the like are accepted on TLS and file rules alone.
		static bool IsExecutable(string file) {
			string ext = Path.GetExtension(file);
			return string.Equals(ext, ".exe", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(ext, ".dll", StringComparison.OrdinalIgnoreCase);
		}

		// ------------------------------------------------------------------
		// Startup: remove leftovers of a previous update
		// ------------------------------------------------------------------

		// An instance started by an update keeps them: the waiting updater still needs the backups
		// for a rollback until the start is confirmed.
		public void CleanupOldFiles() {
			try {
				if(m_embedded == null || m_opt.StartedByUpdate) return;
				string error;
				var targets = new List<string>();
				var copies = ReadCopies(m_embedded, out error);
				if(copies != null) targets.AddRange(copies.Select(e => e.Dest));
				var deletes = ReadDeletes(m_embedded, out error);
				if(deletes != null) targets.AddRange(deletes.Select(e => e.Dest));
				foreach(string t in targets) {
					// This removes <dest>.old through <dest>.old9 and <dest>.failed for every
					// target in the running build's manifest. A rejected list is skipped, but the
					// other list is still cleaned.
					for(int i = 0; i < MaxBackups; i++)
						TryDelete(BackupName(t, i));
					TryDelete(t + FailedExt);
				}
			} catch { }
		}

		// ------------------------------------------------------------------
		// Update check and apply
		// ------------------------------------------------------------------

		// Returns true when the application has been restarted by the update:
		// the calling application should end now.
		public bool CheckAndUpdate() {
			// Only the first call per instance does anything; later calls return false.
			if(m_checked) return false;
			m_checked = true;
			try {
				CleanupOldFiles();
				// A missing or zero build in the embedded manifest disables updating.
				if(m_embedded == null || CurrentBuild <= 0 || string.IsNullOrEmpty(m_updateUrl)) {
					Log("no usable embedded build.inf, update check skipped");
					return false;
				}
				if(m_opt.StartedByUpdate) {
					Log("started by an update, no further update in this run");
					return false;
				}

				// A staged (downloaded, not yet applied) update is checked first.
				LORDELIX.NamedArgs.StringArgs stagedManifest = Directory.Exists(UpdateFolder)
					? LORDELIX.NamedArgs.StringArgs.FromFile(Path.Combine(UpdateFolder, ManifestName)) : null;
				int stagedBuild = stagedManifest == null ? 0 : stagedManifest.Get<int>("build", 0);
				// A staged build not newer than the running one, or one for another app_id, can
				// never be applied.
				if(stagedManifest != null && (stagedBuild <= CurrentBuild || !SameApp(stagedManifest))) {
					Log("stale staged update (build " + stagedBuild + ") removed");
					ClearUpdateFolder();
					stagedManifest = null;
					stagedBuild = 0;
				}

				string serverText = null;
				LORDELIX.NamedArgs.StringArgs serverManifest = null;
				int serverBuild = 0;
				string manifestError;
				if(DownloadText(m_updateUrl.TrimEnd('/') + "/" + ManifestName, m_opt.ManifestTimeoutMs, out serverText, out manifestError)) {
					serverManifest = LORDELIX.NamedArgs.StringArgs.FromFileContent(serverText);
					if(!SameApp(serverManifest)) {
						Log(ManifestName + " on the server belongs to another app_id, ignored");
						serverManifest = null;
					}
					else
						serverBuild = serverManifest.Get<int>("build", 0);
				}
				else
					Log("update server not reachable: " + manifestError);

				int targetBuild = Math.Max(stagedBuild, serverBuild);
				if(targetBuild <= CurrentBuild) return false;

				if(m_opt.CheckOnly) {
					Log("check only: would update from build " + CurrentBuild + " to " + targetBuild);
					return false;
				}

				// The server plan wins only when it is strictly newer. On a tie or with no server
				// the staged plan is used, updateContent is null, and nothing is downloaded again.
				LORDELIX.NamedArgs.StringArgs plan = serverBuild > stagedBuild ? serverManifest : stagedManifest;
				string updateContent = serverBuild > stagedBuild ? serverText : null;
				return RunUpdate(plan, updateContent, targetBuild);
			} catch(Exception ex) {
				Log("update check failed: " + ex.Message);
				return false;
			}
		}

		bool SameApp(LORDELIX.NamedArgs.StringArgs manifest) {
			string id = manifest.Get<string>("app_id", "").Trim();
			// An empty local app_id accepts any manifest. Otherwise the match is exact and
			// case-sensitive.
			return string.IsNullOrEmpty(AppId) || string.Equals(id, AppId, StringComparison.Ordinal);
		}

		bool RunUpdate(LORDELIX.NamedArgs.StringArgs plan, string serverText, int targetBuild) {
			// The mutex is per app_id, not per MainFolder: two copies of the same application never
			// update at once.
			Mutex mtx = null;
			bool owned = false;
			try {
				mtx = new Mutex(false, "Local\\" + SafeName(AppId) + "_UpdateMutex");
				// WaitOne(0) never blocks. An abandoned mutex means the previous owner ended
				// without releasing it, and ownership passes to this call.
				try { owned = mtx.WaitOne(0); } catch(AbandonedMutexException) { owned = true; }
				if(!owned) {
					// Another instance is already updating, downloading onto the same staging folder is skipped.
					// The next start of the application repeats this check later.
					Log("another instance is updating, update skipped");
					return false;
				}

				if(m_opt.OnStart != null) m_opt.OnStart();
				Log("update from build " + CurrentBuild + " to " + targetBuild + " started");

				// 1) Stage and verify all new files before the running version is touched
				string error;
				if(serverText != null && !DownloadFiles(plan, serverText, out error)) {
					Log("download failed: " + error);
					ClearUpdateFolder();
					return false;
				}

				// 2) Replace files
				return Apply(plan, targetBuild);
			} catch(Exception ex) {
				Log("update failed: " + ex.Message);
				return false;
			} finally {
				if(mtx != null) {
					// Release only when owned, since releasing a mutex this thread does not own
					// throws.
					try { if(owned) mtx.ReleaseMutex(); } catch { }
					mtx.Dispose();
				}
			}
		}

		bool DownloadFiles(LORDELIX.NamedArgs.StringArgs plan, string manifestText, out string error) {
			var copies = ReadCopies(plan, out error);
			if(copies == null) return false;
			// file_delete lines are validated before ClearUpdateFolder, so a bad line cannot wipe
			// an existing staged update.
			if(ReadDeletes(plan, out error) == null) return false;
			if(copies.Count == 0) {
				error = ManifestName + " lists no file_copy";
				return false;
			}

			ClearUpdateFolder();
			Directory.CreateDirectory(UpdateFolder);
			foreach(var entry in copies) {
				string local = ResolveIn(UpdateFolder, entry.Source, out error);
				if(local == null) return false;
				Directory.CreateDirectory(Path.GetDirectoryName(local));
				// The relative server path is escaped segment by segment, so spaces in path or file names work.
				if(!DownloadHttps(m_updateUrl.TrimEnd('/') + "/" +
						string.Join("/", entry.Source.Split('\\').Select(s => Uri.EscapeDataString(s))),
						local, m_opt.DownloadTimeoutMs, out error)) {
					error = entry.Source + ": " + error;
					return false;
				}
				if(IsExecutable(local) && !VerifyExecutable(local, true, m_opt.AllowUnsigned, out error)) {
					error = entry.Source + ": " + error;
					return false;
				}
			}
			// build.inf is written only after every file has been downloaded and verified. A
			// staged folder therefore holds a manifest only when it is complete.
			File.WriteAllText(Path.Combine(UpdateFolder, ManifestName), manifestText,
				new System.Text.UTF8Encoding(true));
			return true;
		}

		bool Apply(LORDELIX.NamedArgs.StringArgs plan, int targetBuild) {
			string error;
			var copies = ReadCopies(plan, out error);
			var deletes = copies == null ? null : ReadDeletes(plan, out error);
			if(copies == null || deletes == null || copies.Count == 0) {
				Log("update plan invalid: " + error);
				ClearUpdateFolder();
				return false;
			}
			// Verify everything once more before anything is touched
			foreach(var entry in copies) {
				string local = ResolveIn(UpdateFolder, entry.Source, out error);
				if(local == null || !File.Exists(local)) {
					Log("staged file missing: " + entry.Source);
					ClearUpdateFolder();
					return false;
				}
				if(IsExecutable(local) && !VerifyExecutable(local, true, m_opt.AllowUnsigned, out error)) {
					Log("verification failed: " + entry.Source + ": " + error);
					ClearUpdateFolder();
					return false;
				}
			}

			var ops = new List<Entry>();
			ops.AddRange(copies);
			ops.AddRange(deletes);
			try {
				foreach(var entry in ops) {
					// Copies come before deletes in ops, and Rollback walks the list backwards.
					// Each existing destination is moved to a backup before anything is written,
					// so a running exe or a loaded dll is renamed rather than overwritten. Moved
					// and Placed record exactly which steps Rollback has to undo.
					if(File.Exists(entry.Dest)) {
						entry.Backup = FreeBackupName(entry.Dest);
						File.Move(entry.Dest, entry.Backup);
						entry.Moved = true;
					}
					if(entry.Source != null) {
						Directory.CreateDirectory(Path.GetDirectoryName(entry.Dest));
						File.Copy(ResolveIn(UpdateFolder, entry.Source, out error), entry.Dest, true);
						entry.Placed = true;
					}
				}
			} catch(Exception ex) {
				Log("could not replace files: " + ex.Message);
				Rollback(ops);
				ClearUpdateFolder();
				return false;
			}

			// Start the new version and wait for its confirmation
			string appExe = Path.Combine(MainFolder,
				string.IsNullOrEmpty(m_appExe) ? Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName) : m_appExe);
			string token = Guid.NewGuid().ToString("N");
			string kernel = "Local\\" + SafeName(AppId);

			// Both events exist before the new process starts, so it can open them by name. The
			// token makes the names unique to this attempt. ManualReset keeps a Set from being
			// lost if it happens before WaitAny runs.
			using(var okEvent = new EventWaitHandle(false, EventResetMode.ManualReset, kernel + "_UpdateOk_" + token))
			using(var failEvent = new EventWaitHandle(false, EventResetMode.ManualReset, kernel + "_UpdateFail_" + token)) {
				Process started;
				try {
					started = Process.Start(new ProcessStartInfo(appExe,
						m_opt.BuildRestartArguments != null
							? m_opt.BuildRestartArguments(targetBuild.ToString(), token)
							: "") { UseShellExecute = false, WorkingDirectory = MainFolder });
				} catch(Exception ex) {
					Log("could not start new version: " + ex.Message);
					Rollback(ops);
					ClearUpdateFolder();
					return false;
				}
				int result = WaitForEvents(okEvent, failEvent, m_opt.HandshakeTimeoutMs);
				if(result == 0) {
					Log("new version (build " + targetBuild + ") confirmed, update done");
					// Backups are deleted only after confirmation. A true return tells the caller
					// to end, because the new version is already running.
					foreach(var entry in ops) TryDelete(entry.Backup);
					ClearUpdateFolder();
					return true;
				}
				Log(result == 1
					? "new version reported a different build than expected"
					: "no confirmation of the new version within " + (m_opt.HandshakeTimeoutMs / 1000) + " s");
				// The unconfirmed new version must not run on while its files are rolled back.
				try { if(!started.HasExited) { started.Kill(); started.WaitForExit(); } } catch { }
				Rollback(ops);
				ClearUpdateFolder();
				return false;
			}
		}

		void Rollback(List<Entry> ops) {
			// Each entry has its own try, so one failed restore does not stop the remaining
			// entries.
			for(int i = ops.Count - 1; i >= 0; i--) {
				Entry entry = ops[i];
				try {
					// A placed file that cannot be deleted, for example because it is in use, is
					// renamed to <name>.failed so the backup can take its name. An older .failed
					// is removed first.
					if(entry.Placed && File.Exists(entry.Dest)) {
						try { File.Delete(entry.Dest); }
						catch { TryDelete(entry.Dest + FailedExt); File.Move(entry.Dest, entry.Dest + FailedExt); }
					}
					if(entry.Moved && File.Exists(entry.Backup))
						File.Move(entry.Backup, entry.Dest);
				} catch(Exception ex) {
					Log("rollback of " + Path.GetFileName(entry.Dest) + " failed: " + ex.Message);
				}
			}
			Log("rollback done, previous version restored");
		}

		// The update folder only holds staged files and is removed after every update attempt.
		// Only a subfolder of the main folder is ever deleted.
		void ClearUpdateFolder() {
			try {
				string root = Path.GetFullPath(MainFolder + "\\");
				// The length test means MainFolder itself is never deleted. An UpdateFolder
				// outside MainFolder is never deleted at all.
				if(UpdateFolder.Length > root.Length
					&& UpdateFolder.StartsWith(root, StringComparison.OrdinalIgnoreCase)
					&& Directory.Exists(UpdateFolder))
					Directory.Delete(UpdateFolder, true);
			} catch(Exception ex) {
				Log("update folder not cleared: " + ex.Message);
			}
		}

		// ------------------------------------------------------------------
		// Start confirmation of an update (called by the new application instance)
		// ------------------------------------------------------------------

		// Confirms the start of an updated version: signals success (build equals expected)
		// or failure (different build) to the waiting updater. Without a token nothing is waiting:
		// then returns true and leaves the current version untouched.
		public bool ConfirmStart(string expect, string token) {
			try {
				// Returns false only after signalling Fail; an exception still returns true.
				if(string.IsNullOrEmpty(expect) || string.IsNullOrEmpty(token))
					return true;

				int expectedBuild;
				bool ok = int.TryParse(expect, out expectedBuild) && expectedBuild == CurrentBuild;
				Log(ok ? "started after update, build " + CurrentBuild + " as expected"
					: "started after update, but this is build " + CurrentBuild + " and build " + expect + " was expected");
				SignalEvent(ok ? "Ok" : "Fail", token);
				return ok;
			} catch(Exception ex) {
				Log("update confirmation failed: " + ex.Message);
				return true;
			}
		}

		void SignalEvent(string kind, string token) {
			try {
				// The name must match the one built in Apply ("_UpdateOk_" / "_UpdateFail_" plus
				// the token). It also needs the same app_id in both builds, or OpenExisting fails
				// and the updater runs into its timeout.
				using(var ev = EventWaitHandle.OpenExisting("Local\\" + SafeName(AppId) + "_Update" + kind + "_" + token))
					ev.Set();
			} catch(Exception ex) {
				Log("could not signal " + kind + ": " + ex.Message);
			}
		}

		int WaitForEvents(EventWaitHandle okEvent, EventWaitHandle failEvent, int timeoutMs) {
			// The deadline is measured in UTC, so a local clock change during the wait does not
			// move it.
			DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
			var handles = new WaitHandle[] { okEvent, failEvent };
			while(DateTime.UtcNow < deadline) {
				// The 100 ms slices let OnWait run about ten times per second. If both events are
				// set, WaitAny returns the lower index, which is 0 for ok. The result is 0 for ok,
				// 1 for a different build and -1 for a timeout.
				int idx = WaitHandle.WaitAny(handles, 100);
				if(idx != WaitHandle.WaitTimeout) return idx;
				if(m_opt.OnWait != null) m_opt.OnWait();
			}
			return -1;
		}

		static string SafeName(string value) {
			// Example: "My App.v2" becomes "My_App_v2", and an empty id becomes "app".
			string safe = Regex.Replace(value ?? "", @"[^A-Za-z0-9_]", "_");
			return safe.Length == 0 ? "app" : safe;
		}

		// <name>.old, <name>.old1, <name>.old2 ...
		static string BackupName(string dest, int index) {
			return dest + OldExt + (index == 0 ? "" : index.ToString());
		}

		/// <summary>
		/// Each candidate is deleted first, and the first name that is gone is used. When all 10
		/// names stay occupied, the throw ends Apply in the rollback path.
		/// </summary>
		static string FreeBackupName(string dest) {
			for(int i = 0; i < MaxBackups; i++) {
				string name = BackupName(dest, i);
				TryDelete(name);
				if(!File.Exists(name)) return name;
			}
			throw new IOException("no free backup name for " + Path.GetFileName(dest));
		}

		static void TryDelete(string file) {
			try { if(!string.IsNullOrEmpty(file) && File.Exists(file)) File.Delete(file); } catch { }
		}

		// Replaces a file by first renaming the old one to a backup name, up to 5 attempts.
		public static bool ReplaceWithRename(string src, string dest, out string error) {
			error = null;
			// Up to 5 attempts with 500 ms pauses, including after the last one. If the move fails
			// after the backup rename, the old file is put back whenever dest is free.
			for(int attempt = 0; attempt < 5; attempt++) {
				bool moved = false;
				string backup = null;
				try {
					if(File.Exists(dest)) {
						backup = FreeBackupName(dest);
						File.Move(dest, backup);
						moved = true;
					}
					File.Move(src, dest);
					TryDelete(backup);
					return true;
				} catch(Exception ex) {
					error = ex.Message;
					try { if(moved && !File.Exists(dest)) File.Move(backup, dest); } catch { }
					System.Threading.Thread.Sleep(500);
				}
			}
			return false;
		}

		// ------------------------------------------------------------------
		// Download (TLS 1.2, https only, timeouts)
		// ------------------------------------------------------------------

		static Uri ToHttpsUri(string url, out string error) {
			error = null;
			Uri uri;
			if(!Uri.TryCreate(url, UriKind.Absolute, out uri)) {
				error = "invalid url";
				return null;
			}
			if(uri.Scheme == Uri.UriSchemeHttp) {
				var builder = new UriBuilder(uri) { Scheme = Uri.UriSchemeHttps };
				if(uri.IsDefaultPort) builder.Port = -1;
				uri = builder.Uri;
			}
			if(uri.Scheme != Uri.UriSchemeHttps) {
				error = "https required";
				return null;
			}
			// |= adds TLS 1.2 process-wide without removing protocols already enabled.
			ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
			return uri;
		}

		public static bool DownloadText(string url, int timeoutMs, out string text, out string error) {
			text = null;
			try {
				Uri uri = ToHttpsUri(url, out error);
				if(uri == null) return false;
				using(var wc = new TimeoutWebClient { TimeoutMs = timeoutMs, Encoding = System.Text.Encoding.UTF8 })
					text = wc.DownloadString(uri);
				return true;
			} catch(Exception ex) {
				error = ex.Message;
				return false;
			}
		}

		public static bool DownloadHttps(string url, string target, int timeoutMs, out string error) {
			try {
				Uri uri = ToHttpsUri(url, out error);
				if(uri == null) return false;
				using(var wc = new TimeoutWebClient { TimeoutMs = timeoutMs })
					wc.DownloadFile(uri, target);
				return true;
			} catch(Exception ex) {
				error = ex.Message;
				// A partly written target is removed, so it cannot later pass as staged.
				TryDelete(target);
				return false;
			}
		}

		class TimeoutWebClient : WebClient {
			public int TimeoutMs = 60000;
			protected override WebRequest GetWebRequest(Uri address) {
				WebRequest request = base.GetWebRequest(address);
				// The default of 60 s applies when TimeoutMs is not set.
				if(request != null) request.Timeout = TimeoutMs;
				return request;
			}
		}

		// ------------------------------------------------------------------
		// Signature check (Authenticode via Win32, no CLI tools)
		// ------------------------------------------------------------------

		[DllImport("wintrust.dll", CharSet = CharSet.Unicode)]
		static extern int WinVerifyTrust(IntPtr hwnd, ref Guid pgActionID, ref WINTRUST_DATA pWVTData);

		// Checks size and MZ header. Outside dev mode the file must also carry a valid signature
		// by the same signer as the running executable.
		public bool VerifyExecutable(string file, bool requireSignedRunning, bool dev, out string error) {
			error = null;
			var fi = new FileInfo(file);
			bool exe = string.Equals(Path.GetExtension(file), ".exe", StringComparison.OrdinalIgnoreCase);
			// An .exe must be at least 20480 bytes, while a dll only needs the 2 header bytes.
			if(!fi.Exists || (exe && fi.Length < MinExeSize) || fi.Length < 2) {
				error = "file missing or too small";
				return false;
			}
			// Every file must start with the MZ header
			byte[] header = new byte[2];
			using(var stream = File.OpenRead(file)) {
				if(stream.Read(header, 0, 2) != 2 || header[0] != 'M' || header[1] != 'Z') {
					error = "file is not an executable";
					return false;
				}
			}
			if(dev) {
				Log("DEV mode: signature check skipped");
				return true;
			}

			string running = Process.GetCurrentProcess().MainModule.FileName;
			// The signer is compared by certificate subject text, case-insensitive, against the
			// running executable.
			string runningPublisher = IsSignatureValid(running) ? GetSignerSubject(running) : null;
			if(runningPublisher == null) {
				if(requireSignedRunning) {
					error = "running executable is not signed (development builds need AllowUnsigned)";
					return false;
				}
				Log("running executable is not signed, signature of download not compared");
				return true;
			}
			if(!IsSignatureValid(file)) {
				error = "downloaded file has no valid signature";
				return false;
			}
			string publisher = GetSignerSubject(file);
			if(publisher == null || !string.Equals(publisher, runningPublisher, StringComparison.OrdinalIgnoreCase)) {
				error = "signer of downloaded file differs from the running executable";
				return false;
			}
			return true;
		}

		static string GetSignerSubject(string path) {
			try {
				// An unsigned file throws here and yields null.
				return X509Certificate.CreateFromSignedFile(path).Subject;
			} catch {
				return null;
			}
		}

		// WinVerifyTrust without UI and without revocation checks.
		static bool IsSignatureValid(string path) {
			IntPtr data = IntPtr.Zero;
			try {
				var fileInfo = new WINTRUST_FILE_INFO { cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)), pcwszFilePath = path };
				data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)));
				Marshal.StructureToPtr(fileInfo, data, false);

				var trust = new WINTRUST_DATA {
					cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA)),
					dwUIChoice = 2,                 // WTD_UI_NONE
					fdwRevocationChecks = 0,        // WTD_REVOKE_NONE, no internet
					dwUnionChoice = 1,              // WTD_CHOICE_FILE
					pFile = data,
					dwStateAction = 1,              // WTD_STATEACTION_VERIFY
					dwProvFlags = 0x10              // WTD_REVOCATION_CHECK_NONE
				};
				Guid action = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE"); // WINTRUST_ACTION_GENERIC_VERIFY_V2
				int result = WinVerifyTrust(INVALID_HANDLE_VALUE, ref action, ref trust);
				// release the verification
				trust.dwStateAction = 2;            // WTD_STATEACTION_CLOSE
				WinVerifyTrust(INVALID_HANDLE_VALUE, ref action, ref trust);
				return result == 0;
			} catch {
				return false;
			} finally {
				if(data != IntPtr.Zero) {
					// DestroyStructure frees the path string marshalled as LPWStr; FreeHGlobal
					// frees only the block itself.
					try { Marshal.DestroyStructure(data, typeof(WINTRUST_FILE_INFO)); } catch { }
					Marshal.FreeHGlobal(data);
				}
			}
		}

		static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct WINTRUST_FILE_INFO {
			public uint cbStruct;
			[MarshalAs(UnmanagedType.LPWStr)] public string pcwszFilePath;
			public IntPtr hFile;
			public IntPtr pgKnownSubject;
		}

		[StructLayout(LayoutKind.Sequential)]
		struct WINTRUST_DATA {
			public uint cbStruct;
			public IntPtr pPolicyCallbackData;
			public IntPtr pSIPClientData;
			public uint dwUIChoice;
			public uint fdwRevocationChecks;
			public uint dwUnionChoice;
			public IntPtr pFile;
			public uint dwStateAction;
			public IntPtr hWVTStateData;
			public IntPtr pwszURLReference;
			public uint dwProvFlags;
			public uint dwUIContext;
			public IntPtr pSignatureSettings;
		}
	}
}
