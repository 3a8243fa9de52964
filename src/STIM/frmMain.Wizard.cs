/*
 * Runs the installer wizard form. On load it checks that the installation server is reachable and
 * reads the command-line parameters. On first show it loads the setup XML, presets the MetaTrader
 * host and fills the product tree. The Forward and Back handlers move the shared page index
 * m_index across the tab control's pages (welcome, agreement, product, edition, close-apps,
 * target, license, install, done), checking each page before advancing; the install step runs
 * CopyFiles under a lock. Target data folders come from the caller's data path or a scan of the
 * roaming MetaQuotes Terminal folder, and localized texts are read from the setup XML through
 * GetXML_Setup, which substitutes %-macros.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Management;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Security.Principal;
using LORDELIX;
using LORDELIX.Common;
using LORDELIX.NamedArgs;

namespace STIM
{
    public partial class frmMain : System.Windows.Forms.Form
    {
    		/// <summary>
    		/// Picks the page that follows product and edition selection by setting m_index, which
    		/// the Forward handler then applies to the tab control. The default is TARGET. If the
    		/// app does not need the platform closed, close_restart is unchecked. Otherwise, unless
    		/// Shift was held when leaving the product page, running terminals are checked.
    		/// </summary>
    		private void ContinueAfterProductEdition()
    		{
    			m_index = TARGET;
    			if (!m_app_platform_close_install)
            	{
                	close_restart.Checked = false;
            	}
            	else if (!m_skipeditionprocesscheck)
            	{
                	lbApps.Items.Clear();
                	// Any result other than false sends the wizard to the close-apps page instead
                	// of the target page.
                	if (IsMTProcessActive(true, false) != false)
                	{
                    	m_index = CLOSEAPPS;
                	}
            	}
    		}

        /// <summary>
        /// Runs before the form is shown, so the server check, command-line parsing and default
        /// shared folder are in place before frmMain_Shown reads the setup data.
        /// </summary>
        private void frmMain_Load(object sender, System.EventArgs e)
        {
            welcome_subtitle.Text = "";
            btnBack.Visible = false;
            tabctrl.Top -= 25;
            // SetUpURLs returns false when the server is unreachable or STIMSystem.Init fails; in
            // that case the user is told and the form is closed.
            if (!SetUpURLs())
            {
                MessageBox.Show("No active installation server found.\nPlease try again later.");
                this.Close();
            }
            GetParams();
            // Default shared folder. FindMTFolders may replace it later with a Common folder found
            // next to a detected terminal data folder.
            m_mtcommonpath = Commons.GetMTCommonFolder();
        }

    		/// <summary>
    		/// Order matters: ReadSetupInfo loads the setup XML that PresetHost needs for
    		/// welcome_text through GetXML_Setup. Update() paints the form before the remaining
    		/// calls run.
    		/// </summary>
    		private void frmMain_Shown(object sender, System.EventArgs e)
    		{
    			ReadSetupInfo();
                this.Update();
             	PresetHost();
             	InitializeFamilyUpdates();
             	CleanLegacyProductRecords();
             	RefreshAirCatalog();
             	StartHostUpdateFlow();
    		}

        /// <summary>
        /// Copies the command-line arguments into the m_caller_* fields, which later steer the host
        /// preset, the version list, product preselection and the folder search. With no arguments
        /// it returns at once, so all caller fields keep their defaults and the edition combo stays
        /// hidden.
        /// </summary>
        private void GetParams()
        {
        	cmbEdition.Visible = false;
            if(Program.CommandLine.Count == 0)
            {
                return;
            }
    	    string caller_host = Program.CommandLine.Get("host", null);
    	    m_caller_vendor_dev = Program.CommandLine.Get("vendor_id");
            string caller_vendor_pass = Program.CommandLine.Get("vendor_pass");
            string caller_local_dev = Program.CommandLine.Get("local_dev");
            // A local_dev value is passed to STIMSystem before the vendor credentials are
            // verified.
            if (!string.IsNullOrEmpty(caller_local_dev)) STSPHP.STIMSystem.ReadLocalDev(caller_local_dev);
            // The vendor developer id is kept only when VerifyUser accepts it together with its
            // password. A non-null value later lets FillProductsList show every product type of
            // that vendor. It also keeps the Forward handler from jumping straight to the done
            // page after installing.
            if (!STSPHP.STSPHP.VerifyUser(m_caller_vendor_dev, caller_vendor_pass)) m_caller_vendor_dev = null;
            m_caller_host = caller_host;
            // Lowercased here. The mere presence of this value is what IsStartedFromHost reports.
            m_caller_apppath = Program.CommandLine.Get("host_path")?.ToLower();
            string caller_datapath = Program.CommandLine.Get("data_path");
            // For MT4 and MT5 callers the data path is normalized with platform number 4 or 5; for
            // other hosts it is kept as given.
            m_caller_datapath = (m_caller_host == "MT4" || m_caller_host == "MT5") ? InstallationRecords.NormalizeDataPath(caller_datapath, m_caller_host == "MT4" ? 4 : 5) : caller_datapath;
            m_caller_hwnd	 	= Program.CommandLine.GetInt("hwnd", 0);
            m_caller_account 	= Program.CommandLine.Get("account");
            m_caller_vendorid	= Program.CommandLine.Get("app_vendorid");
            m_caller_productid	= Program.CommandLine.Get("app_productid");
            m_caller_edition 	= Program.CommandLine.Get("app_edition")?.ToLower();
            string pversion 	= Program.CommandLine.Get("pversion");
            m_caller_pversion 	= pversion;
            // A new product version flags a data reload when it differs from the current one. It
            // then replaces STSPHP.ProductVersion, which FillProductsList reads to choose the
            // preferred product.
            if (!string.IsNullOrEmpty(pversion))
            {
            	m_initdatareloadrequired = (STSPHP.STSPHP.ProductVersion != pversion);
            	STSPHP.STSPHP.ProductVersion = pversion;
            }
            string debugparam 	= Program.CommandLine.Get("debug");
            // An edition containing "beta" shows the edition combo with index 1 selected. The
            // Forward handler treats index 1 as a request for the beta setup.
            if (m_caller_edition != null && m_caller_edition.IndexOf("beta") >= 0)
            {
            	cmbEdition.Visible 	= true;
            	cmbEdition.SelectedIndex = 1;
            }
            else
            {
                cmbEdition.Visible 	= false;
	            cmbEdition.SelectedIndex = 0;
            }
            m_caller_debug = HostDebugEnabled(debugparam);
        }

        private bool IsStartedFromHost()
        {
        	// Any non-null host_path, even an empty one, counts as a start from the host.
        	return (m_caller_apppath != null);
        }

        private bool SetUpURLs()
        {
      		// Both checks must pass before the protocol handlers are subscribed, so a failed start
      		// leaves no subscriptions behind.
      		if (!STSPHP.STSPHP.IsReachable()) return false;
      		if (!STSPHP.STIMSystem.Init()) return false;
            STSPHP.STIMSystem.OnProtocolAdd += new EventHandler(STIMSystem_OnProtocolAdd);
            STSPHP.STIMSystem.OnProtocolClear += new System.EventHandler(STIMSystem_OnProtocolClear);
            return true;
        }

        private void STIMSystem_OnProtocolAdd(object sender, System.EventArgs e)
        {
            // Each protocol line is appended and the newest entry selected, which keeps the latest
            // message in view.
            lbProtocol.Items.Add(STSPHP.STIMSystem.Protocol.Text);
            lbProtocol.SelectedIndex = lbProtocol.Items.Count - 1;
        }

        private void STIMSystem_OnProtocolClear(object sender, System.EventArgs e)
        {
            lbProtocol.Items.Clear();
        }

        private void PresetHost()
        {
            // Already filled means a previous call ran, so returning avoids duplicate host
            // entries.
            if (cmbHost.Items.Count > 0)
            {
                return;
            }
            cmbHost.Items.Add("MetaTrader 4");
            cmbHost.Items.Add("MetaTrader 5");
            // The index follows the Add order above: 0 for MT4, 1 for MT5.
            int hostindex = -1;
            if (m_caller_host == "MT4")
            {
                hostindex = 0;
            }
            else if (m_caller_host == "MT5")
            {
                hostindex = 1;
            }
            // A known caller host locks the host combo. The version combo stays editable only when
            // no product version was passed on the command line.
            if (hostindex >= 0)
            {
                cmbHost.SelectedIndex = hostindex;
                cmbHost.Enabled = false;
                cmbVersion.Enabled = string.IsNullOrWhiteSpace(m_caller_pversion);
            }
            else
            {
                // An unknown or missing host defaults to MT5 and leaves both combos editable.
                cmbHost.SelectedIndex = 1;
                cmbHost.Enabled = true;
                cmbVersion.Enabled = true;
            }
            welcome_text.Text = GetXML_Setup("Resource", "Done") + ".";
        }

        /// <summary>
        /// Lets the user add a data folder by hand; the folder is added checked. A null Folder from
        /// the dialog means nothing was chosen.
        /// </summary>
        private void btnAdd_Click(object sender, System.EventArgs e)
        {
            AddFolder maddfolder = new AddFolder();
            maddfolder.Captions(GetXML_Setup("Resource", "addfoldertitle"),
                                GetXML_Setup("Resource", "mtdatapath"),
                                GetXML_Setup("Resource", "browsebtn"),
                                GetXML_Setup("Resource", "addbtn"),
                                GetXML_Setup("Resource", "cancelbtn"));
            maddfolder.ShowDialog();
            string folder = maddfolder.Folder;
            if (folder == null) return;
            // Non-administrators must pick a data folder itself, not something inside MQL4/MQL5.
            // For example, with target 5, "C:\Data\MQL5" is rejected because the name occurs after
            // position 0. "C:\Data" is accepted only if "C:\Data\MQL5" exists.
            if (!IsUserAdministrator())
            {
                string mqlfolder = m_target == 4 ? "MQL4" : "MQL5";
                if (folder.IndexOf(mqlfolder) > 0 || !Directory.Exists(folder + @"\" + mqlfolder))
                {
                    MessageBox.Show(GetXML_Setup("Resource", "Err_Path"), m_msgtitle);
                    return;
                }
            }
            AddTargetFolder(folder, true);
        }

        private void install_subtitle_TextChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the list of target data folders in lbTargets and derives the shared Common
        /// folder. When the list has entries and the target has not changed, it returns unchanged.
        /// Host starts and explicit data paths use only that path; otherwise the roaming MetaQuotes
        /// Terminal folder is scanned.
        /// </summary>
        private void FindMTFolders()
        {
            if (lbTargets.Items.Count > 0 && !m_targetchanged)
            {
                return;
            }
            string rootfolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            rootfolder += @"\MetaQuotes\Terminal";
            string mqlfolder = m_target == 4 ? "MQL4" : "MQL5";
            // With a caller data path, or a start from the host, no disk scan happens. The
            // normalized path is added checked, and only if it contains the MQL4/MQL5 subfolder.
            if (IsStartedFromHost() || !string.IsNullOrWhiteSpace(m_caller_datapath))
            {
            	lbTargets.Items.Clear();
            	// Reset so that the next call rebuilds only after the target changes again.
            	m_targetchanged = false;
            	if (!string.IsNullOrWhiteSpace(m_caller_datapath))
            	{
            		try
            		{
            			string startupDataPath = InstallationRecords.NormalizeDataPath(m_caller_datapath, m_target);
            			if (startupDataPath != null &&
            			    Directory.Exists(Path.Combine(startupDataPath, mqlfolder)))
            			{
            				AddTargetFolder(startupDataPath, true);
            			}
            		}
            		catch (ArgumentException) {}
            		catch (NotSupportedException) {}
            		catch (IOException) {}
            		catch (UnauthorizedAccessException) {}
            	}
               	// This return also skips the Common-folder derivation below, so m_mtcommonpath
               	// keeps the value set during load.
               	return;
            }
            // The wait cursor and tab repaint are shown before the scan, which can take a while on
            // large folder trees.
            Cursor.Current = Cursors.WaitCursor;
            tabctrl.Update();
            m_targetchanged = false;
            lbTargets.Items.Clear();
            // Only administrators search for terminal executables.
            if (IsUserAdministrator())
            {
                // search for exe files
                try
                {
                    string exefilename = m_target == 4 ? "terminal.exe" : "terminal64.exe";
                    List<string> founddirectories = FileDirectorySearch.Search(rootfolder, exefilename);
                    foreach (string found in founddirectories)
                    {
                        string folder = found;
                        // The folder is the text before the executable name. For example,
                        // "...\Terminal\ABC\terminal64.exe" becomes "...\Terminal\ABC\". The
                        // folder is added unchecked.
                        int j = folder.IndexOf(exefilename);
                        if (j > 0)
                        {
                            folder = folder.Substring(0, j);
                            AddTargetFolder(folder);
                        }
                    }
                }
                catch
                {
                }
            }
            // Patch installs skip the MQL include search, so they list only terminal folders found
            // by the admin search.
            if (m_installtype != InstallType.Patch)
            {
	            // search for mql files
	            try
	            {
	                string mqlfilename = "Object.mqh";
	                string[] found = Directory.GetFiles(rootfolder, mqlfilename, SearchOption.AllDirectories);
	                mqlfolder = m_target == 4 ? "MQL4" : "MQL5";
	                for (int i = 0; i < found.Length; i++)
	                {
	                    // The folder is cut before the MQL4/MQL5 part. For example,
	                    // "...\Terminal\ABC\MQL5\Include\Object.mqh" becomes "...\Terminal\ABC\".
	                    // Files under the other platform's MQL folder give no match.
	                    int j = found[i].IndexOf(mqlfolder);
	                    if (j > 0)
	                    {
	                        AddTargetFolder(found[i].Substring(0, j));
	                    }
	                }
	            }
	            catch
	            {
	            }
            }
            // The first listed folder under "Terminal\" whose sibling Common folder exists sets
            // m_mtcommonpath. For example, "...\MetaQuotes\Terminal\ABC\" gives
            // "...\MetaQuotes\Terminal\Common". Candidates without that folder set it to null and
            // the loop tries the next one. If no entry contains the marker, the earlier value
            // stays.
            for (int i = 0; i < lbTargets.Items.Count; i++)
            {
                string folder = lbTargets.Items[i].ToString();
                string marker = @"Terminal" + '\\';
                int pos = folder.IndexOf(marker);
                if (pos >= 0)
                {
                    m_mtcommonpath = folder.Substring(0, pos + marker.Length) + @"Common";
                    if (Directory.Exists(m_mtcommonpath))
                    {
                        break;
                    }
                    else
                    {
                        m_mtcommonpath = null;
                    }
                }
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Adds a folder once, comparing exact, case-sensitive strings, and sets its check state.
        /// The welcome text gets one dot per listed folder as scan progress; for example, three
        /// folders append "...".
        /// </summary>
        private void AddTargetFolder(string value, bool check = false)
        {
            for (int i = 0; i < lbTargets.Items.Count; i++)
            {
                if (lbTargets.Items[i].ToString() == value) return;
            }
            lbTargets.Items.Add(value);
            int cnt = lbTargets.Items.Count;
            lbTargets.SetItemChecked(cnt - 1, check);
            string text = GetXML_Setup("Welcome", "Text");
            for (int i = 0; i < cnt; i++)
            {
                text += ".";
            }
            if (welcome_text.Visible)
            {
                welcome_text.Text = text;
                welcome_text.Update();
                welcome_text.Show();
            }
            lbTargets.Update();
        }

    		/// <summary>
    		/// Async event handler that computes the next page from the current tab into m_index,
    		/// then applies it. Clicks are ignored while CopyFiles runs (m_updatebusy).
    		/// ForwardFamilyUpdates may handle the click instead. A failed check leaves m_index on
    		/// the current page, so the same tab is shown again.
    		/// </summary>
    		private async void btnForward_Click(object sender, System.EventArgs e)
    		{
    			if (m_updatebusy) return;
    			if (await ForwardFamilyUpdates()) return;
            	m_index = tabctrl.SelectedIndex;
      	    	string finishtext           = GetXML_Setup("Resource", "Fwd");
           		string goback               = GetXML_Setup("Resource", "Bwd");
           		switch (m_index)
           		{
           			case WELCOME: //intro
           			    // On the welcome page, Ctrl or edition index 1 reloads the setup as beta.
           			    // Shift reloads it as patch, but only for administrators.
           			    if (m_installtype != InstallType.Beta)
           			    {
           			        if (Control.ModifierKeys == Keys.Control || cmbEdition.SelectedIndex == 1)
           			        {
           			            ReadSetupInfo(InstallType.Beta);
           			        }
           			        else if (Control.ModifierKeys == Keys.Shift)
           			        {
           			            if (!IsUserAdministrator())
           			            {
           			                MessageBox.Show("Please run this application as Administrator in order to use the patch functionalities.");
           			            }
           			            else
           			            {
           			                // Forces FindMTFolders to rescan, because the patch setup
           			                // lists folders differently.
           			                m_targetchanged = true;
           			                ReadSetupInfo(InstallType.Patch);
           			            }
           			        }
           			    }
           			    // Patch installs skip the agreement and passcode page.
           			    if (m_installtype != InstallType.Patch) m_index = AGREEMENT;
           			    else m_index = APPLICATION;
           				break;
           			case AGREEMENT: //passcode
           				if (ConfirmGeneralEula())
           				{
		           				// The passcode is checked only when the setup defines one. It must
		           				// match tbCode exactly.
		           				if (m_passcode != null && m_passcode.Length > 0 && tbCode.Text != m_passcode)
		           				{
		           					MessageBox.Show("Invalid passcode entered.");
		           				}
		           				else m_index = APPLICATION;
		           			}
           				break;
           			case APPLICATION: //select product
           				// Vendor nodes carry no ProductTreeNodeData tag, so selecting a vendor
           				// instead of a product is rejected.
           				if (tvProducts.SelectedNode == null || !(tvProducts.SelectedNode.Tag is ProductTreeNodeData))
           				{
           					MessageBox.Show(GetXML_Setup("Resource", "Err_NoProduct"), m_msgtitle);
           				}
           				else
           				{
           					if(ReadProductInfo(true))
           					{
          						// Shift held while leaving the product page skips the
          						// running-terminal check in ContinueAfterProductEdition.
          						m_skipeditionprocesscheck = Control.ModifierKeys == Keys.Shift;
          						if (PrepareProductEditions())
          						{
          							// The edition page appears only when there is more than one
          							// edition. If reading the product or preparing editions fails,
          							// the wizard stays on the product page.
          							if (m_producteditions.Editions.Count > 1) m_index = PRODUCTEDITION;
          							else ContinueAfterProductEdition();
          						}
           					}
           				}
           				break;
           			case PRODUCTEDITION: //select edition
          				if (lbProductEdition.SelectedIndex < 0)
          				{
          					MessageBox.Show(GetXML_Setup("Resource", "Err_NoEdition"), m_msgtitle);
          				}
          				else
          				{
          					ContinueAfterProductEdition();
          				}
           				break;
           			case CLOSEAPPS: //close apps
           				lbApps.Items.Clear();
           				// Checks again for running terminals; the wizard stays here until none are
           				// running.
           				if (IsMTProcessActive(true, true) != false)
           				{
           					m_index = CLOSEAPPS;
           					tabctrl.SelectedIndex = CLOSEAPPS;
           					tabctrl.Update();
           				}
           				else
           				{
	          				m_index = TARGET;
	          				tabctrl.SelectedIndex = TARGET;
           					tabctrl.Update();
           				}
           				break;
           			case TARGET: //ready to install
           				// Shared "MT" products install to the common folder and need no folder
           				// selection. Other products need at least one checked folder before moving
           				// on.
           				if (m_app_platformname == "MT")
           				{
           					m_index = AGREEMENT2;
           					// The license page is skipped when ReadProductInfo found no EULA or
           					// one that was already accepted.
           					if(!m_showlicensedialog)
           					{
           						m_index = INSTALL;
           					}
           				}
           				else
           				{
		           			for (int i = 0; i < lbTargets.Items.Count; i++)
		           			{
		           				if (lbTargets.GetItemChecked(i))
		           				{
		           				    m_index = AGREEMENT2;
		           				    if(m_showlicensedialog)
		           				    {
	           				            break;
		           				    }
		           				    else
		           				    {
	           				            m_index = INSTALL;
	           				            break;
		           				    }
		           				    
		           				}
		           			}
           				}
           				// An unchanged index means no folder was checked.
           				if (m_index == TARGET)
           				{
               				MessageBox.Show(GetXML_Setup("Resource", "Err_NoTargets"), m_msgtitle);
               			}
           				break;
           			case AGREEMENT2: //license
            			if (!license_accept.Checked)
            			{
            				MessageBox.Show(GetXML_Setup("Resource", "Err_NoLicense"), m_msgtitle);
            			}
            			else
            			{
            				// Records acceptance of this EULA; ReadProductInfo consults
            				// IsLicenseAccepted to decide whether the license page is shown.
            				RememberLicense(m_productEula);
            				m_index = INSTALL;
            			}
           				break;
           			case INSTALL: //installation
              			m_index = DONE;
           				break;
           			case DONE: //finish
              			Close();
           				break;
           		}
            tabctrl.SelectedIndex = m_index;
            btnForward.Text = finishtext;
            btnBack.Text = goback;
            // The back button is hidden up to the product page.
            btnBack.Visible = m_index > APPLICATION;
            tabctrl.Update();
            bool hasPasscode = m_passcode != null && m_passcode.Length > 0;
            // The passcode controls show only on the agreement page and only when a passcode is
            // defined.
            lblCode.Visible = hasPasscode && m_index == AGREEMENT;
            tbCode.Visible = hasPasscode && m_index == AGREEMENT;
            // Reaching the install page starts the copy at once. On failure done_text gets the
            // error text and the tab stays on the install page. On success without a verified
            // vendor developer, the wizard jumps to the done page with the Finish/Next labels;
            // with one, it stays until the next Forward click.
            if (m_index == INSTALL)
            {
				if (!await CopyFiles())
            	{
            		done_text.Text = GetXML_Setup("Complete", "TextError");
            		tabctrl.SelectedIndex = m_index;
            	}
            	else if (m_caller_vendor_dev == null)
            	{
                    m_index = DONE;
                    finishtext = GetXML_Setup("Resource", "Finish");
                    goback = GetXML_Setup("Resource", "Next");
                    tabctrl.SelectedIndex = m_index;
                    btnForward.Text = finishtext;
                    btnBack.Text = goback;
                }
            }
        }

        /// <summary>
        /// Moves m_index back a page, with shortcuts that skip pages the forward path may have
        /// skipped. Clicks are ignored while an update or install runs.
        /// </summary>
        private void btnBack_Click(object sender, System.EventArgs e)
        {
        	if (m_updatebusy)
        		return;
        	if (m_familyupdates)
        	{
        		// In family-update mode, the updates page goes back to the agreement page and the
        		// license page goes back to the updates page. The Forward label shows the install
        		// text when update jobs are pending.
        		if (tabctrl.SelectedIndex == UPDATES || tabctrl.SelectedIndex == AGREEMENT2)
        		{ //from alerts back to 1, from license screen back to alerts
        			m_index =  tabctrl.SelectedIndex == UPDATES ? AGREEMENT : UPDATES;
        			tabctrl.SelectedIndex = m_index;
        			btnForward.Text = (m_index == UPDATES && m_updatejobs.Count > 0) ? UpdateText("InstallButton") : GetXML_Setup("Resource", "Fwd");
        			return;
        		}
            }
            // After a finished install, Back restarts at product selection.
            if (m_index == DONE) //from success we back to start
            {
              	m_index = APPLICATION;
            }
            else if (m_index == TARGET || m_index == CLOSEAPPS || m_index == AGREEMENT2) //back to product or edition select
            {
               	// Returns to literal tab index 3 when the product has more than one edition,
               	// otherwise to index 2.
               	m_index = m_producteditions != null && m_producteditions.Editions.Count > 1 ? 3 : 2;
            }
            else if (m_index > WELCOME)
            {
              	m_index--;
            }
            tabctrl.SelectedIndex = m_index;
            btnForward.Text = GetXML_Setup("Resource", "Fwd");
            btnBack.Text = GetXML_Setup("Resource", "Bwd");
            // Hidden on the first page and on the product page.
            btnBack.Visible = (m_index > WELCOME && m_index != APPLICATION);
        }
 
        /// <summary>
        /// Loads and applies the setup XML for the given install type. It reloads only when no
        /// setup is assigned yet or the type changes, so calls with the same type do nothing. Any
        /// exception shows "Invalid setup." and closes the form.
        /// </summary>
        private void ReadSetupInfo(InstallType type = InstallType.Normal)
        {
            try
            {
                if (!Setup.IsAssigned() || type != m_installtype)
                {
                    m_installtype = type;
                    // The setup is downloaded as config.xml from the application URL of
                    // STIMSystem. A null result means no setup data was found.
                    string text = Commons.HTTPReadTextFile(STSPHP.STIMSystem.URL_App + "config.xml", true);
                    if (text == null)
                    {
                        Close();
                        MessageBox.Show("No setup data found.\nPlease make sure you are using the latest version of this app.");
                        return;
                    }
                    Setup.Assign(text);
                    // Fills the version list from the new setup before the Main values are read.
                    FillVersionList();
                    m_msgtitle = "StereoTrader Installation Manager";
                    m_setupname = GetXML_Setup("Main", "Name");
                    if (m_setupname == "")
                    {
                        MessageBox.Show("Invalid setup XML data.", m_msgtitle);
                        Close();
                    }
                    m_setupversion = GetXML_Setup("Main", "Version");
                    m_setupbuild = GetXML_Setup("Main", "Build");
                    m_passcode = GetXML_Setup("Main", "passcode");
                    // BetaOnly maps "X" to both platforms, "5" to MT5 only and "4" to MT4 only.
                    // Any other value means no beta filtering; FillProductsList uses this to
                    // filter products.
                    string tmptype = GetXML_Setup("Main", "BetaOnly");
                    if (tmptype == "X")
                    {
                        m_betatype = BetaType.Both;
                    }
                    else if (tmptype == "5")
                    {
                        m_betatype = BetaType.MT5Only;
                    }
                    else if (tmptype == "4")
                    {
                        m_betatype = BetaType.MT4Only;
                    }
                    else
                    {
                        m_betatype = BetaType.None;
                    }
                    // Beta setups use their own passcode and return before the language list is
                    // built.
                    if (m_installtype == InstallType.Beta)
                    {
                        FillProductsList();
                        this.Text = this.Text + " (Beta versions)";
                        m_passcode = GetXML_Setup("Main", "passcode_beta");
                        return;
                    }
                    // Patch setups replace the passcode and then still build the language list
                    // below.
                    if (m_installtype == InstallType.Patch)
                    {
                        FillProductsList();
                        this.Text = this.Text + " (Patch)";
                        m_passcode = GetXML_Setup("Main", "passcode_patch");
                    }
                    // Keeps the region part of the culture name, uppercased. For example, "en-US"
                    // gives "US". A name without '-' such as "de" gives IndexOf -1 and
                    // Substring(0), so the result is "DE".
                    string currentlang = System.Globalization.CultureInfo.CurrentCulture.Name;
                    int p = currentlang.IndexOf("-");
                    currentlang = currentlang.Substring(p + 1).ToUpper();
                    string langs = GetXML_Setup("Main", "Languages");
                    if (langs != null && langs.Length > 0)
                    {
                        // Languages is a semicolon list. With "EN;DE" and region "DE", index 1 is
                        // selected; without a match, index 0 is selected.
                        CArgs args = new CArgs(langs, ";");
                        string lang = args.GetNext();
                        int i = 0, index = 0;
                        // A reload (Shift for the patch setup) lists the languages anew.
                        cmbLang.Items.Clear();
                        while (lang != null)
                        {
                            cmbLang.Items.Add(lang);
                            if (lang.ToUpper() == currentlang) index = i;
                            i++;
                            lang = args.GetNext();
                        }
                        cmbLang.SelectedIndex = index;
                    }
                    else
                    {
                        // With no language list, the combo is hidden and SetLanguage is called
                        // directly.
                        cmbLang.Visible = false;
                        SetLanguage();
                    }
                    FillProductsList();
                }
            }
            catch
            {
                MessageBox.Show("Invalid setup.", m_msgtitle);
                Close();
            }
        }

        /// <summary>
        /// Rebuilds the product tree for the current platform and install type, grouped under one
        /// node per vendor. It returns when no platform is set yet. The current product version can
        /// pick a preferred product id that is listed first under vendor "st". Products matching
        /// the caller's vendor and product ids are preselected.
        /// </summary>
        private void FillProductsList()
        {
            if (m_platformname == null) return;
            tvProducts.Nodes.Clear();
            TreeNode preselectNode = null;
            string preferredTerminalProductId = null;
            switch (STSPHP.STSPHP.ProductVersion)
            {
            	case "x26":
            		preferredTerminalProductId = m_platformname == "MT4" ? "st4deploy" : "st5deploy"; break;
            	case "299":
            		preferredTerminalProductId = m_platformname == "MT4" ? "st4ce" : "st5ce"; break;
            }
            STSPHP.STIMSystem.LoadProductInfo();
            for (int i = 0; i < STSPHP.STIMSystem.Vendors; i++)
            {
                TreeNode vnode = null;
                if (STSPHP.STIMSystem.Vendor[i].ProductInfo != null)
                {
                    CXMLElement p = STSPHP.STIMSystem.Vendor[i].ProductInfo.GetFirstElement("products", ";");
                    while (p != null)
                    {
                    	string productid = p.Attribute("id").Value();
            			// Beta filtering keeps only the listed beta product ids. Products without
            			// an id are not filtered.
            			if (m_betatype != BetaType.None && productid != null)
            			{
            				bool skip = false;
             				switch (m_betatype)
     				   		{
              					case BetaType.Both:
              						if (productid != "st4beta" && productid != "st5beta" && productid != "sea5lctoolsmklebe") skip = true;
              						break;
              					case BetaType.MT5Only:
              						if (productid != "st5beta" && productid != "sea5lctoolsmklebe") skip = true;
              						break;
              					case BetaType.MT4Only:
              						if (productid != "st4beta") skip = true;
              						break;
              				}
              				if (skip)
              				{
              					// The iterator must advance before continue; without it the loop
              					// would test the same element forever.
              					p = STSPHP.STIMSystem.Vendor[i].ProductInfo.GetNextElement();
              					continue;
              				}
            			}
                        string platform = p.Attribute("platform").Value();
                        // The "target" attribute is used when "platform" is empty.
                        if (Commons.IsEmpty(platform)) platform = p.Attribute("target").Value();
                        if (!Commons.IsEmpty(platform))
                        {
                            int type = p.Attribute("type").Int();
                            // "MT" marks products shared by both platforms.
                            if (platform == m_platformname || platform == "MT")
                            {
                                // Products match on the numeric value of the install type. A
                                // verified vendor developer sees every type of their own vendor.
                                if (type == (int)m_installtype || m_caller_vendor_dev == STSPHP.STIMSystem.Vendor[i].Id)
                                {
                                    // Vendor nodes are created only when their first matching
                                    // product is added, so every vendor node has at least one
                                    // child.
                                    if (vnode == null)
                                    {
                                        vnode = new TreeNode(STSPHP.STIMSystem.Vendor[i].Name);
                                        tvProducts.Nodes.Add(vnode);
                                    }
                                    TreeNode node = new TreeNode(p.Attribute("name").Value());
                                    node.Tag = new ProductTreeNodeData { VendorIndex = i, Product = p };
            						if (preferredTerminalProductId != null && productid == preferredTerminalProductId &&
            						    STSPHP.STIMSystem.Vendor[i].Id == "st")
            						{
            							vnode.Nodes.Insert(0, node);	
            						}
            						else
            						{
            							vnode.Nodes.Add(node);	
            						}
                                    if (m_caller_productid == productid && STSPHP.STIMSystem.Vendor[i].Id == m_caller_vendorid)
                                    {
                                        preselectNode = node;
                                    }

                                }
                            }
                        }
                        p = STSPHP.STIMSystem.Vendor[i].ProductInfo.GetNextElement();
                    }
                }
            }
            tvProducts.ExpandAll();
            // This is safe because of the rule above: the first vendor node always has a first
            // product node.
            TreeNode defaultNode = tvProducts.Nodes.Count > 0 ? tvProducts.Nodes[0].Nodes[0] : null;
            tvProducts.SelectedNode = preselectNode ?? defaultNode;
            ValidateProductsList();
        }

        /// <summary>
        /// Returns 0 and enables Forward when a product node is selected. Otherwise it clears the
        /// product labels, disables Forward and returns -1.
        /// </summary>
        private int ValidateProductsList()
        {
            bool valid = (tvProducts.SelectedNode != null && tvProducts.SelectedNode.Tag is ProductTreeNodeData);
            if (!valid)
            {
                lblPName.Text = "";
                lblPBuild.Text = "";
                lblPVendorname.Text = "";
                lblPVendorUrl.Text = "";
                app_vendor.Visible = false;
            }
            btnForward.Enabled = valid;
            if (!valid) return -1;
            return 0;
        }

        /// <summary>
        /// Shows RTF as white 10-point Segoe UI text. Every \fsN becomes \fs20 (RTF counts
        /// half-points, so 20 means 10 pt); for example, \fs24 becomes \fs20. Highlight and
        /// background color commands are removed. All text is then colored white and the caret
        /// returns to the start.
        /// </summary>
        private static void SetRtfWhite10(RichTextBox box, string rtf)
        {
            try
            {
                box.Font = new Font("Segoe UI", 10, GraphicsUnit.Point);
                if (rtf != null)
                {
                    rtf = RtfFonts.UseSegoeUI(rtf);
                    rtf = System.Text.RegularExpressions.Regex.Replace(rtf, @"\\fs\d+", @"\fs20");
                    rtf = System.Text.RegularExpressions.Regex.Replace(rtf, @"\\(highlight|chcbpat|cb)\d+", "");
                }
                box.Rtf = rtf;
                if (box.TextLength > 0)
                {
                    box.SelectAll();
                    box.SelectionColor = Color.White;
                    box.Select(0, 0);
                }
            }
            catch
            {
                // The fallback assigns the current rtf value, which is already the rewritten text
                // if the failure came after the rewriting.
                box.Rtf = rtf;
            }
        }

        /// <summary>
        /// Prepares the license, target, install and done pages for the selected product.
        /// FindMTFolders runs first even when applyalldata is false. It returns false only when the
        /// EULA could not be loaded. An exception shows a message and closes the form, yet the
        /// method still returns true.
        /// </summary>
        private bool ReadProductInfo(bool applyalldata)
        {
            FindMTFolders();
            try
            {
                string url = m_app_url + m_app_localname + "/";
                if (!applyalldata)
                {
                    return true;
                }
                license_title.Text = GetXML_Setup("License", "Title");
                license_subtitle.Text = GetXML_Setup("License", "Subtitle");
                license_accept.Text = GetXML_Setup("License", "Accept");
                bool eulaloadfailed;
                m_productEula = LoadLicenseDocument(url + "eula.rtf", out eulaloadfailed);
                // A null document with eulaloadfailed false stops with a warning. A null document
                // with eulaloadfailed true continues without a license page.
                if (m_productEula == null && !eulaloadfailed)
                {
                    MessageBox.Show(UpdateText("EulaLoadFailed"), m_msgtitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                m_showlicensedialog = m_productEula != null && !IsLicenseAccepted(m_productEula);
                if (m_showlicensedialog)
                {
                    SetRtfWhite10(license_rtf, m_productEula.Text);
                }
                // Pre-checked when no license page is shown, so the acceptance check never blocks.
                license_accept.Checked = !m_showlicensedialog;
                bool mtshared = (m_app_platformname == "MT");
                // The folder table is editable for non-shared products when no folder was found,
                // or when there is neither a host start nor a caller data path. For example, a
                // host start that found one folder shows the fixed "P" texts instead.
                bool showtargettable = (!mtshared) &&
                   (lbTargets.Items.Count == 0 || (!IsStartedFromHost() && String.IsNullOrEmpty(m_caller_datapath)));
                lbTargets.Visible = !mtshared;
                lbTargets.Enabled = showtargettable;
                btnAdd.Visible = showtargettable;
                btnAdd.Enabled = showtargettable;
                btnAdd.Text = GetXML_Setup("Resource", "addfolderbtn", "Add folder ...");
                if (mtshared)
                {
                	target_title.Text = GetXML_Setup("Target", "Title");
                	target_subtitle.Text = GetXML_Setup("Target", "SubtitleCommon", m_lang == "de" ? "Gemeinsamer MetaTrader-Ordner" : "Shared MetaTrader folder");
                	target_text.Text = m_mtcommonpath;
                }
                else if (showtargettable)
                {
	                target_title.Text = GetXML_Setup("Target", "Title");
	                target_subtitle.Text = GetXML_Setup("Target", "Subtitle");
	                target_text.Text = GetXML_Setup("Target", "Text");
                }
                else
                {
	                target_title.Text = GetXML_Setup("Target", "TitleP");
	                target_subtitle.Text = GetXML_Setup("Target", "SubtitleP"); 
	                target_text.Text = GetXML_Setup("Target", "TextP");
                }
                install_title.Text = GetXML_Setup("Install", "Title");
                install_subtitle.Text = GetXML_Setup("Install", "Subtitle");
                install_text.Text = GetXML_Setup("Install", "Text");
                done_title.Text = GetXML_Setup("Complete", "Title");
                done_subtitle.Text = GetXML_Setup("Complete", "Subtitle");
                done_text.Text = GetXML_Setup("Complete", "Text");
            }
            catch
            {
                MessageBox.Show("Invalid setup.", m_msgtitle);
                Close();
            }
            return true;
        }

        /// <summary>
        /// Reads a setup text and applies the setup macros. Only the categories named exactly
        /// "Main", "Products" and "Resources" skip the language suffix. "Resource", which holds the
        /// button and error texts, is read from its language-suffixed category.
        /// </summary>
        public string GetXML_Setup(string cat, string attribute, string defaultvalue = "")
        {
            bool uselang = true;
            if (cat == "Main" || cat == "Products" || cat == "Resources") uselang = false;
            return ReplaceMacrosSetup(GetXMLRaw(Setup, "SIM", cat, attribute, defaultvalue, uselang));
        }

        /// <summary>
        /// Fills cmbVersion and m_versionids from semicolon lists, using the "Versions" category or
        /// else "Version". The lists pair by position, so m_versionids[i] is the id of item i.
        /// Entries with a blank name or id are skipped; for example, names "A;B;" with ids "1;2;3"
        /// give two items.
        /// </summary>
        private void FillVersionList()
        {
            string names = GetXMLRaw(Setup, "SIM", "Versions", "Name", "", false);
            string ids = GetXMLRaw(Setup, "SIM", "Versions", "Ids", "", false);
            if (string.IsNullOrEmpty(names) || string.IsNullOrEmpty(ids))
            {
                names = GetXMLRaw(Setup, "SIM", "Version", "Name", "", false);
                ids = GetXMLRaw(Setup, "SIM", "Version", "Ids", "", false);
            }

            string[] versionNames = names.Split(';');
            string[] versionIds = ids.Split(';');
            int itemCount = Math.Min(versionNames.Length, versionIds.Length);
            cmbVersion.Items.Clear();
            m_versionids.Clear();

            for (int i = 0; i < itemCount; i++)
            {
                string versionName = versionNames[i].Trim();
                string versionId = versionIds[i].Trim();
                if (versionName == "" || versionId == "") continue;
                cmbVersion.Items.Add(versionName);
                m_versionids.Add(versionId);
            }

            if (m_versionids.Count == 0) return;
            int selectedIndex = 0;

            // A caller version that is not in the list leaves nothing selected.
            if (!string.IsNullOrEmpty(m_caller_pversion))
            {
                selectedIndex = m_versionids.IndexOf(m_caller_pversion);
                if (selectedIndex < 0) return;
            }

            cmbVersion.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Finds the element named cat under mainnode, with a "_" language suffix when uselang is
        /// set and a language is active. Its value is parsed for attribute="value". For example,
        /// Title="Install" Text="Hi" returns "Hi" for Text. The match must start at the beginning
        /// or after whitespace, so Text does not match inside SubText. Values cannot contain double
        /// quotes; a missing element or attribute returns defaultvalue.
        /// </summary>
        public string GetXMLRaw(LORDELIX.CXML xml, string mainnode, string cat, string attribute, string defaultvalue = "", bool uselang = true)
        {
            if (uselang && m_lang != "") cat = cat + "_" + m_lang;
            CXMLElement el = xml.GetElementByName(mainnode + ";", cat, ";");
            if (el == null)
            {
                return defaultvalue;
            }
            Match mt = Regex.Match(el.Value(), @"(?:^|\s)" + Regex.Escape(attribute) + @"=""([^""]*)""");
            if (!mt.Success)
            {
                return defaultvalue;
            }
            return mt.Groups[1].Value;
        }

        /// <summary>
        /// Longer macros are replaced before their prefixes. If %target ran before %targetno,
        /// "%targetno" would become the platform name followed by "no". A null field removes the
        /// macro, as string.Replace treats a null replacement as empty.
        /// </summary>
        private string ReplaceMacrosSetup(string str)
        {
            str = str.Replace("%name", m_setupname);
            str = str.Replace("%version", m_setupversion);
            str = str.Replace("%build", m_setupbuild);
            str = str.Replace("%product_name", m_app_name);
            str = str.Replace("%product_build", m_app_build);
            str = str.Replace("%product_version", m_app_version);
            str = str.Replace("%targetno", m_platformno);
            str = str.Replace("%target", m_platformname);
            str = str.Replace("%platformno", m_platformno);
            str = str.Replace("%platform", m_platformname);
            str = str.Replace("%arrowsleft", "<<");
            str = str.Replace("%arrowsright", ">>");
            str = str.Replace("%br", "\r\n\r\n");
            return str;
        }

        /// <summary>
        /// Same as the setup variant, but %name, %version and %build take the product's values and
        /// keep the same prefix order.
        /// </summary>
        private string ReplaceMacrosProduct(string str)
        {
            str = str.Replace("%name", m_app_name);
            str = str.Replace("%version", m_app_version);
            str = str.Replace("%build", m_app_build);
            str = str.Replace("%br", "\r\n\r\n");
            str = str.Replace("%targetno", m_platformno);
            str = str.Replace("%target", m_platformname);
            str = str.Replace("%platformno", m_platformno);
            str = str.Replace("%platform", m_platformname);
            return str;
        }

    		/// <summary>
    		/// Runs CopyFilesCore under the installation lock. If the lock cannot be taken, it
    		/// shows a message and returns false. While copying, m_updatebusy blocks both
    		/// navigation handlers and the controls are disabled.
    		/// </summary>
    		private async System.Threading.Tasks.Task<bool> CopyFiles()
    		{
    			if (!AcquireInstallationLock())
    			{
    				MessageBox.Show(UpdateText("InstallationBusy"), m_msgtitle);
    				return false;
    			}
    			m_updatebusy = true;
    			btnForward.Enabled = btnBack.Enabled = cmbLang.Enabled = false;
    			try
    			{
    				return await CopyFilesCore();
    			}
    			finally
    			{
    				if (m_index == INSTALL)
    					RefreshAirCatalog();
    				m_updatebusy = false;
    				btnForward.Enabled = btnBack.Enabled = cmbLang.Enabled = true;
    				m_updatelock.ReleaseMutex();
    				m_updatelock.Dispose();
    				m_updatelock = null;
    			}
    		}
    }
}
