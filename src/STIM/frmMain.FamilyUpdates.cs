/*
 * Plans and runs updates for a whole product family. Each product's setup response becomes a list
 * of file actions, and every target path is checked to lie under an allowed root. Air files from
 * several products are merged into one job that runs only when the published build is newer than
 * the installed one. RunFamilyUpdates holds a named mutex, closes the running terminals, installs
 * each job's files, writes catalog records and restarts the terminals. The form-wide product
 * fields, the job list and the lock are shared with the rest of the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace STIM
{
    public partial class frmMain
    {
        /// <summary>
        /// Resolves one product's first edition (or none) and keeps only the files under the Air
        /// executable's folder. They are merged into airPlans, keyed by target path. A product that
        /// adds at least one such file is recorded in m_airlicenseproducts.
        /// </summary>
        private void CollectAirFromSetup(UpdateCatalogProduct product, int platform, string dataPath,
            Dictionary<string, List<FamilyUpdateFile>> airPlans)
        {
            string edition = product.Setup.Editions.Count == 0 ? null : product.Setup.Editions[0].Id;
            var files = ResolveUpdateFiles(product, platform, dataPath, product.Setup.BuildInstallation(edition))
                .Where(f => Within(f.Target, System.IO.Path.GetDirectoryName(AirExe))).ToList();
            foreach (var file in files)
            {
                // MergeAirFile throws if another product planned this target with a different
                // source or action. Otherwise the entry collapses to this single file.
                airPlans[file.Target] = MergeAirFile(airPlans, file);
            }

            if (files.Count > 0)
            {
                m_airlicenseproducts.Add(product);
            }
        }

        /// <summary>
        /// Tries a session-local named mutex without waiting and returns false at once if another
        /// holder has it. On success the mutex stays owned in m_updatelock until RunFamilyUpdates
        /// releases and disposes it in its finally block.
        /// </summary>
        private bool AcquireInstallationLock()
        {
            var mutex = new System.Threading.Mutex(false, "Local\\StereoTraderSTIMInstallation");
            bool acquired;
            try
            {
                acquired = mutex.WaitOne(0);
            }
            catch (System.Threading.AbandonedMutexException)
            {
                acquired = true;
            }

            if (!acquired)
            {
                // The handle is disposed only when not owned, so a failed attempt leaves no handle
                // open.
                mutex.Dispose();
                return false;
            }

            m_updatelock = mutex;
            return true;
        }

        /// <summary>
        /// Writes a timestamped protocol line, then shows a localized message box for the blocked
        /// shutdown. A text from the setup XML under "Shutdown" plus the failure name overrides the
        /// built-in default. {0} is filled with the application and optional PID. For example,
        /// "app.exe" with PID 1234 gives "app.exe (PID 1234)".
        /// </summary>
        private void ReportShutdownIssue(ShutdownIssue issue, bool familyUpdate = false)
        {
            string operation = familyUpdate ? "Family update" : "Installation";
            string processText = issue.ProcessId.HasValue ? " (PID " + issue.ProcessId.Value + ")" : "";
            string errorText = issue.ErrorType == null ? "" : " [" + issue.ErrorType + "]";
            // The invariant-culture timestamp keeps protocol lines in the same format whatever the
            // user's locale.
            AddProtocol(DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss zzz", System.Globalization.CultureInfo.InvariantCulture)
                + " " + operation + " - shutdown blocked: " + issue.Application + processText + " - " + issue.Failure + errorText);
            bool german = m_lang == "de";
            string defaultMessage;
            switch (issue.Failure)
            {
                case ShutdownFailure.StillRunning:
                    defaultMessage = german
                        ? "{0} läuft noch. Bitte schließen und erneut versuchen."
                        : "{0} is still running. Close it and try again.";
                    break;
                case ShutdownFailure.RequestFailed:
                    defaultMessage = german
                        ? "{0} konnte nicht zum Schließen aufgefordert werden. Bitte manuell schließen und erneut versuchen."
                        : "STIM could not request shutdown of {0}. Close it manually and try again.";
                    break;
                case ShutdownFailure.Timeout:
                    defaultMessage = german
                        ? "{0} war nach 30 Sekunden noch nicht geschlossen. Bitte manuell schließen und erneut versuchen."
                        : "{0} did not close within 30 seconds. Close it manually and try again.";
                    break;
                default:
                    defaultMessage = german
                        ? "STIM konnte nicht prüfen, ob {0} geschlossen ist. Bitte schließen und erneut versuchen."
                        : "STIM could not verify that {0} is closed. Close it and try again.";
                    break;
            }
            string message = GetXML_Setup("Updates", "Shutdown" + issue.Failure, defaultMessage);
            string formatted = string.Format(System.Globalization.CultureInfo.CurrentCulture,
                message, issue.Application + processText);
            // For family updates, some terminals may already be closed when another blocks, so the
            // user is told that quitting now restarts them.
            if (familyUpdate)
            {
                string restartNotice = german
                    ? "Wenn Sie STIM jetzt beenden, startet STIM die bereits geschlossenen MetaTrader-Instanzen wieder."
                    : "If you close STIM now, it will restart the MetaTrader instances that were already closed.";
                formatted += Environment.NewLine + Environment.NewLine + GetXML_Setup("Updates", "ShutdownDeferredRestart", restartNotice);
            }

            System.Windows.Forms.MessageBox.Show(this, formatted, m_msgtitle,
                System.Windows.Forms.MessageBoxButtons.OK,
                issue.Failure == ShutdownFailure.StillRunning
                    ? System.Windows.Forms.MessageBoxIcon.Warning
                    : System.Windows.Forms.MessageBoxIcon.Error);
        }

        /// <summary>
        /// Warns only when the last Restart call left an error text on m_updateterminals.
        /// </summary>
        private void ShowRestartError()
        {
            if (!string.IsNullOrEmpty(m_updateterminals.Error))
            {
                System.Windows.Forms.MessageBox.Show(UpdateText("RestartFailed"),
                    m_msgtitle, System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Returns a fresh one-element list, so repeated identical plans for a target end up as a
        /// single entry instead of duplicates.
        /// </summary>
        private List<FamilyUpdateFile> MergeAirFile(
            Dictionary<string, List<FamilyUpdateFile>> plans, FamilyUpdateFile file)
        {
            List<FamilyUpdateFile> existing;
            if (plans.TryGetValue(file.Target, out existing)
                && existing.Any(f => f.Source != file.Source || f.Action != file.Action))
            {
                throw new InvalidOperationException("Conflicting shared Air files.");
            }
            return new List<FamilyUpdateFile> { file };
        }

        /// <summary>
        /// Picks an edition Id for an update. Editions are matched to the variant by Id or display
        /// name, ignoring case. For example, with editions "Pro" and "Lite", the variant "pro"
        /// yields Pro's Id. If nothing matches, a setup with exactly one edition falls back to it,
        /// and one with two or more throws. A setup without editions returns null.
        /// </summary>
        private static string SelectUpdateEdition(STSPHP.ProductEditionSetup setup, string variant)
        {
            if (setup.Editions.Count == 0)
            {
                return null;
            }

            var selected = setup.Editions.Find(e =>
                string.Equals(e.Id, variant, StringComparison.OrdinalIgnoreCase)
                || string.Equals(e.Name, variant, StringComparison.OrdinalIgnoreCase));
            if (selected != null)
            {
                return selected.Id;
            }
            if (setup.Editions.Count == 1)
            {
                return setup.Editions[0].Id;
            }
            throw new InvalidOperationException("Edition cannot be determined.");
        }

        /// <summary>
        /// Turns a setup XML response into validated file actions. Any unresolved macro, disallowed
        /// target, unknown action or non-HTTP(S) source throws, so no partial list is returned.
        /// </summary>
        private List<FamilyUpdateFile> ResolveUpdateFiles(UpdateCatalogProduct product,
            int platform, string dataPath, LORDELIX.CXML xml)
        {
            // Overwrites the form's current product and platform fields with this product. After
            // this call they stay set to it.
            ApplyUpdateProduct(product, platform);
            var files = new List<FamilyUpdateFile>();
            for (LORDELIX.CXMLElement file = xml.GetFirstElement("response", ";"); file != null; file = xml.GetNextElement())
            {
                if (file.Name() != "file")
                {
                    continue;
                }

                string action = file.Attribute("action").Value();
                // "name2" takes precedence over "name". A missing name becomes an empty string,
                // which later marks a directory delete.
                string name = file.Attribute("name2").Value();
                if (string.IsNullOrEmpty(name))
                {
                    name = file.Attribute("name").Value() ?? "";
                }
                string target = file.Attribute("target").Value();
                if (string.IsNullOrEmpty(target))
                {
                    // Targets left empty fall back to the vendor's default target folder.
                    target = STSPHP.STIMSystem.Vendor[product.VendorIndex].StimTarget;
                }
                // Checked before macro replacement, because only a target that asked for the
                // desktop may resolve there.
                bool desktopDepth = target != null && target.Contains("%desktop");
                target = LORDELIX.Common.Commons.RemoveLeadSlash(target, "/");
                target = LORDELIX.Common.Commons.AddEndSlash(target, "/");
                target = ReplaceFilenameMacros(target, true, false);
                name = ReplaceFilenameMacros(name, true, false);
                string complete = CompleteTargetFilename(dataPath, target, name);
                string source = ReplaceFilenameMacros(file.Attribute("source").Value(), false, false);
                // A leftover '%' means a macro was not replaced. Sources are checked only for
                // copies, because deletes never download.
                if (complete == null || complete.Contains("%") || (action != "delete" && source != null && source.Contains("%")))
                {
                    throw new InvalidOperationException("Unresolved update path.");
                }
                // Normalising to a full path collapses ".." segments before the root checks, so a
                // relative escape cannot pass Within.
                complete = System.IO.Path.GetFullPath(complete);
                if (!Within(complete, dataPath) && !Within(complete, m_mtcommonpath)
                    && (!desktopDepth || !Within(complete,
                        Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory))))
                {
                    throw new InvalidOperationException("Update target outside installation roots.");
                }
                if (action != "copy" && action != "copy_absent" && action != "delete")
                {
                    throw new InvalidOperationException("Unknown setup action.");
                }
                if (action != "delete")
                {
                    Uri uri;
                    if (!Uri.TryCreate(source, UriKind.Absolute, out uri)
                        || uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                    {
                        throw new InvalidOperationException("Invalid download source.");
                    }
                }
                files.Add(new FamilyUpdateFile
                {
                    Source = source,
                    Target = complete,
                    Action = action,
                    Directory = action == "delete" && name.Length == 0
                });
            }
            return files;
        }

        /// <summary>
        /// Compares the published Air build with the installed one and, when newer, queues a single
        /// Air job covering all merged plans. A failed download or unusable build info only adds a
        /// warning.
        /// </summary>
        private void PlanAirUpdate(Dictionary<string, List<FamilyUpdateFile>> plans,
            List<UpdateNotice> warnings)
        {
            string json;
            string downloadError;
            if (!LORDELIX.AppUpdate.AppUpdater.DownloadText(AirBuildInfoUrl, 15000, out json, out downloadError))
            {
                warnings.Add(new UpdateNotice("AirBuildUnknown", null));
                return;
            }
            var info = LORDELIX.NamedArgs.StringArgs.FromFileContent(json, null);
            // The build info must name the expected app id and carry a positive build, or the
            // remote build is treated as unknown.
            int remote = info == null ? 0 : info.Get<int>("build", 0);
            if (remote <= 0 || info.Get<string>("app_id", "") != "st_air")
            {
                warnings.Add(new UpdateNotice("AirBuildUnknown", null));
                return;
            }

            string root = System.IO.Path.GetDirectoryName(AirExe);
            int local = InstallationRecords.ReadBuild(System.IO.Path.Combine(root, "build.inf"));
            var allFiles = plans.Values.SelectMany(f => f).ToList();
            // The manifest is a planned build.inf copied into the Update or Updates subfolder of
            // the Air root.
            FamilyUpdateFile manifest = allFiles.Find(f =>
                string.Equals(System.IO.Path.GetFileName(f.Target), "build.inf", StringComparison.OrdinalIgnoreCase)
                && f.Action != "delete"
                && (Within(f.Target, System.IO.Path.Combine(root, "Update"))
                    || Within(f.Target, System.IO.Path.Combine(root, "Updates"))));
            // Without a planned manifest, the existing Update\build.inf is read instead. Example:
            // local 120, manifest 125, remote 125 gives no job; remote 130 queues one.
            int manifestBuild = InstallationRecords.ReadBuild(manifest == null
                ? System.IO.Path.Combine(root, "Update", "build.inf") : manifest.Target);
            if (Math.Max(local, manifestBuild) >= remote)
            {
                return;
            }
            if (manifest == null)
            {
                warnings.Add(new UpdateNotice("AirManifestMissing", null));
                return;
            }
            // Unlike setup resolution, which also allows data and common roots, every Air file
            // must stay inside the Air folder.
            if (allFiles.Any(f => !Within(f.Target, root)))
            {
                throw new InvalidOperationException("Air update target outside its installation folder.");
            }
            m_updatejobs.Add(new FamilyUpdateJob
            {
                Air = true,
                ManifestPath = manifest.Target,
                InstalledBuild = local,
                Build = remote,
                Files = allFiles.OrderBy(f => string.Equals(
                    f.Target, manifest.Target, StringComparison.OrdinalIgnoreCase) ? 1 : 0).ToList()
            });
        }

        /// <summary>
        /// Across all jobs, files in the shared common folder that target the same path, compared
        /// ignoring case, must agree on source and action. Otherwise one job would overwrite
        /// another's version and the update is refused.
        /// </summary>
        private void ValidateSharedUpdateFiles()
        {
            var shared = new Dictionary<string, FamilyUpdateFile>(StringComparer.OrdinalIgnoreCase);
            foreach (var file in m_updatejobs.SelectMany(j => j.Files).Where(f => Within(f.Target, m_mtcommonpath)))
            {
                FamilyUpdateFile existing;
                if (shared.TryGetValue(file.Target, out existing))
                {
                    if (existing.Source != file.Source || existing.Action != file.Action)
                    {
                        throw new InvalidOperationException("Conflicting shared component updates.");
                    }
                }
                shared[file.Target] = file;
            }
        }

        /// <summary>
        /// Queues the product's EULA for acceptance when it exists and is not yet accepted. A
        /// missing EULA is allowed, but a failed check throws.
        /// </summary>
        private void AddUpdateLicense(UpdateCatalogProduct product, HashSet<string> licenses)
        {
            string url = STSPHP.STIMSystem.GetVendorProductUrl(product.VendorIndex, product.Id, m_updatefamily) + "eula.rtf";
            bool absent;
            var eula = LoadLicenseDocument(url, out absent);
            if (eula == null && !absent)
            {
                throw new InvalidOperationException("Product EULA could not be checked.");
            }
            // licenses deduplicates by document hash, so a EULA shared by several products is
            // offered only once.
            if (eula != null && licenses.Add(eula.Hash) && !IsLicenseAccepted(eula))
            {
                m_updatelicenses.Add(eula);
            }
        }

        /// <summary>
        /// Sets the form-wide current-product fields. Other code reads them afterwards, so each
        /// call replaces the previous product's values.
        /// </summary>
        private void ApplyUpdateProduct(UpdateCatalogProduct product, int platform)
        {
            m_target = platform;
            m_platformno = platform.ToString();
            m_platformname = "MT" + platform;
            m_app_platformname = product.Platform;
            m_app_vendorindex = product.VendorIndex;
            m_app_name = product.Name;
            m_app_id = product.Id;
            m_app_version = product.Version;
            m_app_build = product.Build.ToString();
            m_app_localname = product.LocalName;
        }


        /// <summary>
        /// Runs all queued jobs. Everything after lock acquisition sits in try/finally so the lock
        /// is always released and the controls are re-enabled.
        /// </summary>
        private async System.Threading.Tasks.Task RunFamilyUpdates()
        {
            if (!AcquireInstallationLock())
            {
                System.Windows.Forms.MessageBox.Show(UpdateText("InstallationBusy"), m_msgtitle);
                return;
            }

            m_updatebusy = true;
            btnForward.Enabled = btnBack.Enabled = cmbLang.Enabled = false;
            // After a blocked attempt the same UpdateTerminals instance is kept, so terminals it
            // already closed are still restarted later.
            if (!m_restoreUpdateTerminalsOnClose)
            {
                m_updateterminals = new UpdateTerminals();
            }
            ShutdownIssue shutdownIssue = null;
            bool closeOnSuccess = false;
            try
            {
                shutdownIssue = await m_updateterminals.CloseAllAsync(
                    AirExe, m_updatejobs.Any(j => j.Air), SEAAppExe);
                m_restoreUpdateTerminalsOnClose = shutdownIssue != null;
                if (shutdownIssue != null)
                {
                    // Returning here still runs the finally block, which shows the overview and
                    // reports the blocking application.
                    return;
                }

                const int progressPage = INSTALL, finishPage = DONE;
                tabctrl.SelectedIndex = progressPage;
                m_index = progressPage;
                install_title.Text = UpdateText("BatchTitle");
                var complete = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                // A failing job is caught inside the loop, so later jobs still run.
                foreach (var job in m_updatejobs)
                {
                    try
                    {
                        progressBar.Value = 0;
                        progressBar.Maximum = job.Files.Count;
                        foreach (var file in job.Files)
                        {
                            install_subtitle.Text = job.Air ? "ST_Air" : job.Product.Name;
                            install_text.Text = System.IO.Path.GetFileName(file.Target);
                            Refresh();
                            // A shared common-folder file already installed by an earlier job is
                            // skipped but still counted on the progress bar.
                            if (Within(file.Target, m_mtcommonpath) && complete.Contains(file.Target))
                            {
                                progressBar.Value++;
                                continue;
                            }
                            InstallUpdateFile(file);
                            if (Within(file.Target, m_mtcommonpath))
                            {
                                complete.Add(file.Target);
                            }
                            progressBar.Value++;
                        }
                        // Air jobs have no per-product record here; their catalogue is refreshed
                        // in the finally block instead.
                        if (!job.Air)
                        {
                            ProductCatalog.Write(LORDELIX.Common.Commons.GetMTCommonFolder(), job.DataPath,
                                job.Platform, new InstalledProduct
                                {
                                    Family = m_updatefamily,
                                    VendorId = job.Product.VendorId,
                                    ProductId = job.Product.Id,
                                    Build = job.Build,
                                    Edition = job.Edition,
                                    Channel = job.Product.Channel
                                });
                        }
                    }
                    catch (Exception)
                    {
                        job.Failed = true;
                        if (job.Air && !string.IsNullOrEmpty(job.ManifestPath))
                        {
                            DeleteFile(job.ManifestPath);
                        }
                    }
                }
                // Each terminal restart is confirmed through ConfirmFailedUpdateRestart when it is
                // affected by a failed job.
                m_updateterminals.Restart(ConfirmFailedUpdateRestart);
                ShowRestartError();
                m_updatefinished = true;
                tabctrl.SelectedIndex = finishPage;
                m_index = finishPage;
                TranslateFamilyUpdatePage();
                btnForward.Text = GetXML_Setup("Resource", "Finish", "");
                btnBack.Visible = false;
                // The window closes automatically only when every job succeeded and every terminal
                // restarted.
                closeOnSuccess = m_updatejobs.All(job => !job.Failed)
                    && string.IsNullOrEmpty(m_updateterminals.Error);
            }
            catch (Exception)
            {
                m_restoreUpdateTerminalsOnClose = false;
                m_updateterminals.Restart(executable =>
                    System.Windows.Forms.MessageBox.Show(UpdateText("InterruptedRestart"), m_msgtitle,
                        System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes);
                ShowRestartError();
                System.Windows.Forms.MessageBox.Show(UpdateText("Interrupted"), m_msgtitle);
                const int finishPage = 8;
                tabctrl.SelectedIndex = finishPage;
                m_index = finishPage;
                m_updatefinished = m_updateinterrupted = true;
                TranslateFamilyUpdatePage();
                btnForward.Text = GetXML_Setup("Resource", "Finish", "");
                btnBack.Visible = false;
            }
            finally
            {
                // Runs whether the update succeeded, failed or was blocked by a running
                // application.
                if (m_updatejobs.Any(job => job.Air))
                {
                    RefreshAirCatalog();
                }
                try
                {
                    if (shutdownIssue != null)
                    {
                        ShowUpdateOverview();
                        ReportShutdownIssue(shutdownIssue, true);
                    }
                }
                finally
                {
                    m_updatebusy = false;
                    btnForward.Enabled = btnBack.Enabled = cmbLang.Enabled = true;
                    m_updatelock.ReleaseMutex();
                    m_updatelock.Dispose();
                    m_updatelock = null;
                }
            }
            // Closing waits until after the finally block, so the lock is released and the flags
            // are reset first.
            if (closeOnSuccess)
            {
                Close();
            }
        }

        /// <summary>
        /// Returns true to restart the executable without asking. The user is asked only when a
        /// failed job is Air, which affects every terminal, or uses this terminal's data folder.
        /// </summary>
        private bool ConfirmFailedUpdateRestart(string executable)
        {
            bool affectsUnfinished = m_updatejobs.Any(j => j.Failed
                && (j.Air || TerminalUsesDataFolder(executable, j.DataPath)));
            return !affectsUnfinished || System.Windows.Forms.MessageBox.Show(
                UpdateText("FailedRestart"), m_msgtitle,
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.Yes;
        }

        /// <summary>
        /// Decides whether a terminal uses a data folder. That holds when the folder is the
        /// executable's own directory, or when the folder's origin.txt names that directory. A
        /// missing or unreadable origin.txt counts as a match, so the restart prompt errs toward
        /// asking.
        /// </summary>
        private static bool TerminalUsesDataFolder(string executable, string dataPath)
        {
            if (SamePath(System.IO.Path.GetDirectoryName(executable), dataPath))
            {
                return true;
            }
            string origin = System.IO.Path.Combine(dataPath, "origin.txt");
            try
            {
                return !System.IO.File.Exists(origin) || SamePath(
                    System.IO.File.ReadAllText(origin).Trim().Trim('\0'),
                    System.IO.Path.GetDirectoryName(executable));
            }
            catch (System.IO.IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
        }

        /// <summary>
        /// Applies one file action and throws an IOException when it cannot be completed, which
        /// marks the whole job as failed.
        /// </summary>
        private void InstallUpdateFile(FamilyUpdateFile file)
        {
            if (file.Action == "delete")
            {
                if (file.Directory)
                {
                    if (System.IO.Directory.Exists(file.Target))
                    {
                        foreach (var path in System.IO.Directory.GetFiles(file.Target))
                        {
                            System.IO.File.Delete(path);
                        }
                        // Deleting a directory that does not exist is not an error.
                        System.IO.Directory.Delete(file.Target, true);
                    }
                    return;
                }
                if (!DeleteFile(file.Target))
                {
                    throw new System.IO.IOException("File could not be deleted.");
                }
                return;
            }
            // copy_absent only installs files that are not there yet. Existing ones are left
            // untouched.
            if (file.Action == "copy_absent" && System.IO.File.Exists(file.Target))
            {
                return;
            }
            bool complete = false;
            // Up to five download-and-replace attempts are made before giving up.
            for (int attempt = 0; attempt < 5 && !complete; attempt++)
            {
                complete = DownloadProductFile(file.Source, file.Target);
            }
            if (!complete)
            {
                throw new System.IO.IOException("File download or replacement failed.");
            }
        }

        /// <summary>
        /// Downloads to a uniquely named temporary file beside the target, then renames it over the
        /// target. The target is replaced only by a complete download. I/O and access errors return
        /// false so the caller can retry, and the temporary file is always deleted.
        /// </summary>
        private bool DownloadProductFile(string source, string target)
        {
            string temp = target + "." + Guid.NewGuid().ToString("N") + ".download";
            try
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                if (!LORDELIX.Common.Commons.HTTPDownload(source, temp))
                {
                    return false;
                }
                string error;
                return LORDELIX.AppUpdate.AppUpdater.ReplaceWithRename(temp, target, out error);
            }
            catch (System.IO.IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            finally
            {
                DeleteFile(temp);
            }
        }
        /// <summary>
        /// Compares full paths ignoring case and trailing separators, so "C:\A\" equals "c:\a". An
        /// empty or null path never matches.
        /// </summary>
        private static bool SamePath(string first, string second)
        {
            return !string.IsNullOrEmpty(first) && !string.IsNullOrEmpty(second)
                && string.Equals(System.IO.Path.GetFullPath(first).TrimEnd('\\', '/'),
                    System.IO.Path.GetFullPath(second).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True only for strict descendants of root. With root "C:\Data", "C:\Data\x" is inside,
        /// but "C:\DataX\y" and "C:\Data" itself are not, because a separator is appended to the
        /// root.
        /// </summary>
        private static bool Within(string path, string root)
        {
            return !string.IsNullOrEmpty(path) && !string.IsNullOrEmpty(root)
                && System.IO.Path.GetFullPath(path).StartsWith(
                    System.IO.Path.GetFullPath(root).TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar,
                    StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Debug and vendor-development runs are skipped. Cleanup failures are only traced by
        /// exception type and never stop setup.
        /// </summary>
        private void CleanLegacyProductRecords()
        {
            if (m_caller_debug || m_caller_vendor_dev != null)
            {
                return;
            }

            try
            {
                var catalog = ProductCatalog.Read(LORDELIX.Common.Commons.GetMTCommonFolder());
                if (catalog != null)
                {
                    ProductCatalog.CleanLegacyRecords(catalog,
                        FamilyUpdateCatalog.DiscoverDataFolders(m_caller_datapath));
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning(
                    "Legacy product record cleanup failed: {0}", ex.GetType().Name);
            }
        }

        /// <summary>
        /// A failed refresh is traced and swallowed, because it runs in RunFamilyUpdates' finally
        /// block.
        /// </summary>
        private void RefreshAirCatalog()
        {
            try
            {
                ProductCatalog.RefreshAir(LORDELIX.Common.Commons.GetMTCommonFolder());
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceWarning("Air catalogue refresh failed: {0}", ex.GetType().Name);
            }
        }

        /// <summary>
        /// Writes the catalog record for a regular or beta install of a supported family with a
        /// positive numeric build. Patches, debug and vendor-development runs write nothing.
        /// </summary>
        private void SaveProductInstallation(string dataPath)
        {
            if (m_caller_debug || m_caller_vendor_dev != null || m_installtype == InstallType.Patch)
            {
                return;
            }
            string family = STSPHP.STSPHP.ProductVersion;
            if (family != "x26" && family != "299")
            {
                return;
            }
            int build;
            if (!int.TryParse(m_app_build, out build) || build <= 0)
            {
                return;
            }
            // The selected list index maps directly to the edition list, because
            // PrepareProductEditions fills the list in the same order.
            string edition = lbProductEdition.SelectedIndex < 0
                ? null
                : m_producteditions.Editions[lbProductEdition.SelectedIndex].Id;
            ProductCatalog.Write(LORDELIX.Common.Commons.GetMTCommonFolder(), dataPath, m_target, new STIM.InstalledProduct
            {
                Family = family,
                VendorId = STSPHP.STIMSystem.Vendor[m_app_vendorindex].Id,
                ProductId = m_app_id,
                Build = build,
                Edition = edition,
                Channel = m_installtype == InstallType.Beta ? "beta" : "release"
            });
        }
    }
}
