/*
 * Holds process-wide vendor state. Init fetches the vendor ids once, and LoadVendorData and
 * LoadProductInfo fill each vendor's details and product list, cached per product version.
 * GetProductNode and GetVendorProductUrl look products up in that data. Setups are read from a
 * local file or from the product URL and flattened into one files document, with included products
 * resolved recursively. The deploy code walks those files through shared cursor fields, so
 * _DeployBegin must run before _DeployNext, and RunDeploy reports each step through Protocol and
 * its events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LORDELIX;
using LORDELIX.Common;
using LORDELIX.NamedArgs;

namespace STSPHP {
    /// <summary>
    /// The vendor system as STIM and STIMConnect see it: init data, vendors and their product
    /// lists per product version, product setups and the deploy of a setup's files.
    /// </summary>
    public static class STIMSystem {
        /// <summary>
        /// First resolves only a setup's own files. All also follows its include elements into
        /// other products.
        /// </summary>
        public enum SetupXMLLevels { First, All }
        public enum SetupXML { Both }

        public sealed class ProtocolLine {
            public string Text { get; internal set; }
        }

        public static string URL_Root;
        public static string URL_App;
        /// <summary>
        /// Vendors are addressed by index everywhere. Init replaces the array as a whole, so an
        /// index is valid only for the current array.
        /// </summary>
        public static SVendor[] Vendor = new SVendor[0];
        public static int Vendors { get { return Vendor.Length; } }
        /// <summary>
        /// Set by the setup readers to the reason for the last failure. LoadProductSetupXML and
        /// LoadProductEditionSetup clear it before they start.
        /// </summary>
        public static string SetupError;
        /// <summary>
        /// This is a single shared line. AddProtocol overwrites Text before raising OnProtocolAdd,
        /// so handlers have to read it inside the event.
        /// </summary>
        public static readonly ProtocolLine Protocol = new ProtocolLine();
        public static event EventHandler OnProtocolAdd;
        public static event EventHandler OnProtocolClear;
        public static LORDELIX.Internet.CFTP FTP = new LORDELIX.Internet.CFTP();

        /// <summary>
        /// Set only after a successful Init. A failed Init leaves it false, so the next call asks
        /// the server again.
        /// </summary>
        private static bool m_init;

        public static bool Init() {
            // Once Init has succeeded, the vendor list is never fetched again, and that includes
            // calls through Reload.
            if(m_init) return true;
            CNamedArgs data = Answer(STSPHP.GetSTIMInitData());
            if(data == null) return false;
            URL_Root = data.Get("url_root");
            URL_App = data.Get("url_app");
            // Vendor ids arrive as a comma list. Empty items are dropped, so "a,,b" gives two
            // vendors, and each id is trimmed.
            string[] ids = (data.Get("vendors") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            Vendor = new SVendor[ids.Length];
            for(int i = 0; i < ids.Length; i++) {
                Vendor[i].Reset();
                Vendor[i].Id = ids[i].Trim();
            }
            m_init = true;
            return true;
        }

        /// <summary>An answer of the STS script as named values, null for no answer or an error.</summary>
        private static CNamedArgs Answer(string response) {
            // Only a response containing status=ok; is accepted. Any other response is treated as
            // no answer.
            if(response == null || response.IndexOf("status=ok;") < 0) return null;
            return new CNamedArgs(response);
        }

        public static int IndexOfVendor(string id) {
            for(int i = 0; i < Vendors; i++) {
                // Uses an ordinal comparison and returns the first match, or -1 if there is none.
                if(Vendor[i].Id == id) return i;
            }
            return -1;
        }

        private static string Version(string pversion) {
            // A null or empty version means the current STSPHP.ProductVersion.
            return string.IsNullOrEmpty(pversion) ? STSPHP.ProductVersion : pversion;
        }

        public static bool LoadVendorData(int index, string pversion) {
            if(index < 0 || index >= Vendors) return false;
            pversion = Version(pversion);
            // Vendor data is cached per version. Asking for the version already loaded makes no
            // request, while a different version replaces the cached data.
            if(Vendor[index].DataVersion == pversion) return true;
            CNamedArgs data = Answer(STSPHP.GetVendorData(Vendor[index].Id, null, null, pversion));
            if(data == null) return false;
            // The fields change only after a successful answer, so a failed request leaves the
            // previous version's data in place.
            Vendor[index].Name = data.Get("name");
            Vendor[index].Homepage = data.Get("homepage");
            Vendor[index].Url = data.Get("url");
            Vendor[index].StimTarget = data.Get("stimtarget");
            Vendor[index].RawData = data;
            Vendor[index].DataVersion = pversion;
            return true;
        }

        /// <summary>Every vendor's product list for the current product version.</summary>
        public static void LoadProductInfo() {
            string pversion = STSPHP.ProductVersion;
            for(int i = 0; i < Vendors; i++) {
                // Vendor data read for another version (GetVendorProductUrl, update catalogue)
                // is read again, so that Url and the product list belong to the same version.
                bool loaded = LoadVendorData(i, pversion);
                // The product list is cached separately through ProductInfoVersion. A vendor whose
                // list was already read for this version is skipped, even if its vendor data
                // failed on this call.
                if(Vendor[i].ProductInfoVersion == pversion) continue;
                // A vendor whose data cannot be read gets a null list, and ProductInfoVersion is
                // still set, so that vendor is not retried until the version changes.
                Vendor[i].ProductXML = loaded ? ProductList(i, pversion) : null;
                Vendor[i].ProductInfo = Vendor[i].ProductXML == null ? null : new CXML(Vendor[i].ProductXML);
                Vendor[i].ProductInfoVersion = pversion;
            }
        }

        /// <summary>A vendor's product list for a product version, null when there is none.</summary>
        internal static string ProductList(int vi, string pversion) {
            string xml = STSPHP.GetSTIMProducts(Vendor[vi].Id, pversion);
            // A response without a <products element counts as no list.
            return xml != null && xml.IndexOf("<products") >= 0 ? xml : null;
        }

        public static bool Reload() {
            if(!Init()) return false;
            for(int i = 0; i < Vendors; i++) {
                // Vendors already loaded for this version are not asked again, because
                // LoadVendorData caches by version. The first failure ends Reload before any
                // product list is read.
                if(!LoadVendorData(i, STSPHP.ProductVersion)) return false;
            }
            LoadProductInfo();
            return true;
        }

        public static CXMLElement GetProductNode(int vi, string pid, string pversion) {
            if(vi < 0 || vi >= Vendors || pid == null) return null;
            pversion = Version(pversion);
            // The cached list is used only if it was read for the same version. Otherwise the list
            // is fetched again, and that copy is not cached.
            string xml = Vendor[vi].ProductInfoVersion == pversion ? Vendor[vi].ProductXML : ProductList(vi, pversion);
            if(xml == null) return null;
            CXML list = new CXML(xml);
            for(CXMLElement p = list.GetFirstElement("products"); p != null; p = list.GetNextElement()) {
                // Returns the first product element whose id matches exactly.
                if(p.Attribute("id").Value() == pid) return p;
            }
            return null;
        }

        public static string GetVendorProductLocalname(CXMLElement node) {
            string name = node.Attribute("localname").Value();
            // Falls back to the id when localname is empty, so a product with id abc and no
            // localname lives under Url + "abc/".
            return Commons.IsEmpty(name) ? node.Attribute("id").Value() : name;
        }

        public static string GetVendorProductUrl(int vi, string pid, string pversion) {
            if(!LoadVendorData(vi, pversion)) return null;
            CXMLElement node = GetProductNode(vi, pid, pversion);
            if(node == null) return null;
            // The product URL is the vendor Url followed by the local name and a slash. Setup
            // names and file sources are resolved against it.
            return Vendor[vi].Url + GetVendorProductLocalname(node) + "/";
        }

        public static bool GetVendorVars(int vi, string platform, out CArrayString ids, out CArrayString values, string pversion) {
            ids = null;
            values = null;
            if(!LoadVendorData(vi, pversion)) return false;
            // All variable names are requested for the given platform. The status entry of the
            // answer is left out, so ids and values hold only variables, in matching order.
            CNamedArgs data = Answer(STSPHP.GetVendorVar(Vendor[vi].Id, "*", platform));
            if(data == null) return false;
            ids = new CArrayString();
            values = new CArrayString();
            for(string name = data.First(); name != null; name = data.GetNext()) {
                if(name == "status") continue;
                ids.Add(name);
                values.Add(data.Get(name));
            }
            return true;
        }

        public static bool ReadLocalDev(string path) {
            try {
                LocalDevReader reader = new LocalDevReader(path);
                // Only an IOException is caught. The FTP settings come from the ftp_url, ftp_user
                // and ftp_pass values of the local file.
                FTP.Setup(reader.GetValue("ftp_url"), reader.GetValue("ftp_user"), reader.GetValue("ftp_pass"));
                return true;
            }
            catch(IOException) {
                return false;
            }
        }

        #region setups
        /// <summary>One file of a resolved setup: its name, source URL and the setup it came from.</summary>
        private sealed class SetupEntry {
            public string Name;
            public string Url;
            /// <summary>
            /// The URL of the setup the file came from. For files of included products it differs
            /// from the first entry's URL, and _DeployNext uses it to map the file to a local path.
            /// </summary>
            public string ProductUrl;
        }

        /// <summary>
        /// The product URL and the text of a setup: a local file when setupfile names one, else
        /// setupfile or setup.xml under the product URL (raw is null when that cannot be read).
        /// False when the product is unknown; SetupError says so.
        /// </summary>
        private static bool ReadSetup(int vi, string pid, string setupfile, string pversion, out string url, out string raw) {
            raw = null;
            url = GetVendorProductUrl(vi, pid, pversion);
            if(url == null) {
                SetupError = "Product not found '" + pid + "'";
                return false;
            }
            // A setupfile that exists on disk takes priority. Otherwise setupfile is a name
            // relative to the product URL, and an empty one means setup.xml there.
            if(!Commons.IsEmpty(setupfile) && File.Exists(setupfile)) raw = File.ReadAllText(setupfile);
            else raw = LORDELIX.Internet.HTTP.Get(url + (Commons.IsEmpty(setupfile) ? "setup.xml" : setupfile), true);
            return true;
        }

        /// <summary>Reads a product's setup and adds its resolved files (see AddFiles).</summary>
        private static bool Resolve(int vi, string pid, string setupfile, SetupXMLLevels levels, string pversion,
                                    bool primary, ProductEditionSetup editions, List<SetupEntry> entries, StringBuilder content) {
            string url, raw;
            // AddFiles runs only when the product URL was found.
            return ReadSetup(vi, pid, setupfile, pversion, out url, out raw)
                && AddFiles(vi, pid, url, raw, levels, pversion, primary, editions, entries, content);
        }

        /// <summary>
        /// Adds the files of a setup to content: each file element with an absolute source URL,
        /// and the files of included products for SetupXMLLevels.All. False when the setup
        /// cannot be read; SetupError says why.
        /// </summary>
        private static bool AddFiles(int vi, string pid, string url, string raw, SetupXMLLevels levels, string pversion,
                                     bool primary, ProductEditionSetup editions, List<SetupEntry> entries, StringBuilder content) {
            // A setup without a files section fails the same way as one that cannot be read.
            CXML xml = raw == null ? null : new CXML(raw);
            if(xml == null || xml.GetFirstElement("*;files") == null) {
                SetupError = "Setup data could not be read for '" + pid + "'";
                return false;
            }
            for(CXMLElement e = xml.GetFirstElement("*;files"); e != null; e = xml.GetNextElement()) {
                if(e.Name() == "include") {
                    // With SetupXMLLevels.First, includes are skipped and nothing is copied to
                    // content for them.
                    if(levels != SetupXMLLevels.All) continue;
                    // An included product is read from its own setup.xml with the same vendor and
                    // version, and its files are marked non-primary. A failure anywhere in the
                    // include chain fails the whole setup.
                    if(!Resolve(vi, e.Attribute("product").Value(), null, levels, pversion, false, editions, entries, content)) return false;
                    continue;
                }
                if(e.Name() != "file") {
                    // Elements other than file and include are copied through as self-closing
                    // elements.
                    content.Append("<" + e.Name() + " " + e.Value() + "/>\n");
                    continue;
                }
                string name = e.Attribute("name").Value() ?? "";
                // The source attribute is a folder relative to the product URL. With source lib/
                // and name a.dll, source becomes the product URL followed by lib/a.dll.
                string source = url + (e.Attribute("source").Value() ?? "") + name;
                StringBuilder file = new StringBuilder("<file");
                for(CXMLAttribute a = e.GetFirstAttribute(); a != null; a = e.GetNextAttribute()) {
                    // Every attribute except source is copied as it is, and source is appended
                    // last in its absolute form.
                    if(a.Name() != "source") file.Append(" " + a.Name() + "=\"" + a.Value() + "\"");
                }
                file.Append(" source=\"" + source + "\"/>\n");
                string edition = editions == null ? null : editions.CheckFile(e, primary);
                // AddFile receives the offset at which this file's text starts in content.
                if(editions != null) editions.AddFile(content.Length, file.ToString(), edition);
                content.Append(file);
                // Files with action delete appear in content but are left out of the deploy
                // entries, so they are not checked or uploaded.
                if(entries != null && e.Attribute("action").Value() != "delete")
                    entries.Add(new SetupEntry { Name = name, Url = source, ProductUrl = url });
            }
            return true;
        }

        private static CXML SetupDocument(StringBuilder content) {
            // Wraps the collected elements in a root element and a files element so they parse as
            // one document.
            return new CXML("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<root><files>\n" + content + "</files></root>");
        }

        public static CXML LoadProductSetupXML(int vi, string pid, string setupfile, SetupXML setupxml, SetupXMLLevels levels, string pversion) {
            SetupError = null;
            StringBuilder content = new StringBuilder();
            // Returns null on failure, with SetupError set by whichever step failed.
            return Resolve(vi, pid, setupfile, levels, pversion, true, null, null, content) ? SetupDocument(content) : null;
        }

        internal static ProductEditionSetup LoadProductEditionSetup(int vi, string pid, string pversion) {
            SetupError = null;
            ProductEditionSetup setup = new ProductEditionSetup();
            StringBuilder content = new StringBuilder();
            string url, raw;
            // Editions always load the product's own setup.xml and resolve all include levels. Any
            // failure surfaces as an EditionSetupException with the Err_LoadEditions key.
            if(!ReadSetup(vi, pid, null, pversion, out url, out raw) || raw == null) throw new EditionSetupException("Err_LoadEditions");
            try {
                // The editions are read from the raw setup before the files are added, so AddFiles
                // can check each file against them.
                setup.ReadEditions(raw);
            }
            catch(System.Xml.XmlException) {
                throw new EditionSetupException("Err_LoadEditions");
            }
            if(!AddFiles(vi, pid, url, raw, SetupXMLLevels.All, pversion, true, setup, null, content))
                throw new EditionSetupException("Err_LoadEditions");
            // Complete receives the whole files text, whose offsets AddFile recorded.
            setup.Complete(content.ToString());
            return setup;
        }
        #endregion

        #region deploy
        /// <summary>
        /// The deploy cursor holds the resolved files, the index of the next file and the local
        /// base folder. These statics are shared by every caller of _DeployBegin and _DeployNext.
        /// </summary>
        private static List<SetupEntry> m_deploy;
        private static int m_deployindex;
        private static string m_deployfolder;

        private static void AddProtocol(string text) {
            Protocol.Text = text;
            if(OnProtocolAdd != null) OnProtocolAdd(null, EventArgs.Empty);
        }

        private static void ClearProtocol() {
            Protocol.Text = "";
            if(OnProtocolClear != null) OnProtocolClear(null, EventArgs.Empty);
        }

        /// <summary>
        /// Starts a walk over the files of a setup. The local files that mirror them lie under the
        /// folder of a local setup file, or under the current folder for a setup from the server.
        /// </summary>
        public static CXML _DeployBegin(int vi, string pid, string setupfile, SetupXMLLevels levels, string pversion) {
            m_deploy = new List<SetupEntry>();
            m_deployindex = 0;
            // A local setup file anchors the local origins at its own folder. A setup from the
            // server uses the process's current folder.
            m_deployfolder = !Commons.IsEmpty(setupfile) && File.Exists(setupfile)
                ? Path.GetDirectoryName(Path.GetFullPath(setupfile)) : Directory.GetCurrentDirectory();
            StringBuilder content = new StringBuilder();
            if(!Resolve(vi, pid, setupfile, levels, pversion, true, null, m_deploy, content)) {
                // On failure the list is set to null, so _DeployNext returns null instead of
                // walking a partial list.
                m_deploy = null;
                return null;
            }
            return SetupDocument(content);
        }

        /// <summary>The next file: its name, source URL and local origin; null after the last.</summary>
        public static string _DeployNext(out string name, out string url, out string origin) {
            name = url = origin = null;
            if(m_deploy == null || m_deployindex >= m_deploy.Count) return null;
            SetupEntry entry = m_deploy[m_deployindex++];
            name = entry.Name;
            url = entry.Url;
            // Paths are taken relative to the product URL of the first entry.
            string primary = m_deploy[0].ProductUrl;
            // A file under that URL keeps its relative path, so .../ea/lib/a.dll gives lib/a.dll.
            // A file of another product goes one folder up and keeps that product's folder name,
            // so a file x.dll under .../common/ gives ../common/x.dll.
            string relative = entry.Url.StartsWith(primary) ? entry.Url.Substring(primary.Length)
                : "../" + entry.Url.Substring(entry.ProductUrl.Length - GetFolderName(entry.ProductUrl).Length - 1);
            // GetFullPath resolves the ../, so another product's files are looked for in a folder
            // beside the deploy folder.
            origin = Path.GetFullPath(Path.Combine(m_deployfolder, relative));
            return name;
        }

        private static string GetFolderName(string producturl) {
            // Trailing slashes are trimmed first, so .../ea/ gives ea.
            string trimmed = producturl.TrimEnd('/');
            return trimmed.Substring(trimmed.LastIndexOf('/') + 1);
        }

        /// <summary>Counts the files of a setup whose local origin is missing.</summary>
        public static int DeployTest(int vi, string pid, string setupfile, SetupXMLLevels levels, string pversion) {
            // Test mode only checks that each local origin exists; nothing is uploaded.
            return RunDeploy(vi, pid, setupfile, levels, true, pversion);
        }

        /// <summary>Uploads the files of a setup by FTP; returns the number of files that failed.</summary>
        public static int Deploy(int vi, string pid, string setupfile, SetupXMLLevels levels, bool testmode, string pversion) {
            // With testmode true, Deploy counts missing files like DeployTest, but its summary
            // reads Deploy and failed.
            return RunDeploy(vi, pid, setupfile, levels, testmode, pversion, true);
        }

        private static int RunDeploy(int vi, string pid, string setupfile, SetupXMLLevels levels, bool testmode, string pversion, bool upload = false) {
            ClearProtocol();
            // A setup that cannot be resolved returns -1, which keeps it apart from any count of
            // failed files.
            if(_DeployBegin(vi, pid, setupfile, levels, pversion) == null) {
                AddProtocol(SetupError);
                return -1;
            }
            int files = 0, failed = 0;
            string name, url, origin;
            while(_DeployNext(out name, out url, out origin) != null) {
                files++;
                // A missing origin counts as failed in both modes and is never uploaded.
                if(!File.Exists(origin)) {
                    failed++;
                    AddProtocol("Missing: " + origin);
                }
                else if(upload && !testmode) {
                    // The FTP path is the file URL with URL_Root cut off, so every file URL must
                    // start with URL_Root.
                    if(FTP.Upload(url.Substring(URL_Root.Length), origin, true, 4)) AddProtocol("Uploaded: " + url);
                    else {
                        failed++;
                        AddProtocol("Upload failed: " + url);
                    }
                }
            }
            // For example, a test over 12 files with 2 missing origins reports "Deploy test: 12
            // files, 2 missing".
            AddProtocol((upload ? "Deploy" : "Deploy test") + ": " + files + " files, " + failed + (upload ? " failed" : " missing"));
            return failed;
        }
        #endregion
    }
}
