/*
 * Installs the selected product into MetaTrader terminal folders as the wizard's final step.
 * CopyFilesCore checks the license and edition, makes sure no matching terminal is running, and
 * refreshes the STIM asset manager. It then runs CopySetupXMLFiles once for the common path, or
 * once per checked target. CopySetupXMLFiles walks ProductSetupXML, expands % macros through
 * ReplaceFilenameMacros, maps each entry to a disk path with CompleteTargetFilename, and copies or
 * deletes files while adding to an error counter passed by reference. IsMTProcessActive,
 * KillMTProcess and RestoreClosedApps detect, close and restart terminals of the current session,
 * narrowed to the caller's terminal folder (found by ResolveCallerApplicationPath) when started
 * from a host.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using LORDELIX.Common;


namespace STIM
{
    public partial class frmMain : System.Windows.Forms.Form
    {
        /// <summary>
        /// Returns true only when every step finished without a counted error. It returns false
        /// when the license is unchecked, edition setup fails, a terminal or shared app is still
        /// running, or any copy, delete or record step failed. Along the way it sets
        /// ProductSetupXML, the progress bar, the install texts, and on some early exits m_index.
        /// </summary>
        private async Task<bool> CopyFilesCore()
        {
            // The license must be accepted before anything on disk is touched; the message text
            // comes from the setup resources.
            if (!this.license_accept.Checked)
            {
                MessageBox.Show(GetXML_Setup("Resource", "Err_NoLicense", ""), m_msgtitle);
                return false;
            }

            try
            {
                // Editions are prepared lazily on first use; if preparation fails, the method
                // stops here without a message of its own.
                if (m_producteditions == null && !PrepareProductEditions())
                    return false;

                // With no selection (index -1), a null edition id is passed to BuildInstallation.
                string selectedEditionId = this.lbProductEdition.SelectedIndex >= 0 ? m_producteditions.Editions[lbProductEdition.SelectedIndex].Id : null;
                // The ProductSetupXML built here is the plan every later step reads, including the
                // progress maximum and the element walk in CopySetupXMLFiles.
                this.ProductSetupXML = m_producteditions.BuildInstallation(selectedEditionId);
            }
            catch (STSPHP.EditionSetupException editionError)
            {
                // Edition failures are reported by their resource key and end the install before
                // any process check or file work.
                this.ShowEditionError(editionError.ResourceKey);
                return false;
            }

            // Repaints the form so the current page is shown before the long-running work that
            // follows on the UI thread.
            this.Refresh();
            int targets = 0;
            for (int index = 0; index < this.lbTargets.Items.Count; index++)
            {
                if (this.lbTargets.GetItemChecked(index))
                    targets++;
            }
            this.progressBar.Minimum = 0;
            this.progressBar.Value = 0;
            LORDELIX.CXMLElement xmlElementSetup = this.ProductSetupXML.GetFirstElement("response");
            // The maximum is the cntfiles attribute of the response element, counted for a single
            // pass. With several targets the bar reaches its end early, and CopySetupXMLFiles
            // stops advancing it.
            this.progressBar.Maximum = xmlElementSetup.Attribute("cntfiles").Int();

            int errors = 0;
            // First check: a running terminal makes VerifyMTProcessClosed switch the wizard to the
            // close-apps page, and the install aborts before shared apps are asked to quit.
            if (!VerifyMTProcessClosed())
                return false;

            // Ask other STIM apps to be closed.
            var shutdownIssue = await UpdateTerminals.CloseSharedApplicationsAsync(AirExe, SEAAppExe);
            // A non-null result describes which shared application would not close; the wizard
            // returns to the target page instead of retrying.
            if (shutdownIssue != null)
            {
                ReportShutdownIssue(shutdownIssue, false);
                m_index = TARGET;
                return false;
            }

            // Re-scan after other STIM applications had a chance to quit.
            // Installation must never copy over files which are currently loaded by MetaTrader.
            if (!VerifyMTProcessClosed())
                return false;

            // The timestamp marks the start of this run in STIM_Log.txt, which AddProtocol appends
            // to across runs.
            AddProtocol("Installation: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            // Download STIM (Asset manager)
            if (!DownloadSTIM(false))
                errors++;

            // Platform "MT" installs once into the common data path, with no per-target loop, no
            // test-folder mode and no SaveProductInstallation record.
            if (m_app_platformname == "MT")
            {
                var targetfolder = this.m_mtcommonpath;
                AddProtocol("Installing product ...");
                // Copy all other files
                this.CopySetupXMLFiles(targetfolder, ref errors, false);
            }
            else
            {
                // targets is reset here and now counts only the targets actually processed,
                // numbering the "Target #n" log lines from 1.
                targets = 0;
                for (int index = 0; index < this.lbTargets.Items.Count; index++)
                {
                    if (this.lbTargets.GetItemChecked(index))
                    {
                        // Snapshot of the shared error counter; comparing against it after the
                        // copy tells whether this target alone added errors.
                        int sumerrors = errors;
                        var targetfolder = lbTargets.Items[index].ToString() + "\\";
                        // m_target 4 selects MQL4; any other value selects MQL5.
                        var mqlfolder = this.m_target == 4 ? "/MQL4" : "/MQL5";

                        mqlfolder = Commons.SafePath(targetfolder, mqlfolder);

                        // Test if Platform is installed
                        if (!File.Exists(Commons.SafePath(mqlfolder, "include/object.mqh")))
                        {
                            // Try to install the folder structure
                            // Continue copy to not slow down the solution.

                            try
                            {
                                // CreateDirectory also creates missing parent folders and does
                                // nothing if the folder already exists.
                                Directory.CreateDirectory(mqlfolder);
                                AddProtocol("Directory structure created in " + targetfolder);
                                // Empty the object.mqh file to be sure some will be installed
                                try
                                {
                                    // Only in developer mode (m_caller_vendor_dev set) are a
                                    // _Common_Test folder and an empty object.mqh created;
                                    // failures there are ignored.
                                    if (this.m_caller_vendor_dev != null)
                                    {
                                        Directory.CreateDirectory(Commons.SafePath(targetfolder, "_Common_Test"));
                                        Directory.CreateDirectory(Commons.SafePath(mqlfolder, "include"));
                                        File.Create(Commons.SafePath(mqlfolder, "include/object.mqh")).Close();
                                    }
                                }
                                catch { }
                            }
                            catch
                            {
                                // The target is still handed to CopySetupXMLFiles below, so its
                                // own errors add to this one and no installation record is saved
                                // for it.
                                AddProtocol("Creating directory structure could not be created in " + targetfolder);
                                AddProtocol("Target cannot be used!");
                                errors++;
                            }
                        }

                        bool istestfolder = false;
                        // The _Common_Test folder switches %common to a folder-relative test
                        // location in ReplaceFilenameMacros; outside developer mode the folder is
                        // never checked.
                        if (m_caller_vendor_dev != null)
                        {
                            // Test if Platform is installed
                            istestfolder = Directory.Exists(Commons.SafePath(targetfolder, "_Common_Test"));
                        }

                        targets++;
                        AddProtocol("Target #" + targets.ToString() + " -> " + targetfolder);

                        // Copy all other files
                        this.CopySetupXMLFiles(targetfolder, ref errors, istestfolder);


                        // The installation record is saved only when this target added no errors;
                        // a failure to save counts one more error and logs the RecordFailed text.
                        if (errors == sumerrors)
                        {
                            try
                            {
                                this.SaveProductInstallation(targetfolder);
                            }
                            catch (Exception)
                            {
                                errors++;
                                AddProtocol(UpdateText("RecordFailed"));
                            }
                        }

                        // A blank protocol line separates consecutive targets.
                        AddProtocol("");
                    }
                }
            }

            bool result = true;
            string strResult;
            // Any error anywhere, including a failed STIM download, reports Cancelled and shows
            // the copy error box; files already written are left in place.
            if (errors > 0)
            {
                strResult = GetXML_Setup("Resource", "Cancelled", "");
                MessageBox.Show(GetXML_Setup("Resource", "Err_Copy", ""), m_msgtitle);
                result = false;
            }
            else
            {
                strResult = GetXML_Setup("Resource", "Done", "");
                result = true;
            }

            AddProtocol(strResult);
            // The same result text goes to the log, the install page body and its subtitle.
            this.install_text.Text = strResult;
            this.install_subtitle.Text = strResult;

            return result;
        }

        //--------------------------------------------------
        private bool CopySetupXMLFiles(string targetfolder, ref int errors, bool istestfolder)
        {
            // Walks ProductSetupXML with its internal cursor: GetFirstElement positions at the
            // response element and each GetNextElement moves on, so no other walk over this
            // document may run inside the loop. Elements named sum are skipped, text elements are
            // logged as headings, file elements are acted on, and any other name is passed over.
            // Errors are added to the caller's counter; the return value is always true.
            LORDELIX.CXMLElement xelFiles = ProductSetupXML.GetFirstElement("response");
            while (xelFiles != null)
            {
                string strXMLElementName = xelFiles.Name();
                if (strXMLElementName == "sum")
                {
                    xelFiles = ProductSetupXML.GetNextElement();
                    continue;
                }
                else if (strXMLElementName == "text")
                {
                    AddProtocol("--- " + xelFiles.Attribute("text").Value() + "---");
                    xelFiles = ProductSetupXML.GetNextElement();
                    continue;
                }
                else if (strXMLElementName == "file")
                {
                    // A Value equal to Maximum passes this test, but the increment then throws
                    // ArgumentOutOfRangeException; that exception is swallowed, so the bar simply
                    // stays full on later targets.
                    if (progressBar.Value <= progressBar.Maximum)
                    {
                        try
                        {
                            progressBar.Value += 1;
                        }
                        catch { }
                    }
                    // A file element without a name attribute is only logged, with no file action.
                    if (xelFiles.Attribute("name") == null)
                        AddProtocol("--- " + xelFiles.Name() + " ----");
                    else
                    {
                        var filename = xelFiles.Attribute("name").Value();
                        string targetfilename = xelFiles.Attribute("name2").Value();
                        var actionname = xelFiles.Attribute("action").Value();
                        var sourcefolder = xelFiles.Attribute("source").Value();
                        var targetsubdir = xelFiles.Attribute("target").Value();
                        // The name is expanded as a source name (istargetfilename false), so
                        // target-only macros such as %profiles or %common stay as written. name2
                        // and the target folder get the full set below.
                        filename = ReplaceFilenameMacros(filename, false, istestfolder);

                        if (Commons.IsEmpty(targetsubdir))
                        {
                            // An empty target attribute falls back to the StimTarget of the vendor
                            // selected by m_app_vendorindex.
                            targetsubdir = STSPHP.STIMSystem.Vendor[this.m_app_vendorindex].StimTarget;
                        }
                        targetsubdir = Commons.RemoveLeadSlash(targetsubdir, "/");
                        targetsubdir = Commons.AddEndSlash(targetsubdir, "/");
                        // Without name2, the file keeps its source name on disk. With it, a name
                        // "a.%ex" and name2 "b.%ex" on target 4 copy a.ex4 to b.ex4, logged as
                        // "a.ex4 -> b.ex4".
                        if (targetfilename != null && targetfilename != "")
                            targetfilename = ReplaceFilenameMacros(targetfilename, true, istestfolder);
                        else
                            targetfilename = filename;


                        sourcefolder = ReplaceFilenameMacros(sourcefolder, false, istestfolder);
                        targetsubdir = ReplaceFilenameMacros(targetsubdir, true, istestfolder);

                        // subpart is the full destination path; for a delete entry with an empty
                        // name it is the folder itself.
                        var subpart = CompleteTargetFilename(targetfolder, targetsubdir, targetfilename);

                        // Any % left after expansion means an unknown macro; the entry is counted
                        // as an error and skipped rather than written to a literal path.
                        if (sourcefolder.IndexOf("%") >= 0)
                        {
                            errors++;
                            AddProtocol("Undefined source: " + sourcefolder);
                        }
                        else if (subpart.IndexOf("%") >= 0)
                        {
                            errors++;
                            AddProtocol("Undefined target: " + targetsubdir);
                        }
                        else if (subpart == null || sourcefolder == null)
                        {
                        }
                        else if (actionname == "copy" || actionname == "copy_absent")
                        {

                            // copy always overwrites; copy_absent writes only when the destination
                            // is missing, leaving an existing file untouched and unlogged.
                            if (System.IO.File.Exists(subpart) && actionname != "copy")
                            {
                                //------------------------------
                                // File exists
                                // copy_absent means, the file should be already installed by the app, but as fallback the file is taken from a later version

                            }
                            else
                            {
                                // Developer mode logs the full source and destination; normal mode
                                // logs only the names, showing a rename as "old -> new".
                                if (m_caller_vendor_dev != null)
                                {
                                    AddProtocol(actionname + " :" + sourcefolder + " -> " + subpart + ")");
                                }
                                else
                                {
                                    if (filename != targetfilename)
                                        AddProtocol(filename + " -> " + targetfilename);
                                    else
                                        AddProtocol(filename);
                                }

                                bool success = false;
                                // Up to five attempts, with a 500 ms pause after each of the first
                                // four failures. A failure to create the destination folder ends
                                // the retries at once, and the file then counts as an error below.
                                for (int attempt = 0; attempt < 5; attempt++)
                                {
                                    // In debug mode (m_caller_debug) nothing is created or
                                    // downloaded and the first attempt counts as success, so the
                                    // plan can be traced without touching the disk.
                                    if (!m_caller_debug)
                                    {
                                        try
                                        {
                                            var targetDirectory = Path.GetDirectoryName(subpart);
                                            if (!string.IsNullOrEmpty(targetDirectory))
                                                Directory.CreateDirectory(targetDirectory);
                                        }
                                        catch (IOException)
                                        {
                                            AddProtocol("Target directory could not be created: " + filename);
                                            break;
                                        }
                                        catch (UnauthorizedAccessException)
                                        {
                                            AddProtocol("Access denied creating target directory: " + filename);
                                            break;
                                        }
                                    }

                                    // DownloadProductFile fetches the source into subpart; a false
                                    // result leads to the next attempt.
                                    success = m_caller_debug || DownloadProductFile(sourcefolder, subpart);
                                    if (success)
                                        break;
                                    if (attempt < 4)
                                    {
                                        AddProtocol("Retrying file download: " + filename);
                                        System.Threading.Thread.Sleep(500);
                                    }
                                }

                                // Exactly one error per file after all attempts have failed,
                                // logging both source and destination.
                                if (!m_caller_debug && !success)
                                {
                                    errors++;
                                    AddProtocol(GetXML_Setup("Resource", "Error", "") + " (File not found or write access error) - " + sourcefolder + " / " + subpart);
                                }
                            }
                        }
                        else if (actionname == "delete")
                        {
                            // An empty name turns delete into a folder delete, applied only when
                            // targetsubdir has a slash after its first character; a folder that
                            // does not exist is not an error.
                            if (filename == null || filename == "")
                            {
                                // Maybe a folder

                                if (targetsubdir.IndexOf("/") > 0)
                                {
                                    subpart = Commons.SafePath(subpart);
                                    if (this.m_caller_vendor_dev != null)
                                    {
                                        AddProtocol(actionname + " (directory): " + subpart);
                                    }
                                    if (System.IO.Directory.Exists(subpart))
                                    {
                                        // Delete all files first
                                        var files = Commons.GetDirectoryFiles(subpart, null);

                                        // Each listed entry except "." and ".." is deleted and
                                        // logged separately; every failure adds one error, but the
                                        // loop continues.
                                        for (int i = 0; i < files.Length; i++)
                                        {
                                            if (files[i] != "." && files[i] != "..")
                                            {
                                                if (this.m_caller_debug || this.DeleteFile(files[i]))
                                                {
                                                    AddProtocol(Commons.GetFileName(files[i], Commons.FileName.Name) + " - " + GetXML_Setup("Resource", "deleted", ""));
                                                }
                                                else
                                                {
                                                    errors++;
                                                    AddProtocol(GetXML_Setup("Resource", "Error", "") + " " + subpart + " - could not be deleted");
                                                }
                                            }
                                        }
                                        // Delete the folder itselg
                                        try
                                        {
                                            // Directory.Delete without the recursive flag throws
                                            // if anything remains, such as a subfolder, and that
                                            // counts as one error. In debug mode the deletion is
                                            // only logged.
                                            if (!this.m_caller_debug) System.IO.Directory.Delete(subpart);
                                            AddProtocol(subpart + " - deleted");
                                        }
                                        catch
                                        {
                                            errors++;
                                            AddProtocol(GetXML_Setup("Resource", "Error", "") + " " + subpart + " - could not be deleted");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A file that does not exist is skipped silently; only a failed
                                // delete of an existing file counts as an error.
                                if (System.IO.File.Exists(subpart))
                                {
                                    if (this.m_caller_vendor_dev != null)
                                    {
                                        AddProtocol(actionname + ": " + subpart);
                                    }
                                    if (m_caller_debug || this.DeleteFile(subpart))
                                    {
                                        AddProtocol(filename + " - " + GetXML_Setup("Resource", "deleted", ""));
                                    }
                                    else
                                    {
                                        errors++;
                                        AddProtocol(GetXML_Setup("Resource", "Error", "") + " " + subpart + " - could not be deleted");
                                    }
                                }
                            }
                        }
                    }
                }
                // Advances the shared cursor; every branch that did not continue early reaches
                // this line.
                xelFiles = ProductSetupXML.GetNextElement();
            }
            return true;
        }


        //--------------------------------------------------
        private bool DownloadSTIM(bool msgdialog)
        {
            // Places the STIM executable under Files\STMTx\STIM2 of the common data path via
            // STIMUpdate.InstallStimCopy. Returns false when the install reports an error: this is
            // logged to the update log and the protocol, with a message box only if msgdialog is
            // true. It also returns false on any thrown exception, which is not logged.
            bool result = false;
            try
            {
                AddProtocol("STIM");
                var path = this.m_mtcommonpath + "\\Files\\STMTx\\STIM2";
                CreateFolders(path);
                string updateError;
                if (!STIMUpdate.InstallStimCopy(STSPHP.STIMSystem.URL_App + "STIM.exe", path, out updateError))
                {
                    STIMUpdate.Log("STIM copy for hosts not installed: " + updateError);
                    if (msgdialog)
                        MessageBox.Show("Installation manager could not be updated! Please run the application from the website.");
                    AddProtocol(GetXML_Setup("Resource", "Error", "") + " (" + m_setupname + " could not be installed)");
                    return false;
                }
                result = true;
            }
            catch
            {
                return result;
            }
            return result;
        }
        //--------------------------------------------------



        private string ResolveCallerApplicationPath(string terminalapp)
        {
            // A caller window handle is tried first: the owning process must pass
            // ProcessScope.Matches and be named terminalapp, and its folder then becomes the
            // cached m_caller_resolvedapppath. The lookup runs on every call, so a live window
            // refreshes the cache before the cache is read below.
            if (m_caller_hwnd != 0)
            {
                try
                {
                    if (LORDELIX.WinDLL.WinDLL.GetWindowThreadProcessId(new IntPtr(m_caller_hwnd), out uint processId) != 0 && processId != 0)
                    {
                        using (var hostProcess = Process.GetProcessById(checked((int)processId)))
                        {
                            if (ProcessScope.Matches(hostProcess, true))
                            {
                                var filename = hostProcess.MainModule.FileName;
                                if (string.Equals(Path.GetFileName(filename), terminalapp, StringComparison.OrdinalIgnoreCase))
                                    return m_caller_resolvedapppath = Path.GetDirectoryName(filename);
                            }
                        }
                    }
                }
                catch (ArgumentException) { }
                catch (InvalidOperationException) { }
                catch (System.ComponentModel.Win32Exception) { }
            }
            // If the window lookup gave nothing, a folder found by an earlier call is reused.
            if (!string.IsNullOrEmpty(m_caller_resolvedapppath))
                return m_caller_resolvedapppath;

            // STIM still records the normalized HostData folder in origin.txt.
            // From that folder, Files/STMT4 or Files/STMT5 identifies the terminal.
            foreach (var candidate in new[] { m_caller_datapath, m_caller_apppath })
            {
                // The data path is tried before the app path. Candidates that normalize to empty
                // are skipped, and unreadable origin files fall through to the next candidate.
                var normalized = InstallationRecords.NormalizeDataPath(candidate, m_target);
                if (string.IsNullOrEmpty(normalized))
                    continue;
                try
                {
                    var originFile = Path.Combine(normalized, "origin.txt");
                    var folder = File.Exists(originFile) ? FindTerminalProgramFolder(File.ReadAllText(originFile), terminalapp) : null;
                    if (folder != null)
                        return m_caller_resolvedapppath = folder;
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }

            // Transitional fallback for launchers which still pass a terminal path.
            foreach (var candidate in new[] { m_caller_apppath, m_caller_datapath })
            {
                // Last resort: the raw caller paths themselves, app path first. Returns null when
                // no candidate leads to terminalapp, which makes KillMTProcess return without
                // closing anything in host mode.
                var folder = FindTerminalProgramFolder(candidate, terminalapp);
                if (folder != null)
                    return m_caller_resolvedapppath = folder;
            }
            return null;
        }

        /// <summary>
        /// Accepts a rooted path either to the executable itself or to a folder containing it,
        /// after trimming spaces, tabs, line breaks, NULs and quotes. For example,
        /// "\"C:\\T\\terminal64.exe\"\r\n" gives "C:\\T" when that file exists. Relative paths,
        /// missing files and path errors all give null.
        /// </summary>
        private static string FindTerminalProgramFolder(string path, string terminalapp)
        {
            if (string.IsNullOrWhiteSpace(path))
                return null;
            try
            {
                var value = path.Trim(' ', '\t', '\r', '\n', '\0', '"');
                if (!Path.IsPathRooted(value))
                    return null;
                value = Path.GetFullPath(value);
                if (string.Equals(Path.GetFileName(value), terminalapp, StringComparison.OrdinalIgnoreCase) && File.Exists(value))
                    return Path.GetDirectoryName(value);
                if (File.Exists(Path.Combine(value, terminalapp)))
                    return value;
            }
            catch (ArgumentException) { }
            catch (NotSupportedException) { }
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
            return null;
        }

        /// <summary>
        /// Passes straight through when closing is not required for this platform or the edition
        /// process check is switched off. The bool? is compared with false, so only a definite "not
        /// running" passes; true and null (inspection failed) both move the wizard to the CLOSEAPPS
        /// page and return false.
        /// </summary>
        private bool VerifyMTProcessClosed()
        {
            if (!m_app_platform_close_install || m_skipeditionprocesscheck)
                return true;
            var mtrunning = IsMTProcessActive(true, true);
            if (mtrunning == false) //false or null
                return true;
            m_index = CLOSEAPPS;
            return false;
        }


        /// <summary>
        /// Checks if the terminal is active
        /// </summary>
        /// <param name="collect">true: The determined processes will be written into lbApps</param>
        private bool? IsMTProcessActive(bool collect = false, bool reportRunning = false)
        {
            // Returns true when a matching terminal runs, false when none does, and null when the
            // query failed or a path could not be verified (reported as InspectionFailed).
            // m_target 4 looks for terminal.exe; any other value looks for terminal64.exe.
            string exefilename = this.m_target == 4 ? "terminal.exe" : "terminal64.exe";

            Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            int count = 0;
            int? pid = null;

            var terminalname = m_target == 4 ? "MetaTrader 4" : "MetaTrader 5";

            if (collect)
            {
                this.lbApps.Items.Clear();
            }
            try
            {
                // In host mode the caller's terminal folder narrows the match; if it cannot be
                // resolved, any terminal of this session counts.
                string callerApplicationDirectory = this.IsStartedFromHost() ? ResolveCallerApplicationPath(exefilename) : null;

                // The query is limited to the terminal processes of the current session.
                string wmiQuery = "SELECT ProcessId, SessionId, ExecutablePath, Caption, Description, Name FROM Win32_Process WHERE Name='" +
                    exefilename + "' AND SessionId=" + ProcessScope.SessionId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // A non-rewindable enumerator returned immediately can be read only once; the 5
                // second timeout bounds a hanging WMI call, whose exception lands in the catch
                // below.
                var options = new EnumerationOptions { ReturnImmediately = true, Rewindable = false, Timeout = TimeSpan.FromSeconds(5) };

                using (var moSearch = new System.Management.ManagementObjectSearcher(wmiQuery))
                {
                    moSearch.Options = options;

                    foreach (System.Management.ManagementObject terminalProcess in moSearch.Get())
                    {
                        // Each ManagementObject is disposed after use; processes rejected by
                        // ProcessScope.Matches are skipped.
                        using (terminalProcess)
                        {
                            if (!ProcessScope.Matches(terminalProcess, true))
                            continue;

                        var spid = terminalProcess["ProcessID"].ToString();

                        var raw = terminalProcess["ExecutablePath"];
                        var p_filename = raw == null ? null : raw.ToString().ToLower();
                        if (string.IsNullOrWhiteSpace(p_filename) || !string.Equals(Path.GetFileName(p_filename), exefilename, StringComparison.OrdinalIgnoreCase))
                            throw new InvalidOperationException("Terminal path could not be verified.");
                        var descr = GetWmiString(terminalProcess, "Caption");
                        string displaytitle = null;
                        try { displaytitle = GetMainWindowTitle(Convert.ToInt32(spid)); } catch { }
                        var title = displaytitle ?? descr ?? exefilename;
                        // The window title wins over the WMI caption, and everything from the
                        // first colon on is cut, so "12345: Demo" is shown as "12345".
                        if (title.Contains(":")) title = title.Substring(0, title.IndexOf(":"));

                        if (p_filename != null && string.Equals(Path.GetFileName(p_filename), exefilename, StringComparison.OrdinalIgnoreCase))
                        {
                            // Host mode counts only the first terminal in the caller's folder,
                            // records its pid and stops.
                            if (IsStartedFromHost())
                            {
                                if (callerApplicationDirectory != null && !SamePath(Path.GetDirectoryName(p_filename), callerApplicationDirectory))
                                    continue;
                                count++;
                                if (int.TryParse(spid, out int parsedPid)) pid = parsedPid;
                                if (collect)
                                {
                                    this.lbApps.Items.Add(title + " (" + p_filename + ")");
                                }
                                break;
                            }
                            else
                            {
                                // Without a host, every terminal is counted and the first pid
                                // found is kept. With collect, each terminal is listed and the
                                // close-apps tab is shown; otherwise the loop stops after the
                                // first one.
                                count++;
                                if (pid == null && int.TryParse(spid, out int parsedPid)) pid = parsedPid;
                                if (collect)
                                {
                                    this.tabctrl.SelectedIndex = CLOSEAPPS;
                                    this.tabctrl.Update();

                                    this.lbApps.Items.Add(title + " (" + p_filename + ")");
                                    this.lbApps.Update();

                                }
                                else
                                    break;
                            }
                        }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The wait cursor is reset on both exits, here and after the loop.
                Cursor.Current = System.Windows.Forms.Cursors.Default;
                ReportShutdownIssue(new ShutdownIssue(terminalname, ShutdownFailure.InspectionFailed, null, ex), false);
                return null;
            }
            Cursor.Current = System.Windows.Forms.Cursors.Default;

            // Inspection failures are handled above. Only a definitive running result is reported.
            if (reportRunning && count > 0)
                ReportShutdownIssue(new ShutdownIssue(terminalname, ShutdownFailure.StillRunning, pid, null), false);

            // When reportRunning was set, a running terminal has just been reported as
            // StillRunning together with the pid kept above.
            return count > 0;
        }


        //--------------------------------------------------
        private string GetProcessFilename(Process process)
        {
            // MainModule can throw, for example when access is denied; the fallback asks WMI for
            // the same process id within the current session. Returns an empty string when neither
            // source yields a path.
            try
            {
                return process.MainModule.FileName;
            }
            catch
            {
                string wmiQuery = "SELECT ExecutablePath, ProcessID, SessionId FROM Win32_Process WHERE ProcessId = " +
                    process.Id.ToString(System.Globalization.CultureInfo.InvariantCulture) + " AND SessionId = " +
                    ProcessScope.SessionId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                using (var moSearch = new System.Management.ManagementObjectSearcher(wmiQuery))
                {
                    using (var moCollection = moSearch.Get())
                    {
                        foreach (System.Management.ManagementObject mo in moCollection)
                        {
                            using (mo)
                            {
                                if (!ProcessScope.Matches(mo, false))
                                continue;
                            object value = mo["ExecutablePath"];
                                if (value != null) return value.ToString();
                            }
                        }
                    }
                }
            }
            return "";
        }
        //--------------------------------------------------
        private void KillMTProcess()
        {
            // Sends a close request through CloseMainWindow to matching terminals and records, in
            // m_closedapps, the lowercased paths of those where the request was sent, each
            // followed by ";". In host mode nothing happens unless the caller folder resolves, and
            // only the first terminal whose title contains m_caller_account and whose folder
            // matches is targeted. Without a host, every matching terminal in scope is asked to
            // close.
            this.m_closedapps = "";
            string exefilename = this.m_target == 4 ? "terminal.exe" : "terminal64.exe";

            string callerApplicationDirectory = IsStartedFromHost() ? ResolveCallerApplicationPath(exefilename) : null;
            if (IsStartedFromHost() && callerApplicationDirectory == null)
                return;

            foreach (Process clsProcess in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exefilename)))
            {
                if (!ProcessScope.Matches(clsProcess, false))
                continue;
            if (this.IsStartedFromHost())
            {
                // The account check on the window title comes first, so the path lookup runs only
                // for candidate windows.
                if (clsProcess.MainWindowTitle.IndexOf(this.m_caller_account) >= 0)
                {
                    var filename = this.GetProcessFilename(clsProcess).ToLower();
                    if (!string.IsNullOrEmpty(filename) &&
                        SamePath(Path.GetDirectoryName(filename), callerApplicationDirectory) &&
                        string.Equals(Path.GetFileName(filename), exefilename, StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            if (clsProcess.CloseMainWindow())
                                this.m_closedapps = filename + ";";
                        }
                        catch { }
                        // Returns after the first match even if CloseMainWindow failed, so at most
                        // one terminal is closed in host mode.
                        return;
                    }
                }
            }
            else
            {
                var filename = this.GetProcessFilename(clsProcess).ToLower();
                if (filename != null && filename != "" &&
                    string.Equals(Path.GetFileName(filename), exefilename, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        if (clsProcess.CloseMainWindow())
                            this.m_closedapps = this.m_closedapps + filename + ";";
                    }
                    catch { }
                }
            }
            }
            return;
        }
        //--------------------------------------------------
        private void RestoreClosedApps()
        {
            // Runs only when the restart box is checked. Each path recorded by KillMTProcess is
            // started again, with failures ignored. m_closedapps is then set to null, so the same
            // apps are not restarted twice.
            if (this.close_restart.Checked && this.m_closedapps != null)
            {
                LORDELIX.NamedArgs.CArgs args = new LORDELIX.NamedArgs.CArgs(this.m_closedapps, ";");
                string filename = args.GetNext();
                while (filename != null)
                {
                    try
                    {
                        Process.Start(filename);
                    }
                    catch { }
                    filename = args.GetNext();
                }
                this.m_closedapps = null;
            }
        }
        //--------------------------------------------------
        private string ReplaceFilenameMacros(string str, bool istargetfilename, bool istestfolder)
        {
            // Expands setup macros by plain string replacement in a fixed order, with longer names
            // that share a prefix replaced first: %targetno before %target, %platformno before
            // %platform, %mql and %experts before %ex, %mql before %mq. Otherwise "%targetno"
            // would become the platform name followed by "no". An m_target other than 4 or 5
            // leaves the platform macros in place, which later shows up as an undefined source or
            // target.
            if (str == null)
                return null;
            str = str.Replace("%name", this.m_app_name);
            str = str.Replace("%pid", this.m_app_name);
            str = str.Replace("%version", this.m_app_version);
            str = str.Replace("%build", this.m_app_build);

            str = str.Replace("%targetno", this.m_platformno);
            str = str.Replace("%target", this.m_platformname);

            str = str.Replace("%platformno", this.m_platformno);
            str = str.Replace("%platform", this.m_platformname);

            if (this.m_target == 4)
            {
                str = str.Replace("%mql", "MQL4");
                str = str.Replace("%experts", "MQL4/Experts");
                str = str.Replace("%include", "MQL4/Include");
                str = str.Replace("%ex", "ex4");
                str = str.Replace("%mq", "mq4");
                str = str.Replace("%indicators", "MQL4/Indicators");
                str = str.Replace("%sea", "MQL4/Indicators/MivaDor");
            }
            else if (this.m_target == 5)
            {
                str = str.Replace("%mql", "MQL5");
                str = str.Replace("%experts", "MQL5/Experts");
                str = str.Replace("%include", "MQL5/Include");
                str = str.Replace("%ex", "ex5");
                str = str.Replace("%mq", "mq5");
                str = str.Replace("%indicators", "MQL5/Indicators");
                str = str.Replace("%sea", "MQL5/Indicators/MivaDor");
            }

            // Folder macros are expanded only for target names and folders. On target 5, profiles
            // and templates sit under MQL5; on target 4 they are relative to the terminal root.
            // %common becomes _Common_Test in a test folder, otherwise m_mtcommonpath, which
            // CompleteTargetFilename then treats as an absolute path when it contains ":\\".
            if (istargetfilename)
            {
                if (this.m_target == 5)
                {
                    str = str.Replace("%profiles", "MQL5/profiles");
                    str = str.Replace("%templates", "MQL5/profiles/templates");
                    str = str.Replace("%libraries", "MQL5/Libraries");
                    str = str.Replace("%scripts", "MQL5/Scripts");
                    str = str.Replace("%images", "MQL5/Images");
                    str = str.Replace("%files", "MQL5/Files");
                    str = str.Replace("%tester", "/tester");
                    str = str.Replace("%logs", "/logs");
                    str = str.Replace("%config", "/config");
                    str = str.Replace("%history", "/history");
                    if (istestfolder)
                        str = str.Replace("%common", "_Common_Test");
                    else
                        str = str.Replace("%common", this.m_mtcommonpath);
                }
                else
                {
                    str = str.Replace("%profiles", "/profiles");
                    str = str.Replace("%templates", "/templates");

                    str = str.Replace("%libraries", "MQL4/Libraries");
                    str = str.Replace("%scripts", "MQL4/Scripts");
                    str = str.Replace("%images", "MQL4/Images");
                    str = str.Replace("%files", "MQL4/Files");
                    str = str.Replace("%tester", "/tester");
                    str = str.Replace("%logs", "/logs");
                    str = str.Replace("%config", "/config");
                    str = str.Replace("%history", "/history");
                    if (istestfolder)
                        str = str.Replace("%common", "_Common_Test");
                    else
                        str = str.Replace("%common", this.m_mtcommonpath);
                }
            }

            return str;
        }
        //--------------------------------------------------
        private string CompleteTargetFilename(string targetfolder, string targetsubdir, string filename)
        {
            // Builds the destination path. %desktop maps to the user's desktop, and %common is cut
            // back to the Terminal folder plus Common. A subfolder that starts with the target
            // folder or contains ":\\" is used as an absolute path; anything else is joined under
            // the target folder. Returns null when %common has no "Terminal" after its first
            // character.
            targetfolder = Commons.SafePath(targetfolder);

            // Is it a target folder on the desktop?
            if (targetsubdir.IndexOf("%desktop") >= 0)
            {
                targetsubdir = targetsubdir.Replace("%desktop", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                return Commons.SafePath(targetsubdir, filename);
            }

            // Is it a common folder
            if (targetsubdir.IndexOf("%common") >= 0)
            {
                var pos = targetsubdir.IndexOf("Terminal");
                if (pos > 0)
                {
                    // For example, "X:\\Data\\Terminal\\%common" with file "a.txt" gives
                    // "X:\\Data\\Terminal\\Common\\a.txt"; the name is appended directly, not
                    // through SafePath.
                    targetsubdir = targetsubdir.Substring(0, pos) + "Terminal\\Common\\" + filename;
                    return targetsubdir;
                }
                return null;
            }

            // For example, target "D:\\T" and subfolder "MQL5/Experts/" are joined by
            // Commons.SafePath, while a subfolder such as "C:\\Common\\Files/" is used as it
            // stands.
            if (targetsubdir.IndexOf(targetfolder) == 0 || targetsubdir.Contains(":\\"))
            {
                // Installation in a absolute path
                return Commons.SafePath(targetsubdir, filename);
            }
            return Commons.SafePath(targetfolder, targetsubdir, filename);
        }

        /// <summary>
        /// Each message goes to lbFiles, which scrolls to it by selecting the last row, and is
        /// appended as one UTF-8 line to STIM_Log.txt in Program.LogDirectory. IO and access errors
        /// on the file add a note to the list instead of propagating, so they do not abort an
        /// install step.
        /// </summary>
        private void AddProtocol(string value)
        {
            this.lbFiles.Items.Add(value);
            this.lbFiles.SelectedIndex = this.lbFiles.Items.Count - 1;
            try
            {
                File.AppendAllText(Path.Combine(Program.LogDirectory, "STIM_Log.txt"), value + Environment.NewLine, Encoding.UTF8);
            }
            catch (IOException)
            {
                this.lbFiles.Items.Add("STIM_Log.txt could not be written.");
                this.lbFiles.SelectedIndex = this.lbFiles.Items.Count - 1;
            }
            catch (UnauthorizedAccessException)
            {
                this.lbFiles.Items.Add("Access denied writing STIM_Log.txt.");
                this.lbFiles.SelectedIndex = this.lbFiles.Items.Count - 1;
            }
        }

        /// <summary>
        /// Paths containing %desktop are left alone. Others have doubled backslashes collapsed and
        /// forward slashes turned into backslashes. Creation errors are ignored, so a caller only
        /// notices a failure when writing into the folder.
        /// </summary>
        private void CreateFolders(string path)
        {
            if (path.IndexOf("%desktop") >= 0) return;

            path = path.Replace("\\\\", "\\");
            path = path.Replace("/", "\\");
            try
            {
                System.IO.Directory.CreateDirectory(path);
            }
            catch { }
        }

        //--------------------------------------------------
        private bool DeleteFile(string filename)
        {
            // Any exception, such as access denied or a locked file, becomes false. File.Delete
            // does not throw for a missing file in an existing folder, so that case returns true.
            try
            {
                System.IO.File.Delete(filename);
                return true;
            }
            catch
            {
                return false;
            }
        }
        //-----------------------------------
        private void welcome_title_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Changing the language selection reloads every wizard text through SetLanguage.
        /// </summary>
        private void cmbLang_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetLanguage();
        }

        private void SetLanguage()
        {
            // No selection falls back to "EN"; the code is lowercased and stored in m_lang before
            // any text is fetched.
            int index = this.cmbLang.SelectedIndex;
            string lang = "EN";
            if (index >= 0) lang = this.cmbLang.Items[index].ToString();
            lang = lang.ToLower();
            this.m_lang = lang;

            // The edition and family-update pages are translated first, then the remaining wizard
            // pages below.
            TranslateProductEditionPage();
            TranslateFamilyUpdatePage();

            this.welcome_title.Text = GetXML_Setup("Welcome", "Title");
            if (this.m_caller_vendor_dev == null)
            {
                this.welcome_subtitle.Text = GetXML_Setup("Welcome", "Subtitle");
            }
            else
            {
                this.welcome_subtitle.Text = "Developer mode. Vendor: " + this.m_caller_vendor_dev.ToUpper();
            }
            this.welcome_text.Text = GetXML_Setup("Welcome", "Text");
            this.welcome_visit.Text = GetXML_Setup("Welcome", "VisitText");
            this.welcome_visit.Tag = GetXML_Setup("Welcome", "VisitURL");
            // In host mode the welcome body text is hidden.
            if (this.IsStartedFromHost())
            {
                this.welcome_text.Visible = false;
            }

            this.lblHost.Text = GetXML_Setup("Welcome", "Host");
            this.mlicense_title.Text = GetXML_Setup("License", "Title");
            this.mlicense_subtitle.Text = GetXML_Setup("License", "Subtitle");
            this.mlicense_accept.Text = GetXML_Setup("License", "Accept");
            LoadGeneralEula();

            this.app_title.Text = GetXML_Setup("App", "Title");
            this.app_subtitle.Text = GetXML_Setup("App", "Subtitle");
            this.app_vendor.Text = GetXML_Setup("App", "Vendor");
            this.linkPurchase.Text = GetXML_Setup("App", "Purchase") + " >";

            // Host mode uses the P variants of the close-page texts and hides lbApps; stand-alone
            // mode shows the list of running terminals that IsMTProcessActive fills.
            if (this.IsStartedFromHost())
            {
                this.close_title.Text = GetXML_Setup("CloseProcess", "Title");
                this.close_subtitle.Text = GetXML_Setup("CloseProcess", "SubtitleP");
                this.close_restart.Text = GetXML_Setup("CloseProcess", "RestartP");
                this.lbApps.Visible = false;
            }
            else
            {
                this.close_title.Text = GetXML_Setup("CloseProcess", "Title");
                this.close_subtitle.Text = GetXML_Setup("CloseProcess", "Subtitle");
                this.close_restart.Text = GetXML_Setup("CloseProcess", "Restart");
                this.lbApps.Visible = true;
            }

            // The host debug suffix takes precedence over the beta suffix; the current build
            // number is appended afterwards in every case.
            if (this.m_caller_debug)
            {
                this.Text = this.m_msgtitle + " (host debug)";
            }
            else if (m_installtype == InstallType.Beta)
                this.Text = this.m_msgtitle + " (Beta Versions)";
            else
                this.Text = this.m_msgtitle;

            if (!string.IsNullOrEmpty(STIMUpdate.CurrentBuildNumber.ToString()))
                this.Text += " (" + STIMUpdate.CurrentBuildNumber.ToString() + ")";
        }

        private void cmbHost_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void label4_Click(object sender, EventArgs e)
        {

        }
    }
}
