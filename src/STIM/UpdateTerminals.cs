/*
 * Closes processes by image name through their main window, waits for each to exit, and remembers
 * the closed executables so Restart can launch them again. Only processes in the session that
 * ProcessScope reports are touched. A close stops at the first process that cannot be inspected,
 * asked or awaited, and reports it as a ShutdownIssue. The static shared-application close records
 * nothing, so it has no matching restart.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace STIM
{
    /// <summary>
    /// Closes the running terminals and STIM's shared applications before an update and
    /// restarts the closed ones afterwards. Each close waits up to 30 s.
    /// </summary>
    internal sealed class UpdateTerminals
    {
        private const int CloseTimeoutMs = 30000;
        /// <summary>
        /// Holds the full paths of the closed programs in close order. CloseAllAsync fills it and
        /// Restart empties it.
        /// </summary>
        private readonly List<string> m_closed = new List<string>();

        /// <summary>The programs that could not be restarted, empty when all were.</summary>
        public string Error { get; private set; }

        public async Task<ShutdownIssue> CloseAllAsync(string airExe, bool includeAir, string seaAppExe)
        {
            // Both terminal images are closed wherever they were started from, because no path is
            // given to match.
            foreach (string terminal in new[] { "terminal.exe", "terminal64.exe" })
            {
                ShutdownIssue issue = await CloseAsync(terminal, null, m_closed);
                if (issue != null) return issue;
            }
            if (includeAir)
            {
                ShutdownIssue issue = await CloseAsync(Path.GetFileName(airExe), airExe, m_closed);
                if (issue != null) return issue;
            }
            return await CloseAsync(Path.GetFileName(seaAppExe), seaAppExe, m_closed);
        }

        public static async Task<ShutdownIssue> CloseSharedApplicationsAsync(string airExe, string seaAppExe)
        {
            ShutdownIssue issue = await CloseAsync(Path.GetFileName(airExe), airExe, null);
            return issue ?? await CloseAsync(Path.GetFileName(seaAppExe), seaAppExe, null);
        }

        /// <summary>Starts the closed programs again; confirm, when given, is asked for each.</summary>
        public void Restart(Func<string, bool> confirm)
        {
            Error = null;
            foreach (string executable in m_closed)
            {
                // A program that confirm declines is skipped, and the Clear below still drops it,
                // so it is not offered again.
                if (confirm != null && !confirm(executable)) continue;
                try { Process.Start(executable); }
                catch (Exception) { Error = (Error == null ? "" : Error + "; ") + executable; }
            }
            m_closed.Clear();
        }

        private static async Task<ShutdownIssue> CloseAsync(string exeName, string exePath, List<string> closed)
        {
            Process[] processes;
            // GetProcessesByName expects the name without its extension, so terminal64.exe becomes
            // terminal64.
            try { processes = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exeName)); }
            catch (Exception ex) { return new ShutdownIssue(exeName, ShutdownFailure.InspectionFailed, null, ex); }
            foreach (Process process in processes)
            {
                using (process)
                {
                    if (process.SessionId != ProcessScope.ReadSessionId()) continue;
                    string file;
                    try { file = process.MainModule.FileName; }
                    catch (Exception ex) { return new ShutdownIssue(exeName, ShutdownFailure.InspectionFailed, process.Id, ex); }
                    // When a path is given, only the process started from that exact file is
                    // closed. The comparison ignores case.
                    if (exePath != null && !string.Equals(file, exePath, StringComparison.OrdinalIgnoreCase)) continue;
                    if (!process.CloseMainWindow())
                        return new ShutdownIssue(exeName, ShutdownFailure.RequestFailed, process.Id);
                    // The wait runs on the thread pool, so the awaiting caller is not blocked for
                    // up to 30 s.
                    if (!await Task.Run(() => process.WaitForExit(CloseTimeoutMs)))
                        return new ShutdownIssue(exeName, ShutdownFailure.Timeout, process.Id);
                    // A process is recorded only after it has exited, so a timeout leaves it off
                    // the restart list.
                    if (closed != null) closed.Add(file);
                }
            }
            return null;
        }
    }
}
