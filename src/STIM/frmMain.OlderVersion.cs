/*
 * Runs a tab-based setup wizard that installs product files into MT4 or MT5 terminal data folders.
 * At load it reads caller parameters from a stim.prm file, pings a semicolon-separated server list
 * to find a download base (m_url), then loads a setup config.xml (Setup) and a product list
 * (ProductInfo) from that base. btnForward_Click validates the page whose index matches the tab
 * and jumps to the next page constant, and btnBack_Click steps back. m_url, m_target/m_targetname
 * and m_lang are shared state behind every XML lookup, macro replacement and download URL, so
 * CheckURL must run before ReadSetupInfo, and the host combo must be set before products can be
 * filtered. Installing downloads every entry under MTSetup;Files into each checked target folder
 * and logs it in lbFiles; terminal processes closed on the way can be restarted when the form
 * closes.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using System.Management;
using VelraLio;
using System.IO;

namespace STIM
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Server-side folder name for the installer's own files; m_url + this name prefixes
        /// config.xml, productinfo*.xml, the setup license and STIM.exe.
        /// </summary>
        private string m_setup_internalname = "_MivaDor_Installation_Manager";
        /// <summary>
        /// Build number of this running installer. ReadSetupInfo compares it numerically with the
        /// server's Main/Build; a larger server build (e.g. 1025 &gt; 1023) means this copy is out
        /// of date.
        /// </summary>
        private string m_setup_currentbuild = "1023";
        /// <summary>
        /// Page indices are assigned straight to tabctrl.SelectedIndex, so they must match the
        /// order in which the tab pages are added to tabctrl in InitializeComponent.
        /// </summary>
        const int WELCOME = 0;
        const int AGREEMENT = 1;
        const int APPLICATION = 2;
        const int CLOSEAPPS = 3;
        const int TARGET = 4;
        const int AGREEMENT2 = 5;
        const int INSTALL = 6;
        const int DONE = 7;
        /// <summary>
        /// Index of the page being handled; btnForward_Click resyncs it from the tab control, and
        /// btnBack_Click relies on the value left by the last navigation.
        /// </summary>
        int m_index;
        string m_setupname;
        string m_setupversion;
        string m_setupbuild;
        /// <summary>
        /// Caller fields are filled only by GetParams from stim.prm and stay null otherwise. A
        /// non-null m_caller_apppath switches the whole form into host mode.
        /// </summary>
        string m_caller_datapath = null;
        string m_caller_host = null;
        string m_caller_productid = null;
        string m_caller_build = null;
        string m_caller_edition = null;
        bool m_caller_debug = false;
        string m_caller_apppath = null;
        int m_caller_hwnd = 0;
        string m_caller_account = null;
        /// <summary>
        /// Language suffix that GetXMLRaw appends to category names, e.g. "Welcome" becomes
        /// "Welcome_e". SetLanguage overwrites it with the lower-cased combo selection before any
        /// texts are read.
        /// </summary>
        string m_lang = "e";
        /// <summary>
        /// Title for message boxes; replaced by the config's SetupName once config.xml is loaded.
        /// </summary>
        string m_msgtitle = "Setup";
        /// <summary>
        /// List of executable paths, each followed by ';', built by KillMTProcess and replayed by
        /// RestoreClosedApps. null means there is nothing to restart.
        /// </summary>
        string m_closedapps = null;
        /// <summary>
        /// 4 or 5, set by the host combo. It selects terminal.exe vs terminal64.exe, MQL4 vs MQL5
        /// folders and the common-files subfolder.
        /// </summary>
        int m_target;
        string m_targetname;
        /// <summary>
        /// String forms of the target used by the %targetno and %target macros and by the target
        /// attribute filter on PRODUCTS.
        /// </summary>
        string m_targetno;
        /// <summary>
        /// Server folder of the selected product, or a full URL if it contains "://";
        /// ReadProductInfo and CompleteSourceFileURL build download paths from it.
        /// </summary>
        string m_app_localname;
        /// <summary>
        /// False when the product license could not be read or equals the installer's own license;
        /// the second agreement page is then skipped and its checkbox pre-ticked.
        /// </summary>
        bool m_showlicensedialog = true;
        /// <summary>
        /// Forces FindMTFolders to rescan even when lbTargets already has entries; set when the
        /// host changes or patch mode starts.
        /// </summary>
        bool m_targetchanged = true;
        /// <summary>
        /// Mode flags written only by ReadSetupInfo. They choose productinfo_beta.xml or
        /// productinfo_patch.xml, the passcode variant and the _CommonFiles_beta source folder.
        /// </summary>
        bool m_beta = false;
        bool m_patch = false;

        string m_appname;
        string m_appversion;
        string m_appbuild;
        /// <summary>
        /// Raw "what's new" text of the product, read by ReadProductInfo(true) and shown by
        /// label1_Click.
        /// </summary>
        string m_app_whatsnew_rtf;
        /// <summary>
        /// Installer license text loaded in SetLanguage; ReadProductInfo compares the product
        /// license against it to decide whether a second agreement is needed.
        /// </summary>
        string mlicense_rtftext;
        /// <summary>
        /// When non-empty, the first agreement page shows tbCode and requires its text to match
        /// exactly before moving on.
        /// </summary>
        string m_passcode;

        string m_app_vendorurl;
        /// <summary>
        /// Text shown for the vendor link. It defaults to vendorurl and is overridden by
        /// vendorurl_displayed; the click still opens m_app_vendorurl.
        /// </summary>
        string m_app_vendorurl_displayed;
        string m_app_vendorname;
        string m_app_purchaseurl;

        /// <summary>
        /// Semicolon-separated download servers, tried in order by CheckURL until one answers the
        /// ping.
        /// </summary>
        string m_serverlist = "http://download1.example;http://download2.example;http://download3.example;";
        /// <summary>
        /// Product holds the selected product's setup XML, Setup holds config.xml and ProductInfo
        /// holds the product list; all start empty so IsAssigned reports false until they are
        /// loaded.
        /// </summary>
        CXML Product;
        CXML Setup;
        CXML ProductInfo;

        /// <summary>
        /// Download base chosen by CheckURL; null means no server answered, and Load/Shown then
        /// close the form.
        /// </summary>
        string m_url;
        /// <summary>
        /// Common terminal folder under which a copy of STIM is stored by DownloadSTIM.
        /// </summary>
        string m_mtcommonpath;

        public frmMain()
        {
            InitializeComponent();

            // The passcode controls stay hidden until btnForward_Click decides whether the
            // agreement page needs them.
            lblCode.Visible = false;
            tbCode.Visible = false;

            Setup = new CXML();
            Product = new CXML();
            ProductInfo = new CXML();
        }

        /// <summary>
        /// Startup order matters: GetParams decides host mode and the edition combo, and CheckURL
        /// must set m_url before Shown downloads any XML.
        /// </summary>
        private void frmMain_Load(object sender, EventArgs e)
        {
            welcome_subtitle.Text = "";

            // Hide the tab headers
            int ht = 25;
            // Moving the tab control up by the header height (25 pixels) pushes the tab headers
            // out of the client area, so pages change only through the buttons. The buttons, cover
            // panel and language combo are moved by the same amount to keep their placement.
            tabctrl.Top -= ht;
            btnForward.Top -= ht;
            btnBack.Top -= ht;
            // There is nothing to go back to from the welcome page.
            btnBack.Visible = false;
            coverpanel.Top -= ht;
            cmbLang.Top -= ht;

            GetParams();

            m_mtcommonpath = DHCommon.Commons.GetMTCommonFolder();

            CheckURL();
            // Without a server nothing else can work, so the form closes before it is shown.
            if (m_url == null)
            {
                Close();
            }
        }

        private void frmMain_Shown(object sender, EventArgs e)
        {
            // Checked again because Shown can still fire after Close was requested in Load.
            if (m_url == null)
            {
                Close();
            }

            // ReadSetupInfo loads config.xml, which selects a language and so fills all texts.
            // PresetHost then sets the host, and only that sets m_targetname, whose change event
            // lists the products for MT4 or MT5.
            ReadSetupInfo();
            Update();
            PresetHost();
        }

        // ----------------------------------------------------------------------------------------
        private void GetParams()
        {
            // Hidden by default; only a beta edition passed by the caller makes the release/beta
            // choice visible.
            cmbVersions.Visible = false;

            // The parameter file is expected next to the executable.
            string file = AppDomain.CurrentDomain.BaseDirectory;

            // Get calling parameters
            file += "stim.prm";
            try
            {
                string enc = File.ReadAllText(file);

                // The file content is Base64. A null decode result leaves every caller field
                // unset, so the wizard runs in standalone mode.
                enc = DHCommon.Commons.Decode64(enc);
                if (enc == null)
                {
                    return;
                }

                CArgStr args = new CArgStr(enc);
                // More than three arguments are needed. The fields are then consumed strictly in
                // order, each GetString/GetInt taking the next item, so the caller must write them
                // in exactly this sequence.
                if (args.GetArgCount() > 3)
                {
                    m_caller_apppath = args.GetString().ToLower();         // 0: Path
                    m_caller_hwnd = args.GetInt();                         // 1: Hwnd
                    m_caller_account = args.GetString();                   // 2: Account-String

                    m_caller_datapath = args.GetString();                  // 3: Data path (Terminal64.exe installation folder)
                    m_caller_host = args.GetString();                      // 4: Host (MT4/MT5)
                    m_caller_productid = args.GetString();                 // 5: ProductId (MivaDorMT)
                    m_caller_build = args.GetString();                     // 6: Current build installed
                    m_caller_edition = args.GetString().ToLower();         // 7: Edition

                    // An edition containing "beta" preselects "Beta versions" (index 1);
                    // btnForward_Click treats index 1 as a request to reload in beta mode.
                    if (m_caller_edition.IndexOf("beta")>=0)
                    {
                        cmbVersions.Visible = true;
                        cmbVersions.SelectedIndex = 1;
                    }
                    else
                    {
                        cmbVersions.Visible = false;
                        cmbVersions.SelectedIndex = 0;
                    }

                    string debug = args.GetString().ToLower();             // 8: Debugger-Flag (1 or "debug")

                    // Only "debug" or "1" enable debug. Debug keeps stim.prm on disk, and
                    // CopyFiles stops before writing any target files.
                    m_caller_debug = (debug == "debug") || (debug == "1");
                }
                // Deleting the file keeps a later start from reusing these caller parameters. Any
                // exception, including a missing file, skips the delete and leaves the fields as
                // far as they were read.
                if (!m_caller_debug)
                {
                    File.Delete(file);
                }
            }
            catch
            {

            }
        }


        // ----------------------------------------------------------------------------------------
        private bool IsStartedFromHost()
        {
            // Host mode is defined only by the presence of the caller's application path; target
            // search, process closing and page texts all branch on it.
            return (m_caller_apppath != null);
        }

        // ----------------------------------------------------------------------------------------
        private void CheckURL()
        {            
            // m_url stays null unless a server passes the ping, and callers close the form on
            // null.
            m_url = null;
            String response = null;

            // Try a serverlist until a server answers
            CArgStr args = new CArgStr(m_serverlist);
            // serv keeps the first server of the list so a redirect that names it can be rewritten
            // to the server that actually answered.
            String server = args.GetString();
            String serv = server;
            while(server != null)
            {
                // A server counts as alive only if its ping reply contains "Ping". The loop ends
                // when the list is exhausted and GetString returns null.
                response = DHCommon.Commons.HTTPReadTextFile(server + "/products.php?mode=ping");
                if(response != null && response.IndexOf("Ping")>=0)
                {
                    break;
                }

                server = args.GetString();
            }
            if(server == null)
            {
                // No response, notify
                MessageBox.Show("No active installation server found.\nPlease try again later.");
                return;
            }
            String ses = server;
            // The reply's HTML body is the setups path, appended to the answering server after a
            // '/'.
            response = DHCommon.Commons.HTTPReadTextFile(server + "/products.php?mode=getsetupspath");
            server = server + "/" + DHCommon.Commons.HTMLExtractBody(response);

            // Have the path response on the first server loaded, check if a redirect is needed
            response = DHCommon.Commons.HTTPReadTextFile(server + "_redirect.txt");
            // A redirect file holding a full URL replaces the base. The first listed server inside
            // it is swapped for the one that answered, e.g. with list A;B and B answering, "A/x"
            // becomes "B/x/".
            if(response != null)
            {                
                if (response.IndexOf("://") > -1)
                {
                    response = DHCommon.Commons.AddEndSlash(response);
                    server = response.Replace(serv, ses);
                }
                
            }

            m_url = server;
        }

        // ----------------------------------------------------------------------------------------
        private void PresetHost()
        {
            // Runs once; existing items mean the host list was already built.
            if (cmbHost.Items.Count > 0) return;

            cmbHost.Items.Add("MetaTrader 4");
            cmbHost.Items.Add("MetaTrader 5");

            int index = -1;
            // A host named by the caller is selected and locked; otherwise MT4 is preselected and
            // the user may change it. Either way, setting SelectedIndex raises
            // cmbHost_SelectedIndexChanged_1, which sets m_target and fills products and targets.
            if (m_caller_host=="MT4") index = 0;
            else if (m_caller_host == "MT5") index = 1;
            if(index>=0)
            {
                cmbHost.SelectedIndex = index;
                cmbHost.Enabled = false;
            }
            else
            {
                cmbHost.SelectedIndex = 0;
                cmbHost.Enabled = true;
            }
            // Replaces the "initializing" text with the localized Done text as a sign that startup
            // has finished.
            welcome_text.Text = GetXML_Setup("Resource", "Done") + ".";
        }

        /// <summary>
        /// Asks for a folder with localized captions; a null Folder means the dialog was cancelled.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            AddFolder addFolder = new AddFolder();
            addFolder.Captions(GetXML_Setup("Resource", "addfoldertitle"), GetXML_Setup("Resource", "mtdatapath"), GetXML_Setup("Resource", "browsebtn"), GetXML_Setup("Resource", "addbtn"), GetXML_Setup("Resource", "cancelbtn"));
            addFolder.ShowDialog();
            string txt = addFolder.Folder;

            if (txt == null) return;
            // Non-administrators must pick a data folder root. The path must not already contain
            // the MQL4/MQL5 name and must have that folder directly below it, e.g. for MT5
            // "D:\Data\T1" is accepted only if "D:\Data\T1\MQL5" exists. Administrators skip this
            // check.
            if (!IsUserAdministrator())
            {
                string mql = m_target == 4 ? "MQL4" : "MQL5";
                if (txt.IndexOf(mql) > 0 || !Directory.Exists(txt + "\\" + mql))
                {
                    MessageBox.Show(GetXML_Setup("Resource", "Err_Path"), m_msgtitle);
                    return;
                }
            }
            // A folder the user added is checked for installation right away.
            AddTargetFolder(txt, true);
        }

        private void install_subtitle_TextChanged(object sender, EventArgs e)
        {

        }


        private void FindMTFolders()
        {
            // Skips the potentially slow search when targets exist and the host has not changed
            // since the last scan.
            if (lbTargets.Items.Count>0 && !m_targetchanged) return;
            // In host mode the only target is the caller's data folder, checked, and no search is
            // done.
            if (IsStartedFromHost())
            {
                lbTargets.Items.Clear();
                AddTargetFolder(m_caller_datapath, true);
                return;
            }

            // The wait cursor and the tab repaint make the form look busy before the blocking
            // search starts.
            Cursor.Current = Cursors.WaitCursor;
            tabctrl.Update();

            m_targetchanged = false;
            lbTargets.Items.Clear();

            // Search for path using search engine (needs admin rights)
            if (IsUserAdministrator())
            {
                try
                {
                    String procname = m_target == 4 ? "terminal.exe" : "terminal64.exe";
                    String sp = m_target == 4 ? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) : Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                    string[] files = FileDirectorySearch.Search(sp, procname);
                    foreach (string file in files)
                    {
                        string path = file;
                        int i = path.IndexOf(procname);
                        if (i > 0)
                        {
                            path = path.Substring(0, i);
                            AddTargetFolder(path);
                        }
                    }
                }
                catch
                // Ignore errors during searching for mt protocols when no result is found
                { }
            }

            // Search for path in terminal metaquotes object file
            if (!m_patch)
            {
                try
                {
                    string mql = (m_target == 4 ? "MQL4" : "MQL5");
                    string filename = "Object.mqh";
                    var mtpath = System.IO.Directory.GetFiles(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\MetaQuotes\\Terminal", filename, SearchOption.AllDirectories);
                    for (int i = 0; i < mtpath.Length; i++)
                    {
                        int x = mtpath[i].IndexOf(mql);
                        if (x > 0)
                        {
                            // Mt-Version/mql folder found
                            string path = mtpath[i].Substring(0, x);
                            AddTargetFolder(path);
                        }
                    }
                }
                catch
                // Ignore errors during searching for mt protocols when no result is found
                { }
            }
            Cursor.Current = Cursors.Default;
        }

        // Add targets to the list
        private void AddTargetFolder(string value, bool check = false)
        {
            // Duplicates are detected by exact, case-sensitive text, so the same folder found by
            // both searches is listed once.
            for (int i = 0; i < lbTargets.Items.Count; i++)
            {
                if (lbTargets.Items[i].ToString() == value) return;
            }
            lbTargets.Items.Add(value);
            int count = lbTargets.Items.Count;
            // Only the newly added item receives the check state; searched folders arrive
            // unchecked, host and user folders checked.
            lbTargets.SetItemChecked(count - 1, check);
            // Shows search progress on the welcome page as one dot per known target, e.g. three
            // targets give the Welcome text followed by "...".
            string newvalue = GetXML_Setup("Welcome", "Text");
            for (int i = 0; i < count; i++)
            {
                newvalue += ".";
            }
            if (welcome_text.Visible) { welcome_text.Text = newvalue; welcome_text.Update(); welcome_text.Show(); }
            lbTargets.Update();
        }

        private void btnForward_Click(object sender, EventArgs e)
        {
            // Resynced from the tab control. Each case validates the current page and sets the
            // next index; a case that breaks without changing m_index keeps the user on the same
            // page.
            m_index = tabctrl.SelectedIndex;
            string next = GetXML_Setup("Resource", "Fwd");
            string back = GetXML_Setup("Resource", "Bwd");
            switch (m_index)
            {
                case WELCOME:
                    // Beta and patch can only be entered once, from the welcome page. Ctrl or the
                    // beta combo reloads everything as beta, and Shift (administrators only)
                    // reloads as patch with a forced target rescan.
                    if (!m_beta)
                    {
                        if ((Control.ModifierKeys == Keys.Control) || (cmbVersions.SelectedIndex == 1))
                        {
                            ReadSetupInfo(true);
                        }
                        else if (Control.ModifierKeys == Keys.Shift)
                        {
                            if (!IsUserAdministrator())
                            {
                                MessageBox.Show("Please run this application as Administrator in order to use the patch functionalities.");
                            }
                            else
                            {
                                m_targetchanged = true;
                                ReadSetupInfo(false,true);
                            }
                        }
                    }
                    // Patch mode skips the first agreement page.
                    if (!m_patch)
                        m_index = AGREEMENT;
                    else
                        m_index = APPLICATION;
                    break;

                case AGREEMENT:
                    if(mlicense_accept.Checked)
                    {
                        // With a passcode configured, an accepted license is not enough: tbCode
                        // must match it exactly.
                        if(m_passcode != null && m_passcode.Length>0 && tbCode.Text != m_passcode)
                        {
                            MessageBox.Show("Invalid passcode entered.");
                            break;
                        }
                        m_index = APPLICATION;
                    }
                    else
                        MessageBox.Show(GetXML_Setup("Resource", "Err_NoLicense"), m_msgtitle);
                    break;

                case APPLICATION:
                    // A product must be selected. ReadProductInfo(true) then downloads its full
                    // setup data, fills the later pages' texts and runs FindMTFolders.
                    if (lbProducts.SelectedIndex < 0) { MessageBox.Show(GetXML_Setup("Resource", "Err_NoProduct"), m_msgtitle); break; }
                    ReadProductInfo(true);
                    m_index = TARGET;
                    // In host mode the single target is fixed, so the list and the add button are
                    // disabled.
                    if(IsStartedFromHost())
                    {
                        lbTargets.Enabled = false;
                        btnAdd.Enabled = false;
                    }
                    // Holding Shift skips the running-process check. Otherwise
                    // IsMTProcessActive(true) fills lbApps, and any running terminal routes the
                    // user to the close page with restart preselected.
                    if (Control.ModifierKeys == Keys.Shift || !IsMTProcessActive(true))
                        break;
                    close_restart.Checked = true;
                    m_index = CLOSEAPPS;
                    break;

                case CLOSEAPPS:
                    // Closes the terminals, then continues to target selection.
                    KillMTProcess();
                    m_index = TARGET;
                    break;

                case TARGET:
                   // At least one checked target is required. The first checked item decides the
                   // next page: the product agreement, or straight to install when no dialog is
                   // needed.
                   for (int i = 0; i < lbTargets.Items.Count; i++)
                   {
                        if (lbTargets.GetItemChecked(i))
                        {
                            m_index = AGREEMENT2;
                            if (!m_showlicensedialog) m_index = INSTALL;
                            break;
                        }
                    }
                    if (m_index == TARGET) MessageBox.Show(GetXML_Setup("Resource", "Err_NoTargets"), m_msgtitle);
                    break;

                case AGREEMENT2:
                    if (!license_accept.Checked) { MessageBox.Show(GetXML_Setup("Resource", "Err_NoLicense"), m_msgtitle); break; }
                    m_index = INSTALL;
                    break;

                case INSTALL:
                    m_index = DONE;
                    break;

                case DONE:
                    Close();
                    break;
            }

            tabctrl.SelectedIndex = m_index;
            btnForward.Text = next;
            btnBack.Text = back;
            // Back stays hidden up to the product page, so the welcome page and first agreement
            // are not revisited from here.
            btnBack.Visible = (m_index > APPLICATION);
            tabctrl.Update();

            bool showpasscode = (m_passcode != null && m_passcode.Length > 0);

            // The passcode controls appear only on the first agreement page and only when a
            // passcode is configured.
            lblCode.Visible = showpasscode && m_index == AGREEMENT;
            tbCode.Visible = showpasscode && m_index == AGREEMENT;

            // Installation runs synchronously inside this click. On failure the install page stays
            // with its log and done_text gets the error text; on success the wizard jumps to Done
            // and relabels the buttons.
            if (m_index == INSTALL)
            {
                if (!CopyFiles()) { done_text.Text = GetXML_Setup("Complete", "TextError"); return; }
                m_index = DONE;
                next = GetXML_Setup("Resource", "Finish");
                back = GetXML_Setup("Resource", "Next");
                tabctrl.SelectedIndex = m_index;
                btnForward.Text = next;
                btnBack.Text = back;
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // From Done or Target, Back returns to product selection, so another product can be
            // installed in the same session; other pages step back by one.
            if (m_index == DONE) { m_index = APPLICATION; }
            else if (m_index == TARGET) { m_index = APPLICATION; }
            else if (m_index > WELCOME) m_index--;
            tabctrl.SelectedIndex = m_index;
            btnForward.Text = GetXML_Setup("Resource", "Fwd");
            btnBack.Text = GetXML_Setup("Resource", "Bwd");
            // Back is hidden on the welcome and product pages.
            btnBack.Visible = (m_index > WELCOME) & (m_index != APPLICATION);
        }

        // Read main setup xml
        private void ReadSetupInfo(bool reassignbeta=false,bool reassignpatch = false)
        {
            try
            {
                // config.xml is downloaded once; later calls only reload when a beta or patch flag
                // is passed. The flags are copied into m_beta and m_patch before any download
                // depends on them.
                if (!Setup.IsAssigned() || reassignbeta || reassignpatch)
                {
                    m_beta = reassignbeta;
                    m_patch = reassignpatch;
                    string response = DHCommon.Commons.HTTPReadTextFile(m_url + m_setup_internalname + "/config.xml");
                    if (response == null)
                    {
                        Close();
                        MessageBox.Show("No setup data found.\nPlease make sure you are using the latest version of this app.");
                        return;
                    }

                    Setup.Assign(response);
                    
                    m_msgtitle = "MivaDor Installation Manager";
                    m_setupname = GetXML_Setup("Main", "Name");
                    // An empty Main/Name is treated as invalid setup data.
                    if (m_setupname == "") { MessageBox.Show("Invalid setup XML data.", m_msgtitle); Close(); }
                    m_setupversion = GetXML_Setup("Main", "Version");
                    m_setupbuild = GetXML_Setup("Main", "Build");
                    m_msgtitle = GetXML_Setup("Main", "SetupName");
                    // The default passcode; beta and patch modes replace it with their own
                    // variants below.
                    m_passcode = GetXML_Setup("Main", "passcode");
                    // Beta returns right after refilling products, skipping language and build
                    // checks, which already ran on the first load in frmMain_Shown.
                    if(reassignbeta)
                    {
                        FillProductsList(true,false);
                        this.Text += " (Beta versions)";
                        m_passcode = GetXML_Setup("Main", "passcode_beta");
                        return;
                    }
                    else if (reassignpatch)
                    {
                        FillProductsList(false, true);
                        this.Text += " (Patch)";
                        m_passcode = GetXML_Setup("Main", "passcode_patch");
                    }

                    // The region part of the current culture is used as the language key, e.g.
                    // "de-DE" gives "DE". A name without '-' is used whole, because IndexOf
                    // returns -1 and Substring(0) keeps everything.
                    string curlang = CultureInfo.CurrentCulture.Name;
                    int tmp = curlang.IndexOf("-");
                    curlang = curlang.Substring(tmp + 1).ToUpper();

                    // Languages is a semicolon list. The entry equal to the region is preselected,
                    // otherwise the first one. Setting SelectedIndex raises
                    // cmbLang_SelectedIndexChanged, which calls SetLanguage and fills every text.
                    string langs = GetXML_Setup("Main", "Languages");
                    if (langs != null && langs.Length > 0)
                    {
                        CArgStr args = new CArgStr(langs);
                        string lang = args.GetString();
                        int i = 0;
                        int nidx = 0;


                        while (lang!=null)
                        {
                            cmbLang.Items.Add(lang);
                            if (lang.ToUpper() == curlang) nidx = i;

                            i++;
                            lang = args.GetString();
                        }
                        cmbLang.SelectedIndex = nidx;
                    }
                    else
                    {
                        // Without a language list the combo is hidden and SetLanguage falls back
                        // to "en".
                        cmbLang.Visible = false;
                        SetLanguage();
                    }

                    // Both builds must be numeric; a conversion failure ends in the catch below.
                    // When the server build is newer, a standalone run just closes, and a host run
                    // first stores the newer STIM copy through DownloadSTIM.
                    if (Convert.ToInt32(m_setupbuild) > Convert.ToInt32(m_setup_currentbuild))
                    {
                        if (!IsStartedFromHost())
                        {
                            MessageBox.Show(GetXML_Setup("Resource", "Info_NewVersion") + "\n(" + m_setup_currentbuild + "/" + m_setupbuild + ")");
                            Close();
                        }
                        else
                        {
                            MessageBox.Show(GetXML_Setup("Resource", "Info_NewVersionP") + "\n(" + m_setup_currentbuild + "/" + m_setupbuild + ")");
                            DownloadSTIM(true);
                            Close();
                        }
                    }
                    else
                        FillProductsList(false, false);
                }

            }
            catch
            {
                MessageBox.Show("Invalid setup.", m_msgtitle);
                Close();
            }
        }

        // Fill products list
        private void FillProductsList(bool reassignbeta = false, bool reassignpatch = false)
        {
            // The product list is downloaded once unless a mode is reassigned. m_beta takes
            // precedence over m_patch when choosing the file.
            if (!ProductInfo.IsAssigned() || reassignbeta || reassignpatch)
            {
                string url = m_url + m_setup_internalname + "/productinfo.xml";
                if (m_beta)
                {
                    url = m_url + m_setup_internalname + "/productinfo_beta.xml";
                }
                else if(m_patch)
                {
                    url = m_url + m_setup_internalname + "/productinfo_patch.xml";
                }
                string response = DHCommon.Commons.HTTPReadTextFile(url);
                if (response == null)
                {
                    Close();
                    MessageBox.Show("No setup data found.\nPlease make sure you are using the latest version of this app.");
                    return;
                }
              
                ProductInfo.Assign(response);
            }

            lbProducts.Items.Clear();
            // Only PRODUCTS elements whose target equals m_targetname are listed, so nothing
            // appears before a host is chosen. The product matching the caller's productid is
            // preselected, otherwise the first one.
            string data = "PRODUCTS;";
            int selected = -1;
            CXMLElement element = ProductInfo.GetFirstElement(data);
            while (element!=null)
            {
                if(element.Attribute("target").Value() == m_targetname)
                {
                    string value = element.Attribute("name").Value();
                    lbProducts.Items.Add(value);
                    if (m_caller_productid == element.Attribute("productid").Value())
                    {
                        selected = lbProducts.Items.Count - 1;
                    }
                }
                element = ProductInfo.GetNextElement();
            }
            if (selected == -1)
            {
                selected = 0;
            }

            // Setting SelectedIndex raises lbProducts_SelectedIndexChanged, which loads the chosen
            // product's details.
            if (lbProducts.Items.Count > 0)
            {
                lbProducts.SelectedIndex = selected;
            }
            else
            {
                lbProducts.SelectedIndex = -1;
            }

            ValidateProductsList();
        }

        // Product selection
        private int ValidateProductsList()
        {
            // Returns the current selection and clears the detail labels when there is none.
            // Forward is enabled whenever the list has items; the selection handler narrows this
            // further.
            int index = lbProducts.SelectedIndex;
            if (index < 0)
            {
                lblPName.Text = "";
                lblPBuild.Text = "";
                lblPVendorname.Text = "";
                lblPVendorUrl.Text = "";
                app_vendor.Visible = false;
            }
            btnForward.Enabled = (lbProducts.Items.Count > 0);
            return index;
        }

        // Read product info from server
        private void ReadProductInfo(bool applyalldata)
        {
            // The target scan runs on every call, so a host change is picked up before the product
            // pages are prepared.
            FindMTFolders();
            try
            {
                string response = null;

                // Load xml from new structure
                string path = m_app_localname + "/" ;
                // A relative localname is placed under m_url. For localname "P1" the product XML
                // is read from m_url + "P1/P1.xml", falling back to "P1/setup.xml".
                if (path.IndexOf("://") < 0)
                {
                    path = m_url + m_app_localname + "/";
                }
                response = DHCommon.Commons.HTTPReadTextFile(path + m_app_localname + ".xml");
                if (response == null)
                {
                    response = DHCommon.Commons.HTTPReadTextFile(path + "setup.xml");
                }

                if (response == null)
                {
                    MessageBox.Show("No setup data found.", m_msgtitle);
                    Close();
                }

                Product.Assign(response);
                string val = null;

                // Each value from the product XML only overrides the list values set in
                // lbProducts_SelectedIndexChanged when it is non-empty.
                val = GetXML_MT("Main", "name");
                if(val != null && val!= "") m_appname = val;
                // An empty name is invalid data and closes the setup.
                if (m_appname == "") { MessageBox.Show("Invalid XML data.", m_msgtitle); Close(); return; }
                val = GetXML_MT("Main", "version");
                if (val != null && val != "") m_appversion = val;
                val = GetXML_MT("Main", "build");
                if (val != null && val != "") m_appbuild = val;

                val = GetXML_MT("Main", "vendorurl");
                if (val != null && val != "") {
                    m_app_vendorurl = val;
                    m_app_vendorurl_displayed = val;
                }

                val = GetXML_MT("Main", "vendorurl_displayed");
                if (val != null && val != "") m_app_vendorurl_displayed = val;

                val = GetXML_MT("Main", "purchaseurl");
                if (val != null && val != "") m_app_purchaseurl = val;

                val = GetXML_MT("Main", "vendorname");
                if (val != null && val != "") m_app_vendorname = val;


                // With applyalldata false only the header fields are refreshed, which is enough
                // for the selection preview; the rest downloads license, what's-new text and page
                // texts.
                if (!applyalldata) return;
                license_title.Text = GetXML_Setup("License", "Title");
                license_subtitle.Text = GetXML_Setup("License", "Subtitle");
                license_accept.Text = GetXML_Setup("License", "Accept");

                // Read from extra file
                string filename = GetXML_MT("Main", "license");
                if (filename == null || filename == "") filename = "license.rtf";
                string licfile = DHCommon.Commons.HTTPReadTextFile(path + filename);

                // The product license is shown only when it was read and differs from the
                // installer license. Otherwise license_accept is pre-ticked so CopyFiles' license
                // check passes.
                m_showlicensedialog = (licfile != mlicense_rtftext) && (licfile != null);
                if(m_showlicensedialog)
                {                    
                    license_rtf.Rtf = licfile;
                }
                license_accept.Checked = !m_showlicensedialog;
                // Host mode uses the "P" variants of the target texts and locks the target list.
                if (m_caller_datapath == null)
                {
                    target_title.Text = GetXML_Setup("Target", "Title");
                    target_subtitle.Text = GetXML_Setup("Target", "Subtitle");
                    target_text.Text = GetXML_Setup("Target", "Text");
                    lbTargets.Enabled = true;
                    btnAdd.Visible = true;
                }
                else
                {
                    target_title.Text = GetXML_Setup("Target", "TitleP");
                    target_subtitle.Text = GetXML_Setup("Target", "SubtitleP");
                    target_text.Text = GetXML_Setup("Target", "TextP");
                    lbTargets.Enabled = false;
                    btnAdd.Visible = false;
                }

                // App
                filename = GetXML_MT("whatsnew", "RTFFile");
                if (filename == null || filename == "") filename = "whatsnew.rtf";

                // Kept for label1_Click; null if the download fails.
                m_app_whatsnew_rtf = DHCommon.Commons.HTTPReadTextFile(path + filename);

                // Install
                install_title.Text = GetXML_Setup("Install", "Title");
                install_subtitle.Text = GetXML_Setup("Install", "Subtitle");
                install_text.Text = GetXML_Setup("Install", "Text");

                // Complete
                done_title.Text = GetXML_Setup("Complete", "Title");
                done_subtitle.Text = GetXML_Setup("Complete", "Subtitle");
                done_text.Text = GetXML_Setup("Complete", "Text");

            }
            catch
            {
                MessageBox.Show("Invalid setup.", m_msgtitle);
                Close();
            }
        }

        public string GetXML_MT(string cat, string attribute, string defaultvalue = "")
        {
            // Product texts are looked up under MTSetup without a language suffix and expanded
            // with product macros.
            return ReplaceMacrosProduct(GetXMLRaw(Product,"MTSetup",cat, attribute, defaultvalue, false));
        }
        public string GetXML_Setup(string cat, string attribute, string defaultvalue = "")
        {
            bool uselang = true;
            // Only Main, Products and Resources are read without the language suffix. Every other
            // category, including Resource, is looked up as e.g. "Resource_e".
            if(cat == "Main" || cat == "Products" || cat == "Resources") uselang = false;
            return ReplaceMacrosSetup(GetXMLRaw(Setup, "SIM", cat, attribute, defaultvalue, uselang));
        }
        public string GetXMLRaw(CXML xml, string mainnode, string cat, string attribute, string defaultvalue="", bool uselang = true)
        {
            // For example, cat "Welcome" with m_lang "de" looks up element "Welcome_de" under
            // "SIM;". A missing element, attribute or value returns defaultvalue.
            if (uselang && m_lang != "") cat += "_" + m_lang;
            CXMLElement element = xml.GetElementByName(mainnode+";",cat);
            if (element == null) return defaultvalue;
            CXMLAttribute attr = element.Attribute(attribute);
            if (attr == null) return defaultvalue;
            string val = attr.Value();
            if (val == null) return defaultvalue;
            return val;
        }

        private string ReplaceMacrosSetup(string str)
        {
            // Replace with a null value removes the token, so product macros vanish while no
            // product has been selected yet.
            str = str.Replace("%name", m_setupname);
            str = str.Replace("%version", m_setupversion);
            str = str.Replace("%build", m_setupbuild);

            str = str.Replace("%product_name", m_appname);
            str = str.Replace("%product_build", m_appbuild);
            str = str.Replace("%product_version", m_appversion);

            // %targetno must be replaced before %target; in the other order "%targetno" would
            // become "MT4no".
            str = str.Replace("%targetno", m_targetno);
            str = str.Replace("%target", m_targetname);

            str = str.Replace("%arrowsleft", "<<");
            str = str.Replace("%arrowsright", ">>");
            // %br becomes a blank line (two CRLF pairs).
            str = str.Replace("%br", "\r\n\r\n");

            return str;
        }

        private string ReplaceMacrosProduct(string str)
        {
            // The same expansion as for setup texts, but %name, %version and %build refer to the
            // product.
            str = str.Replace("%name", m_appname);
            str = str.Replace("%version", m_appversion);
            str = str.Replace("%build", m_appbuild);

            str = str.Replace("%br", "\r\n\r\n");
            
            str = str.Replace("%targetno", m_targetno);
            str = str.Replace("%target", m_targetname);
            return str;
        }

        private bool CopyFiles()
        {
            // Checked again here because the product agreement page can be skipped with the box
            // pre-ticked.
            if(!license_accept.Checked) { MessageBox.Show(GetXML_Setup("Resource", "Err_NoLicense"), m_msgtitle); return false; }
            // Repaints the install page before the blocking download loop starts.
            Refresh();
            int targets = 0;
            for (int i = 0; i < lbTargets.Items.Count; i++)
            {
                if (lbTargets.GetItemChecked(i)) targets++;
            }
            progressBar.Minimum = 0; progressBar.Value = 0;
            // One progress step per Files element per checked target, e.g. 12 elements and 2
            // targets give a maximum of 24.
            progressBar.Maximum =  CountFilesToCopy() * targets;
            int cancelflag = 0;
            // A failed STIM download counts as one error, but product files are still copied.
            if (!DownloadSTIM(false)) cancelflag++;

            // Debug runs stop here and report success without touching any target folder.
            if (m_caller_debug) return true;
            targets = 0;
            for (int i = 0; i < lbTargets.Items.Count; i++)
            {
                if (lbTargets.GetItemChecked(i))
                {
                    // Each target gets a trailing backslash so the subfolder and file name can be
                    // appended directly.
                    string target = lbTargets.Items[i].ToString() + "\\";
                    string data = "MTSetup;Files;";
                    targets++;
                    AddProtocol("Target #" + targets.ToString() + " -> " + target);
                    CXMLElement element = Product.GetFirstElement(data);
                    while(element != null)
                    {
                        progressBar.Value++;
                        // An element without a name attribute is a section header, logged by its
                        // element name; it still takes a progress step.
                        if(element.Attribute("name") == null)
                        {
                            AddProtocol("--- " + element.Name() + " ----");
                        }
                        else
                        {
                            string src_filename = element.Attribute("name").Value();
                            string dst_filename = element.Attribute("name2").Value();
                            string copyflag = element.Attribute("action").Value();                            
                            string src_subdir = element.Attribute("source").Value();
                            string tgt_subdir = element.Attribute("target").Value();
                            string provider = element.Attribute("provider").Value();
                            string externalsourceurl = element.Attribute("externalsourceurl").Value();
                            bool hasexternalsource = (externalsourceurl != null && externalsourceurl.Length > 0);

                            // Source names use only the common macros; destination names and
                            // target subfolders also get the target-only folder macros, hence the
                            // true flag.
                            src_filename = ReplaceFilenameMacros(src_filename);

                            // Subfolders are normalized to no leading and one trailing slash so
                            // target + subfolder + file joins cleanly.
                            src_subdir = DHCommon.Commons.RemoveLeadSlash(src_subdir);
                            src_subdir = DHCommon.Commons.AddEndSlash(src_subdir);
                            tgt_subdir = DHCommon.Commons.RemoveLeadSlash(tgt_subdir);
                            tgt_subdir = DHCommon.Commons.AddEndSlash(tgt_subdir);

                            // An empty name2 keeps the source file name.
                            if (dst_filename != null && dst_filename != "")
                            {
                                dst_filename = ReplaceFilenameMacros(dst_filename, true);
                            }
                            else
                            {
                                dst_filename = src_filename;
                            }


                            // Common XML data
                            src_subdir = ReplaceFilenameMacros(src_subdir);
                            tgt_subdir = ReplaceFilenameMacros(tgt_subdir, true);

                            // Prepare filenames
                            string remotef = CompleteSourceFileURL(src_subdir, src_filename);

                            // An external source URL replaces the computed server path entirely.
                            if(hasexternalsource) remotef = externalsourceurl;

                            string localf = CompleteTargetFilename(target, tgt_subdir, dst_filename);

                            int res = 0;
                            // An unresolved local or remote path counts as an error. "copy" always
                            // overwrites, "copy_absent" only writes missing files, "delete"
                            // removes the file, and any other action does nothing for that entry.
                            if ((localf == null) | (remotef == null)) res++;
                            else if (copyflag == "copy" || copyflag == "copy_absent")
                            {
                                CreateFolders(target + tgt_subdir);
                                //overwrite or create new
                                
                                if (!File.Exists(localf) || copyflag == "copy")
                                {
                                    if (src_filename != dst_filename) AddProtocol(src_filename + " -> " + dst_filename);
                                    else if(hasexternalsource) AddProtocol(src_filename + " (external source by "+provider+")");
                                    else AddProtocol(src_filename);
                                    // The old file is deleted before downloading so the download
                                    // writes a fresh file.
                                    DeleteFile(localf);
                                    if (!DHCommon.Commons.HTTPDownload(remotef, localf))
                                    {
                                        res++;
                                        AddProtocol(GetXML_Setup("Resource", "Error") + " (File not found or write access error)");
                                    }
                                }
                            }
                            else if (copyflag == "delete")
                            {                                
                                DeleteFile(localf);
                                AddProtocol(src_filename + " - " + GetXML_Setup("Resource", "deleted"));
                            }
                            // Errors from all targets are summed; any error reports the run as
                            // cancelled and returns false.
                            cancelflag += res;
                        }
                        element = Product.GetNextElement();
                    }
                    AddProtocol("");

                }
            }
            bool ret;
            string msg;
            if (cancelflag > 0)
            {
                msg = GetXML_Setup("Resource", "Cancelled");
                MessageBox.Show(GetXML_Setup("Resource", "Err_Copy"), m_msgtitle);
                ret = false;
            }
            else
            {
                msg = GetXML_Setup("Resource", "Done");
                ret = true;
            }
            AddProtocol(msg);
            install_text.Text = msg;
            install_subtitle.Text = msg;
            return ret;
        }

        private bool DownloadSTIM(bool msgdialog)
        {
            // Keeps a versioned copy stim<build>.exe of the installer in the common folder. If
            // that exact build already exists, nothing is downloaded and true is returned.
            bool retres = false;
            try
            {

                AddProtocol("STIM");
                string stimpath = m_mtcommonpath + "Files\\TeldeTro\\STIM";
                CreateFolders(stimpath);
                string localf = stimpath + "\\stim" + m_setupbuild.ToString() + ".exe";
                if (File.Exists(localf))
                {
                    return true;
                }

                //overwrite or create new, over https and checked as STIMUpdate.InstallStimCopy does it
                string updateError;
                // The new executable is fetched over HTTPS and must pass VerifyExecutable; if
                // either step fails, the partial file is deleted and false is returned.
                if (!LORDELIX.AppUpdate.AppUpdater.DownloadHttps(m_url + "_MivaDor_Installation_Manager/STIM.exe", localf, 600000, out updateError)
                    || !new LORDELIX.AppUpdate.AppUpdater(null).VerifyExecutable(localf, false, false, out updateError))
                {
                    DeleteFile(localf);
                    if (msgdialog) MessageBox.Show("Installation manager could not be updated! Please run the application from the website.");
                    AddProtocol(GetXML_Setup("Resource", "Error") + " (" + m_setupname + " could not be installed)");
                    return false;
                }

                // stim.inf records the file name of the current copy.
                File.WriteAllText(stimpath + "\\stim.inf", "stim" + m_setupbuild.ToString() + ".exe");

                retres = true;

                // Removes copies of up to 20 earlier builds, never below 1000, e.g. build 1025
                // deletes stim1005 to stim1024. Deletion errors are ignored by DeleteFile.
                int build = Convert.ToInt32(m_setupbuild);
                int prevbuild = build - 20;
                if (prevbuild<1000) prevbuild = 1000;
                for(int i=prevbuild;i<build;i++)
                {
                    DeleteFile(stimpath + "\\stim"+i.ToString()+".exe");
                }
            }
            catch
            {
                // Any exception returns the result reached so far, so a failure during cleanup
                // still reports the completed download.
                return retres;
            }
            return retres;
        }

        private bool VerifyMTProcessClosed()
        {
            // Asks whether running terminals may be closed. Cancel returns false, and so does a
            // terminal still running after KillMTProcess.
            if (IsMTProcessActive())
            {
                DialogResult result;
                if (IsStartedFromHost())
                    result = MessageBox.Show(GetXML_Setup("Resource", "Err_MTActiveP"), m_msgtitle, MessageBoxButtons.OKCancel);
                else result = MessageBox.Show(GetXML_Setup("Resource", "Err_MTActive"), m_msgtitle, MessageBoxButtons.OKCancel);
                if (result == DialogResult.Cancel) return false;
                KillMTProcess();
                if (IsMTProcessActive()) return false;
            }
            return true;
        }

        private bool IsMTProcessActive(bool collect = false)
        {
            // Process paths are lower-cased and compared with the lower-case exe name, so the
            // match ignores case.
            string target = (m_target == 4 ? "terminal.exe" : "terminal64.exe");
            Cursor.Current = Cursors.WaitCursor;

            int apps = 0;
            // Process data comes from a WMI query over Win32_Process, so executable paths of other
            // processes are available; processes without a path are skipped.
            if (collect) lbApps.Items.Clear();
            using (var searcher = new ManagementObjectSearcher("SELECT Description, ExecutablePath, ProcessID FROM Win32_Process"))
            using (var collection = searcher.Get())
            {
                foreach (var item in collection)
                {
                    string exepath = item["ProcessID"].ToString();
                    exepath = item["ExecutablePath"]?.ToString().ToLower();
                    string desc = item["Description"]?.ToString();
                    if (exepath != null)
                    {
                        if(exepath.IndexOf(target) >= 0)
                        {
                            // In host mode only a terminal under the caller's (lower-cased)
                            // application path counts, and the search stops at the first match.
                            if(IsStartedFromHost())
                            {
                                if (exepath.IndexOf(m_caller_apppath) < 0) continue;
                                apps++;
                                break;
                            }
                            apps++;
                            // Without collect the first match is enough. With collect every match
                            // is listed in lbApps and the close page is shown while scanning.
                            if (!collect) break;
                            tabctrl.SelectedIndex = CLOSEAPPS;
                            tabctrl.Update();
                            lbApps.Items.Add(desc + " (" + exepath + ")");
                            lbApps.Update();
                        }
                    }
                }
            }
            Cursor.Current = Cursors.Default;
            return (apps > 0);
        }

        private string GetProcessFilename(Process process)
        {
            // MainModule can throw for processes the installer may not inspect; the WMI lookup by
            // process id is the fallback, and "" means no path was found.
            try
            {
                return process.MainModule.FileName;
            }
            catch
            {
                using (var searcher = new ManagementObjectSearcher("SELECT ExecutablePath, ProcessID FROM Win32_Process WHERE ProcessId = " + process.Id))
                using (var collection = searcher.Get())
                {
                    foreach (var item in collection)
                    {
                        var pid = item["ProcessID"];
                        var path = item["ExecutablePath"];
                        if (path != null && pid.ToString() == process.Id.ToString())
                            return path.ToString();
                    }
                }
            }
            return "";
        }

        private void KillMTProcess()
        {
            m_closedapps = "";
            string target = (m_target == 4 ? "terminal.exe" : "terminal64.exe");
            foreach (var process in Process.GetProcesses())
            {
                // In host mode only the caller's terminal is stopped: its window title must
                // contain the account string and its path must contain both the caller path and
                // the exe name. It is killed at once and becomes the only entry to restart.
                if (IsStartedFromHost())
                {
                    if (process.MainWindowTitle.IndexOf(m_caller_account) >= 0)
                    {
                        string fn = GetProcessFilename(process).ToLower();
                        if ((fn.IndexOf(m_caller_apppath)>=0) && (fn.IndexOf(target)>=0))
                        {
                            m_closedapps = fn + ";";
                            process.Kill();
                            return;
                        }
                    }
                    continue;
                }
                // Standalone, every terminal process is asked to close its main window;
                // CloseMainWindow only requests this, so a terminal can stay open.
                string filename = GetProcessFilename(process).ToLower();
                if (filename == null || filename == "") continue;
                if (filename.ToLower().IndexOf(target) < 0) continue;
                try 
                {
                    process.CloseMainWindow();
                    m_closedapps += (filename + ";");
                }
                catch
                {

                }
            }
            return;
        }

        private void RestoreClosedApps()
        {
            // Restarts only when the user kept the restart option ticked. The list is cleared
            // afterwards so a second call does nothing.
            if (!close_restart.Checked) return;
            if (m_closedapps == null) return;
            CArgStr args = new CArgStr(m_closedapps);
            string app = args.GetString();
            while(app != null)
            {
                Process.Start(app);
                app = args.GetString();
            }
            m_closedapps = null;
        }

        /// <summary>
        /// Counts every Files element, section headers included, matching the one progress step per
        /// element in CopyFiles.
        /// </summary>
        private int CountFilesToCopy()
        {
            int res = 0;
            string data = "MTSetup;Files;";
            CXMLElement element = Product.GetFirstElement(data);
            while (element != null)
            {
                res++;
                element = Product.GetNextElement();
            }            
            return res;
        }

        // Replace placeholders for names with real filenames
        private string ReplaceFilenameMacros(string str, bool istargetfilename = false)
        {
            // null input returns null, which CompleteTargetFilename and CopyFiles treat as
            // unresolved.
            if (str == null) return null;
            str = str.Replace("%name", m_appname);
            str = str.Replace("%version", m_appversion);
            str = str.Replace("%build", m_appbuild);

            str = str.Replace("%targetno", m_targetno);
            str = str.Replace("%target", m_targetname);

            // Longer tokens must be replaced before their prefixes: %mql before %mq and %experts
            // before %ex. Otherwise "%experts" would become "ex4perts" and "%mql" would become
            // "mq4l".
            if (m_target == 4)
            {
                str = str.Replace("%mql", "MQL4");
                str = str.Replace("%experts", "MQL4/Experts");
                str = str.Replace("%include", "MQL4/Include");
                str = str.Replace("%ex", "ex4");
                str = str.Replace("%mq", "mq4");
                str = str.Replace("%indicators", "MQL4/Indicators");
            }
            else if (m_target == 5)
            {
                str = str.Replace("%mql", "MQL5");
                str = str.Replace("%experts", "MQL5/Experts");
                str = str.Replace("%include", "MQL5/Include");
                str = str.Replace("%ex", "ex5");
                str = str.Replace("%mq", "mq5");
                str = str.Replace("%indicators", "MQL5/Indicators");
            }

            // Folder macros that exist only on the target side are resolved here; MT5 keeps
            // profiles and templates under MQL5, MT4 at the data folder root.
            if(istargetfilename)
            {
                if(m_target == 5)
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
                    str = str.Replace("%common", "/../Common");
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
                    str = str.Replace("%common", "/../Common");
                }
            }

            return str;
        }

        private string CompleteSourceFileURL(string source, string filename)
        {
            if (source == null) return null;
            // %common is never replaced for source paths in ReplaceFilenameMacros, so it arrives
            // here. It points to the shared per-host folder at the server base, e.g. MT5 in beta
            // mode gives m_url + "_CommonFiles_beta/MT5/...".
            if (source.IndexOf("%common")>=0)
            {
                if (m_target == 4) source = source.Replace("%common", "_CommonFiles/MT4");
                else source = source.Replace("%common", "_CommonFiles/MT5");

                if (m_beta) source = source.Replace("_CommonFiles", "_CommonFiles_beta");
                return m_url + source + filename;
            }
            // All other sources live in the product's own server folder.
            return m_url + m_app_localname + "/" + source + filename;
        }

        private string CompleteTargetFilename(string targetfolder, string targetsubdir, string filename)
        {
            // Slashes are converted to backslashes and doubled separators collapsed within each
            // part.
            targetfolder = targetfolder.Replace("/", "\\");
            targetfolder = targetfolder.Replace("\\\\", "\\");
            targetsubdir = targetsubdir.Replace("/", "\\");
            targetsubdir = targetsubdir.Replace("\\\\", "\\");

            // A %desktop subfolder is an absolute path, so the target folder is ignored for that
            // entry.
            if(targetsubdir.IndexOf("%desktop")>=0)
            {
                targetsubdir = targetsubdir.Replace("%desktop", Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
                return targetsubdir + filename;
            }
            else if(targetsubdir.IndexOf("%common")>=0)
            {
                int i = targetsubdir.IndexOf("Terminal");
                if(i>0)
                {
                    targetsubdir = targetsubdir.Substring(0, i) + "Terminal\\Common\\+filename";
                    return targetsubdir;
                }
                return null;
            }
            // The normal case joins the target folder, the normalized subfolder and the file name.
            return targetfolder + targetsubdir + filename;
        }

        private void AddProtocol(string value)
        {
            // Selecting the last entry keeps the newest log line in view.
            lbFiles.Items.Add(value);
            lbFiles.SelectedIndex = lbFiles.Items.Count - 1;
        }

        private void CreateFolders(string path)
        {
            // Paths still holding %desktop are skipped because that token is only resolved in
            // CompleteTargetFilename. Creation errors are ignored; a later download into the
            // folder then fails and is counted there.
            if(path.IndexOf("%desktop") >= 0) return;
            path = path.Replace("\\\\", "\\");
            path = path.Replace("/", "\\");
            try
            {
                Directory.CreateDirectory(path);
            }
            catch
            {
                // Ignore exceptions
            }
        }

        private bool DeleteFile(string filename)
        {
            try
            {
                // File.Delete does not throw for a missing file, so false means the delete itself
                // failed, e.g. because the file is locked.
                File.Delete(filename);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void welcome_title_TextChanged(object sender, EventArgs e)
        {

        }

        private void cmbLang_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetLanguage();
        }

        private void SetLanguage()
        {
            // With nothing selected the language is "en". m_lang is set first because every
            // GetXML_Setup call below depends on it.
            int nsel = cmbLang.SelectedIndex;
            string lang = "EN";
            if (nsel >= 0)
                lang = cmbLang.Items[nsel].ToString();

            lang = lang.ToLower();
            m_lang = lang;

            welcome_title.Text = GetXML_Setup("Welcome", "Title");
            welcome_subtitle.Text = GetXML_Setup("Welcome", "Subtitle");
            welcome_text.Text = GetXML_Setup("Welcome", "Text");

            welcome_visit.Text = GetXML_Setup("Welcome", "VisitText");
            welcome_visit.Tag = GetXML_Setup("Welcome", "VisitURL");

            // In host mode welcome_text is hidden, which also stops AddTargetFolder's progress
            // dots.
            if (IsStartedFromHost()) welcome_text.Visible = false;

            lblHost.Text = GetXML_Setup("Welcome", "Host");

            mlicense_title.Text = GetXML_Setup("License", "Title");
            mlicense_subtitle.Text = GetXML_Setup("License", "Subtitle");
            mlicense_accept.Text = GetXML_Setup("License", "Accept");

            // Read from extra file
            string stimlicfn = GetXML_Setup("License", "RTFFile");
            // The installer license is downloaded again on each language change, so it can differ
            // per language, and ReadProductInfo compares the product license with this latest
            // text.
            mlicense_rtftext  = DHCommon.Commons.HTTPReadTextFile(m_url + m_setup_internalname + "/" + stimlicfn);
            mlicense_rtf.Rtf = mlicense_rtftext;

            // App
            app_title.Text = GetXML_Setup("App", "Title");
            app_subtitle.Text = GetXML_Setup("App", "Subtitle");
            app_vendor.Text = GetXML_Setup("App", "Vendor");

            // Host mode uses the "P" texts and hides the process list, because only the caller's
            // own terminal is closed.
            if (IsStartedFromHost())
            {
                close_title.Text = GetXML_Setup("CloseProcess", "Title");
                close_subtitle.Text = GetXML_Setup("CloseProcess", "SubtitleP");
                close_restart.Text = GetXML_Setup("CloseProcess", "RestartP");
                lbApps.Visible = false;
            }
            else
            {
                close_title.Text = GetXML_Setup("CloseProcess", "Title");
                close_subtitle.Text = GetXML_Setup("CloseProcess", "Subtitle");
                close_restart.Text = GetXML_Setup("CloseProcess", "Restart");
                lbApps.Visible = true;
            }
            if (m_caller_debug)
            {
                Text = m_msgtitle + " (host debug)";
            }
            else if (m_beta)
            {
                Text = m_msgtitle + " (Beta Versions)";
            }
            else
            {
                Text = m_msgtitle;
            }
        }

        private void cmbHost_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void label4_Click(object sender, EventArgs e)
        {

        }

        private void lbProducts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Forward stays disabled until an element with the selected name and the current
            // target is found. Its attributes become the product defaults, which
            // ReadProductInfo(false) may override from the product XML before the labels are
            // filled.
            int index = ValidateProductsList();
            btnForward.Enabled = false;
            if (index < 0) return;
            string selectedproduct = lbProducts.Items[index].ToString();
            CXMLElement element = ProductInfo.GetFirstElement("PRODUCTS;");
            while (element != null)
            {                
                string appname = element.Attribute("name").Value();
                if (appname == selectedproduct && element.Attribute("target").Value() == m_targetname)
                {
                    m_appname = appname;
                    m_appversion = element.Attribute("version").Value();
                    m_appbuild = element.Attribute("build").Value();
                    m_app_localname = element.Attribute("localname").Value();
                    m_app_vendorurl = element.Attribute("vendorurl").Value();
                    m_app_vendorname = element.Attribute("vendorname").Value();
                    m_app_purchaseurl = element.Attribute("purchaseurl").Value();
                    ReadProductInfo(false);
                    lblPName.Text = m_appname + " " + m_appversion;
                    lblPBuild.Text = "Build " + m_appbuild;
                    lblPVendorname.Text = m_app_vendorname;
                    lblPVendorUrl.Text = m_app_vendorurl_displayed;
                    app_vendor.Visible = true;
                    btnForward.Enabled = true;
                    return;
                }
                element = ProductInfo.GetNextElement();
            }
            btnForward.Enabled = false;
        }

        private void cmbHost_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            // A host change invalidates the target list; m_target, m_targetno and m_targetname
            // must be set before products are filtered and folders searched.
            m_targetchanged = true;
            switch (cmbHost.SelectedIndex)
            {
                case 0:
                    m_target = 4;
                    m_targetno = "4";
                    m_targetname = "MT4";
                    break;
                case 1:
                    m_target = 5;
                    m_targetno = "5";
                    m_targetname = "MT5";
                    break;
            }
            FillProductsList();
            FindMTFolders();
        }

        private void label1_Click(object sender, EventArgs e)
        {
            // The full product read is needed to get the what's-new text; it also refreshes the
            // texts of the later pages.
            ReadProductInfo(true);
            frmBuildInfo frm = new frmBuildInfo(GetXML_Setup("WhatsNew", "Title"), GetXML_Setup("WhatsNew", "Subtitle"), m_app_whatsnew_rtf, GetXML_Setup("WhatsNew", "Close"));
            frm.ShowDialog();
        }

        private void lblPVendorUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the real vendor URL, not the displayed text.
            VisitLink(m_app_vendorurl);
        }
        private void VisitLink(string url)
        {
            try
            {
                // Process.Start hands the URL to the shell; any failure is ignored.
                Process.Start(url);
            }
            catch { }
        }

        private void welcome_visit_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Tag holds the VisitURL text set in SetLanguage.
            VisitLink(welcome_visit.Tag.ToString());
        }

        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Terminals closed during installation are restarted when the wizard closes, on
            // success or failure.
            RestoreClosedApps();
        }

        private void btnForward_MouseClick(object sender, MouseEventArgs e)
        {
        }

        private void cmbVersions_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void panel2_Paint(object sender, PaintEventArgs e)
        {

        }

        public bool IsUserAdministrator()
        {
            // Checks the current Windows token for the Administrators role; any exception counts
            // as no administrator, which disables the system-wide terminal search and patch mode
            // and enforces folder checks on added targets.
            bool isAdmin;
            try
            {
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(user);
                isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException)
            {
                isAdmin = false;
            }
            catch (Exception)
            {
                isAdmin = false;
            }
            return isAdmin;
        }
    }
}
