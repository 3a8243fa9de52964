/*
 * Runs the license-acceptance and product-family update part of the setup wizard. When the form
 * was started from a qualifying host, StartHostUpdateFlow leads through the general EULA page.
 * CheckFamilyUpdates then reads the product catalogue, BuildFamilyUpdates plans update jobs for
 * outdated product records in each host instance, and ShowUpdateOverview shows the UPDATES tab.
 * ForwardFamilyUpdates handles the Forward button on these pages: it walks through any unaccepted
 * update licenses on the AGREEMENT2 tab before running the jobs, or hands over to
 * ContinueNormalInstallation. Accepted EULAs are remembered by hash for the session and, through
 * EulaRecords, in a license store folder, and loaded or missing EULA URLs are cached.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.IO;
using System.IO.Pipes;
using System.Management;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;

using LORDELIX.Common;
using STSPHP;
using System.Threading.Tasks;

namespace STIM
{
	public partial class frmMain : System.Windows.Forms.Form
	{
		/// <summary>
		/// Win32 DWM call that sets one window attribute; the value is passed by reference together
		/// with its size in bytes, and the return value is an HRESULT.
		/// </summary>
		[DllImport("dwmapi.dll")]
		public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

		/// <summary>
		/// General EULA loaded by LoadGeneralEula; null when loading failed, and ConfirmGeneralEula
		/// retries the load in that case.
		/// </summary>
		private EulaDocument m_generalEula;
		private EulaDocument m_productEula;
		/// <summary>
		/// Cache for LicenseStoreFolder, filled on its first call.
		/// </summary>
		private string m_licensestore;
		/// <summary>
		/// Tab index of the update overview page; it follows DONE (8), so it is outside the normal
		/// wizard sequence.
		/// </summary>
		private const int UPDATES = 9;
		private const string AirBuildInfoUrl = "https://app.vendor.example/st_air_app/build.inf";
		/// <summary>
		/// Set by InitializeFamilyUpdates only when every caller condition holds, and cleared by
		/// ContinueNormalInstallation or for Patch installs; ForwardFamilyUpdates and
		/// TranslateFamilyUpdatePage do nothing while it is false.
		/// </summary>
		private bool m_familyupdates;
		/// <summary>
		/// Family key compared with catalogue record families; InitializeFamilyUpdates sets it to
		/// "299" when the caller gave no pversion.
		/// </summary>
		private string m_updatefamily;
		/// <summary>
		/// While set, FamilyUpdates_FormClosing cancels closing, ShowUpdateOverview keeps Forward
		/// disabled, and ForwardFamilyUpdates returns true without acting.
		/// </summary>
		private bool m_updatebusy;
		private bool m_updatefinished;
		private bool m_updateinterrupted;
		/// <summary>
		/// True when planning produced no jobs but did produce warnings, or when the check threw;
		/// it selects the CheckFailed texts on the overview page.
		/// </summary>
		private bool m_updatecheckfailed;
		/// <summary>
		/// Position in m_updatelicenses of the license shown on AGREEMENT2; reset to 0 before each
		/// pass over the licenses.
		/// </summary>
		private int m_updatelicenseindex;
		private UpdateTerminals m_updateterminals;
		private bool m_restoreUpdateTerminalsOnClose;
		/// <summary>
		/// Released and disposed when the form closes, provided no update is busy.
		/// </summary>
		private Mutex m_updatelock;
		/// <summary>
		/// Tab indices of the wizard pages; m_index is kept equal to tabctrl.SelectedIndex whenever
		/// this code switches tabs.
		/// </summary>
		private const int WELCOME = 0;
		private const int AGREEMENT = 1;
		private const int APPLICATION = 2;
		private const int PRODUCTEDITION = 3;
		private const int CLOSEAPPS = 4;
		private const int TARGET = 5;
		private const int AGREEMENT2 = 6;
		private const int INSTALL = 7;
		private const int DONE = 8;
		private int m_index;
		private string m_setupname;
		private string m_setupversion;
		private string m_setupbuild;
		private string m_caller_datapath;
		private string m_caller_host;
		private string m_caller_productid;
		private string m_caller_vendorid;
		private string m_caller_edition;
		private string m_caller_pversion;
		private bool m_initdatareloadrequired;
		private bool m_caller_debug;
		private string m_caller_apppath;
		private string m_caller_resolvedapppath;
		private int m_caller_hwnd;
		private string m_caller_account;
		private string m_caller_vendor_dev;
		private string m_closedapps;
		private InstallType m_installtype;
		private int m_target;
		private string m_platformname;
		private string m_platformno;
		private string m_app_name;
		private string m_app_id;
		private string m_app_version;
		private string m_app_build;
		private string m_app_platformname;
		private bool m_app_platform_close_install;
		private string m_app_whatsnew;
		private string mlicense_rtftext;
		/// <summary>
		/// When non-empty, tbCode must match it before the AGREEMENT page can be left;
		/// ForwardFamilyUpdates may replace it with the beta passcode.
		/// </summary>
		private string m_passcode;
		private BetaType m_betatype;
		private string m_app_url;
		private string m_app_localname;
		private string m_app_urlproduct;
		private string m_app_vendorurl_displayed;
		private string m_app_description;
		private string m_app_vendorname;
		private string m_app_urlpurchase;
		private ProductEditionSetup m_producteditions;
		private bool m_skipeditionprocesscheck;
		private LORDELIX.CXML Setup;
		private LORDELIX.CXML ProductSetupXML;
		private string m_mtcommonpath;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabPage tabProductEdition;
		private System.Windows.Forms.Panel panelProductEdition;
		private System.Windows.Forms.Label productedition_title;
		private System.Windows.Forms.Label productedition_subtitle;
		private System.Windows.Forms.Label productedition_label;
		private System.Windows.Forms.ListBox lbProductEdition;
		private System.Windows.Forms.PictureBox imageProductEdition;
		private System.Windows.Forms.TabPage tabUpdates;
		private System.Windows.Forms.Label updates_title;
		private System.Windows.Forms.ListView updates_list;
		private System.Windows.Forms.Label updates_notice;
		private System.Windows.Forms.Label updates_status;
		private System.Windows.Forms.ColumnHeader updateProduct;
		private System.Windows.Forms.ColumnHeader updateInstalled;
		private System.Windows.Forms.ColumnHeader updateAvailable;
		private System.Windows.Forms.ColumnHeader updateTarget;
		private System.Windows.Forms.TabControl tabctrl;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.TabPage tabPage5;
		private System.Windows.Forms.TabPage tabPage6;
		private System.Windows.Forms.PictureBox image1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TextBox welcome_title;
		private System.Windows.Forms.TextBox welcome_subtitle;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Button btnAdd;
		private System.Windows.Forms.CheckedListBox lbTargets;
		private System.Windows.Forms.TextBox target_text;
		private System.Windows.Forms.TextBox target_title;
		private System.Windows.Forms.TextBox target_subtitle;
		private System.Windows.Forms.PictureBox image2;
		private System.Windows.Forms.OpenFileDialog openFileDlg;
		private System.Windows.Forms.SaveFileDialog saveDlg;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.RichTextBox license_rtf;
		private System.Windows.Forms.TextBox license_title;
		private System.Windows.Forms.TextBox license_subtitle;
		private System.Windows.Forms.CheckBox license_accept;
		private System.Windows.Forms.Panel panel6;
		private System.Windows.Forms.ListBox lbFiles;
		private System.Windows.Forms.TextBox install_text;
		private System.Windows.Forms.TextBox install_title;
		private System.Windows.Forms.TextBox install_subtitle;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Panel panel7;
		private System.Windows.Forms.TextBox done_text;
		private System.Windows.Forms.TextBox done_title;
		private System.Windows.Forms.TextBox done_subtitle;
		private System.Windows.Forms.PictureBox image3;
		private System.Windows.Forms.TabPage tabPage7;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TextBox app_title;
		private System.Windows.Forms.TextBox app_subtitle;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.TabPage tabPage8;
		private System.Windows.Forms.Panel panel8;
		private System.Windows.Forms.CheckBox mlicense_accept;
		private System.Windows.Forms.RichTextBox mlicense_rtf;
		private System.Windows.Forms.TextBox mlicense_title;
		private System.Windows.Forms.TextBox mlicense_subtitle;
		private System.Windows.Forms.TreeView tvProducts;
		private System.Windows.Forms.Label app_vendor;
		private System.Windows.Forms.Label lblPBuild;
		private System.Windows.Forms.Label lblPName;
		private System.Windows.Forms.LinkLabel lblPVendorUrl;
		private System.Windows.Forms.Label lblPVendorname;
		private System.Windows.Forms.ComboBox cmbHost;
		private System.Windows.Forms.Label lblHost;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.LinkLabel welcome_visit;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.CheckBox close_restart;
		private System.Windows.Forms.ListBox lbApps;
		private System.Windows.Forms.TextBox close_title;
		private System.Windows.Forms.TextBox close_subtitle;
		private System.Windows.Forms.TextBox welcome_text;
		private System.Windows.Forms.ComboBox cmbEdition;
		private System.Windows.Forms.Label lblCode;
		private System.Windows.Forms.TextBox tbCode;
		private System.Windows.Forms.Button btnDeploy;
		private System.Windows.Forms.Button btnDeploySub;
		private System.Windows.Forms.LinkLabel linkPurchase;
		private System.Windows.Forms.Label lblPDescription;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ListBox lbProtocol;
		private System.Windows.Forms.Panel panel9;
		private System.Windows.Forms.ComboBox cmbLang;
		private System.Windows.Forms.Button btnForward;
		private System.Windows.Forms.Button btnBack;
		private System.Windows.Forms.ComboBox cmbVersion;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// The folder is built from m_mtcommonpath, or from the common folder when that is null,
		/// and cached on the first call, so later changes to m_mtcommonpath have no effect.
		/// </summary>
		private string LicenseStoreFolder()
		{
			if (m_licensestore == null)
			m_licensestore = Path.Combine(m_mtcommonpath ?? Commons.GetMTCommonFolder(), "Files", "STMTx", "STIM2", "Licenses");
			return m_licensestore;
		}

		/// <summary>
		/// Consults a negative cache of missing URLs first, then the document cache, then
		/// EulaRecords.Load. Only a null result flagged notFound is added to the missing set, so a
		/// null load without that flag is retried on the next call.
		/// </summary>
		private EulaDocument LoadLicenseDocument(string url, out bool notFound)
			{
			notFound = m_absenteulas.Contains(url);
			if (notFound)
				return null;
			EulaDocument cached;
			if (m_eulacache.TryGetValue(url, out cached))
				return cached;
			var document = EulaRecords.Load(url, out notFound);
			if (document != null)
				m_eulacache[url] = document;
			else if (notFound)
				m_absenteulas.Add(url);
			return document;
			}

		private bool IsLicenseAccepted(EulaDocument document)
			{
			// A null document is never accepted. Acceptance comes from this session's hash set, or
			// from the license store, and the store is consulted only when the form was started
			// from the host.
			return document != null && (m_sessioneulas.Contains(document.Hash) || IsStartedFromHost() && EulaRecords.IsAccepted(LicenseStoreFolder(), document));
			}

		private void LoadGeneralEula()
			{
			bool notFound;
			// Pull the general EULA URL from the setup XML and reset its negative-cache entry.
			string url = STIMSystem.URL_App + GetXML_Setup("License", "RTFFile", "");
			// Removing the URL from the missing set forces a fresh load, so a later reload can
			// recover from an earlier not-found result.
			m_absenteulas.Remove(url);
			m_generalEula = LoadLicenseDocument(url, out notFound);
			mlicense_rtftext = m_generalEula == null ? null : m_generalEula.Text;
			// Without a document the accept box is disabled, so empty text cannot be accepted.
			mlicense_accept.Enabled = m_generalEula != null;
			mlicense_accept.Checked = IsLicenseAccepted(m_generalEula);
			if (m_generalEula != null)
				SetRtfWhite10(mlicense_rtf, m_generalEula.Text);
			else
				{
				mlicense_rtf.Clear();
				mlicense_subtitle.Text = UpdateText("EulaLoadFailed");
				}
			}

		/// <summary>
		/// Does nothing for null or already accepted documents. If persisting fails with an IO or
		/// access error, a warning is shown, but the hash is still added for the session so the
		/// user is not asked again in this run.
		/// </summary>
		private void RememberLicense(EulaDocument document)
			{
			if (document == null || IsLicenseAccepted(document))
				return;
			try
				{
				EulaRecords.Accept(LicenseStoreFolder(), document);
				}
			catch (IOException)
				{
				MessageBox.Show(UpdateText("EulaSaveFailed"), m_msgtitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			catch (UnauthorizedAccessException)
				{
				MessageBox.Show(UpdateText("EulaSaveFailed"), m_msgtitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			m_sessioneulas.Add(document.Hash);
			}

		/// <summary>
		/// Returns true only when the general EULA is loaded and its box is ticked, and then
		/// records the acceptance. In every other case it shows a message and returns false.
		/// </summary>
		private bool ConfirmGeneralEula()
			{
			if (m_generalEula == null)
				LoadGeneralEula();
			if (m_generalEula == null)
				{
				MessageBox.Show(UpdateText("EulaLoadFailed"), m_msgtitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
				}
			if (!mlicense_accept.Checked)
				{
				MessageBox.Show(GetXML_Setup("Resource", "Err_NoLicense", ""), m_msgtitle);
				return false;
				}
			RememberLicense(m_generalEula);
			return true;
			}

		/// <summary>
		/// Entry into the update flow. Holding Shift alone or Control alone skips it, but because
		/// ModifierKeys is compared for equality, holding both does not.
		/// </summary>
		private void StartHostUpdateFlow()
			{
			if (!m_familyupdates || ModifierKeys == Keys.Shift || ModifierKeys == Keys.Control)
				{
				return;
				}
			// Edition index 1 switches the setup info to the beta install type before licenses and
			// passcodes are checked.
			if (cmbEdition.SelectedIndex == 1 && m_installtype != InstallType.Beta)
				ReadSetupInfo(InstallType.Beta);
			// An unaccepted EULA or a wrong passcode keeps the user on AGREEMENT with Back hidden.
			// Otherwise the EULA counts as accepted and the update check starts at once.
			if (!IsLicenseAccepted(m_generalEula) || !string.IsNullOrEmpty(m_passcode) && tbCode.Text != m_passcode)
				{
				m_index = AGREEMENT;
				tabctrl.SelectedIndex = AGREEMENT;
				mlicense_accept.Checked = IsLicenseAccepted(m_generalEula);
				lblCode.Visible = tbCode.Visible = !string.IsNullOrEmpty(m_passcode);
				btnForward.Text = GetXML_Setup("Resource", "Fwd", "");
				btnBack.Visible = false;
				return;
				}
			mlicense_accept.Checked = true;
			CheckFamilyUpdates();
			}

		/// <summary>
		/// Reads a host debug value: null or blank gives false, " 0 " gives false, "FALSE" gives
		/// false, and any other text such as "1" or "yes" gives true.
		/// </summary>
		private static bool HostDebugEnabled(string value)
			{
			return !string.IsNullOrWhiteSpace(value) && value.Trim() != "0" && !string.Equals(value.Trim(), "false", StringComparison.OrdinalIgnoreCase);
			}

		private void InitializeFamilyUpdates()
			{
			m_updatefamily = string.IsNullOrWhiteSpace(m_caller_pversion) ? "299" : m_caller_pversion;
			// Updates are offered only for a non-debug, non-dev host call that has a data path, a
			// product id and a vendor id, for family "x26" or "299" and host "MT4" or "MT5".
			m_familyupdates = IsStartedFromHost() && m_caller_vendor_dev == null && !m_caller_debug && !string.IsNullOrEmpty(m_caller_datapath) && !string.IsNullOrEmpty(m_caller_productid) && !string.IsNullOrEmpty(m_caller_vendorid) && (m_updatefamily == "x26" || m_updatefamily == "299") && (m_caller_host == "MT4" || m_caller_host == "MT5");
			FormClosing += FamilyUpdates_FormClosing;
			}

		/// <summary>
		/// Blocks closing while updates run; otherwise releases the update mutex exactly once and
		/// clears the field.
		/// </summary>
		private void FamilyUpdates_FormClosing(object sender, FormClosingEventArgs e)
			{
			if (m_updatebusy)
				{
				e.Cancel = true;
				return;
				}
			if (m_updatelock != null)
				{
				m_updatelock.ReleaseMutex();
				m_updatelock.Dispose();
				m_updatelock = null;
				}
			}

		/// <summary>
		/// Returns false when the caller should perform its normal Forward step, and true when the
		/// click was handled here, even if only by showing a message.
		/// </summary>
		private async Task<bool> ForwardFamilyUpdates()
			{
			if (!m_familyupdates)
				return false;
			// Patch installs turn the update flow off for the rest of the session.
			if (m_installtype == InstallType.Patch)
				{
				m_familyupdates = false;
				return false;
				}
			if (m_updatebusy)
				return true;
			if (tabctrl.SelectedIndex == AGREEMENT)
				{
				// A wrong passcode falls back to the normal Forward handling, which deals with the
				// code box.
				if (!string.IsNullOrEmpty(m_passcode) && tbCode.Text != m_passcode)
					return false;
				if (!ConfirmGeneralEula())
					return true;
				CheckFamilyUpdates();
				return true;
				}
			if (tabctrl.SelectedIndex == UPDATES)
				{
				// With nothing to update, Forward leads straight into the normal installation.
				if (m_updatejobs.Count == 0)
					{
					ContinueNormalInstallation();
					return true;
					}
				string beta_pass = GetXML_Setup("Main", "passcode_beta", "");
				// Non-air jobs on the beta channel require the beta passcode when one is
				// configured; the user is sent back to AGREEMENT with the code box shown.
				if (m_updatejobs.Any(j => !j.Air && j.Product.Channel == "beta") && !string.IsNullOrEmpty(beta_pass) && tbCode.Text != beta_pass)
					{
					m_passcode = beta_pass;
					lblCode.Visible = tbCode.Visible = true;
					tabctrl.SelectedIndex = AGREEMENT;
					m_index = AGREEMENT;
					btnForward.Text = GetXML_Setup("Resource", "Fwd", "");
					MessageBox.Show(UpdateText("BetaCodeRequired"), m_msgtitle);
					return true;
					}
				// Start the license pass from the first update license; if a license page is
				// shown, the run waits until all licenses are accepted.
				m_updatelicenseindex = 0;
				if (ShowUpdateLicense())
					return true;
				await RunFamilyUpdates();
				return true;
				}
			if (tabctrl.SelectedIndex == AGREEMENT2)
				{
				if (!license_accept.Checked)
					{
					MessageBox.Show(GetXML_Setup("Resource", "Err_NoLicense", ""), m_msgtitle);
					return true;
					}
				// Accept the license on screen, then move on to the next unaccepted one, or run
				// the updates when none remain.
				RememberLicense(m_updatelicenses[m_updatelicenseindex]);
				m_updatelicenseindex++;
				if (!ShowUpdateLicense())
					{
					await RunFamilyUpdates();
					}
				return true;
				}
			return false;
		}

		/// <summary>
		/// Templates come from the "Updates" section and are formatted with the current culture
		/// only when values are passed; e.g. UpdateText("Title", "X.26") fills {0}, while a call
		/// without values returns the template unchanged.
		/// </summary>
		private string UpdateText(string key, params object[] values)
		{
			string template = GetXML_Setup("Updates", key, "");
			return values.Length > 0 ? string.Format(System.Globalization.CultureInfo.CurrentCulture, template, values) : template;
		}
		/// <summary>
		/// Skips licenses that are already accepted, advancing the index past them. Returns false
		/// when none remain; otherwise it shows the next license on AGREEMENT2 with the box cleared
		/// and returns true.
		/// </summary>
		private bool ShowUpdateLicense()
		{
			while (m_updatelicenseindex < m_updatelicenses.Count && IsLicenseAccepted(m_updatelicenses[m_updatelicenseindex]))
				m_updatelicenseindex++;
			if (m_updatelicenseindex >= m_updatelicenses.Count)
				return false;
			license_title.Text = GetXML_Setup("License", "Title", "");
			license_subtitle.Text = GetXML_Setup("License", "Subtitle", "");
			license_accept.Text = GetXML_Setup("License", "Accept", "");
			SetRtfWhite10(license_rtf, m_updatelicenses[m_updatelicenseindex].Text);
			license_accept.Checked = false;
			tabctrl.SelectedIndex = AGREEMENT2;
			m_index = AGREEMENT2;
			btnForward.Text = GetXML_Setup("Resource", "Fwd", "");
			return true;
		}

		/// <summary>
		/// Clears all previous plan state, then plans every catalogue instance that has an MQL4 or
		/// MQL5 folder. IO or access errors in one instance become warnings, so the other instances
		/// are still planned.
		/// </summary>
		private void BuildFamilyUpdates(ProductCatalog.Catalog catalog)
		{
			m_updatefinished = m_updateinterrupted = false;
			m_updatejobs.Clear(); m_updatelicenses.Clear(); m_airlicenseproducts.Clear(); m_updatecheckfailed = false;
			updates_list.Items.Clear();
			List<UpdateNotice> warnings;
			var products = FamilyUpdateCatalog.Load(m_updatefamily, out warnings);
			var airPlans = new Dictionary<string, List<FamilyUpdateFile>>(StringComparer.OrdinalIgnoreCase);
			var licenses = new HashSet<string>(StringComparer.Ordinal);
			foreach (ProductCatalog.Instance instance in catalog.Instances)
				{
				// Any platform other than "MT4" is treated as 5; e.g. platform 5 checks
				// DataPath\MQL5.
				int platform = instance.Platform == "MT4" ? 4 : 5;
				string dataPath = instance.DataPath;
				if (!Directory.Exists(Path.Combine(dataPath, "MQL" + platform))) continue;
				try { PlanInstanceUpdates(instance, platform, products, airPlans, licenses, warnings); }
				catch (IOException) { warnings.Add(new UpdateNotice("InstanceReadFailed", dataPath)); }
				catch (UnauthorizedAccessException) { warnings.Add(new UpdateNotice("InstanceAccessDenied", dataPath)); }
				}
			// Shared air files are planned only for the "x26" family and only when the air
			// executable exists. Their licenses are added only if an air job was actually planned.
			if (m_updatefamily == "x26" && File.Exists(AirExe))
				{
				CollectCentralAir(products, airPlans, licenses, warnings);
				PlanAirUpdate(airPlans, warnings);
				if (m_updatejobs.Any(j => j.Air)) foreach (var product in m_airlicenseproducts) AddUpdateLicense(product, licenses);
				}
			ValidateSharedUpdateFiles();
			m_updatewarnings.Clear();
			m_updatewarnings.AddRange(warnings);
			// A check counts as failed only when no job was planned and at least one warning
			// exists.
			m_updatecheckfailed = m_updatejobs.Count == 0 && warnings.Count > 0;
			ShowUpdateOverview();
			}

		/// <summary>
		/// True only when the catalogue has an instance matching the caller's data path and host
		/// platform that holds at least one record of the update family; a null catalogue gives
		/// false.
		/// </summary>
		private bool HasCallerProductCatalog(ProductCatalog.Catalog catalog)
			{
			int platform = m_caller_host == "MT4" ? 4 : 5;
			return catalog != null && catalog.Instances.Any(instance => instance.Matches(m_caller_datapath, platform) && instance.Products.Any(record => record.Family == m_updatefamily));
			}

		private void CheckFamilyUpdates()
		{
			ProductCatalog.Catalog catalog = null;
			// A catalogue read failure is logged by exception type name only and is treated as
			// having no catalogue, which leads to the normal installation.
			try { catalog = ProductCatalog.Read(Commons.GetMTCommonFolder()); }
			catch (Exception exception) { Trace.TraceWarning("Product catalogue read failed: {0}", exception.GetType().Name); }
			if (!HasCallerProductCatalog(catalog)) { ContinueNormalInstallation(); return; }
			btnForward.Enabled = false;
			// Any exception during planning discards the partial plan and shows a single
			// CheckFailed notice instead.
			try { BuildFamilyUpdates(catalog); }
			catch (Exception) { m_updatejobs.Clear(); m_updatelicenses.Clear(); m_updatewarnings.Clear(); m_updatewarnings.Add(new UpdateNotice("CheckFailed", null)); m_updatecheckfailed = true; ShowUpdateOverview(); }
		}

		/// <summary>
		/// Shows the overview tab; Forward stays disabled while an update run is busy.
		/// </summary>
		private void ShowUpdateOverview()
			{
			tabctrl.SelectedIndex = UPDATES;
			m_index = UPDATES;
			lblCode.Visible = tbCode.Visible = false;
			btnBack.Visible = true;
			btnForward.Enabled = !m_updatebusy;
			TranslateFamilyUpdatePage();
			}

		/// <summary>
		/// Leaves the update flow for the rest of the session. It resets editions and targets, then
		/// reruns the host-change handler so the target list is rebuilt before the APPLICATION page
		/// is shown.
		/// </summary>
		private void ContinueNormalInstallation()
			{
			m_familyupdates = false;
			m_updatejobs.Clear(); m_updatewarnings.Clear(); m_updatelicenses.Clear(); m_updatefinished = m_updateinterrupted = false;
			ResetProductEditions();
			m_targetchanged = true;
			lbTargets.Items.Clear();
			cmbHost_SelectedIndexChanged_1(cmbHost, EventArgs.Empty);
			m_index = APPLICATION;
			tabctrl.SelectedIndex = APPLICATION;
			lblCode.Visible = tbCode.Visible = false;
			btnBack.Visible = false;
			btnForward.Text = GetXML_Setup("Resource", "Fwd", "");
			ValidateProductsList();
			}

		/// <summary>
		/// Rebuilds the update list from the jobs and warnings on each call, so it can be rerun
		/// after a language change.
		/// </summary>
		private void TranslateFamilyUpdatePage()
			{
			if (!m_familyupdates)
			return;

			updates_list.Items.Clear();
			foreach (var job in m_updatejobs)
				{
				var item = new ListViewItem(job.Air ? "ST_Air" : job.Product.Name);
				// An installed build of 0 or less is shown as "?".
				item.SubItems.Add(job.InstalledBuild > 0 ? job.InstalledBuild.ToString() : "?");
				item.SubItems.Add(job.Build.ToString());
				item.SubItems.Add(job.Air ? UpdateText("SharedX26") : "MT" + job.Platform + " — " + job.DataPath);
				updates_list.Items.Add(item);
				}
			foreach (var warning in m_updatewarnings)
				{
				string text = UpdateText(warning.Key, warning.Detail);
				// Warnings appear as rows with their text in the first column only.
				var item = new ListViewItem(new string[] { text, "", "", "" });
				item.ToolTipText = text;
				updates_list.Items.Add(item);
				}
			bool hasJobs = m_updatejobs.Count > 0;
			updates_title.Text = hasJobs ? UpdateText("Title", m_updatefamily == "x26" ? "X.26" : "2.99") : UpdateText(m_updatecheckfailed ? "CheckFailed" : "NoUpdatesTitle");
			// The list is shown when there is a job or a warning; otherwise a status line explains
			// how to continue.
			bool showUpdateList = hasJobs || m_updatewarnings.Count > 0;
			updates_list.Visible = showUpdateList;
			updates_status.Visible = !showUpdateList;
			updates_status.Text = UpdateText(m_updatecheckfailed ? "CheckFailedContinue" : "NoUpdatesContinue");
			updates_notice.Visible = hasJobs || m_updatecheckfailed;
			updates_notice.Text = UpdateText(hasJobs ? "CloseNotice" : "CheckFailedContinue");
			updates_list.Columns[0].Text = UpdateText("ProductColumn");
			updates_list.Columns[1].Text = UpdateText("Installed");
			updates_list.Columns[2].Text = UpdateText("AvailableColumn");
			updates_list.Columns[3].Text = UpdateText("TargetColumn");
			updates_list.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
			updates_list.Columns[2].AutoResize(ColumnHeaderAutoResizeStyle.HeaderSize);
			// Forward reads "Next" when there is nothing to install, so the click continues the
			// normal setup.
			if (tabctrl.SelectedIndex == UPDATES)
			btnForward.Text = m_updatejobs.Count == 0 ? GetXML_Setup("Resource", "Next", "") : UpdateText("InstallButton");
			else if (tabctrl.SelectedIndex == AGREEMENT2)
			{
			license_title.Text = GetXML_Setup("License", "Title", "");
			license_subtitle.Text = GetXML_Setup("License", "Subtitle", "");
			license_accept.Text = GetXML_Setup("License", "Accept", "");
			btnForward.Text = GetXML_Setup("Resource", "Fwd", "");
			}

			if (m_updatefinished)
			{
			done_title.Text = UpdateText("BatchCompleteTitle");
			done_subtitle.Text = UpdateText("BatchCompleteSubtitle");
			// Lists one result per job, or a single failure text when the run was interrupted.
			done_text.Text = m_updateinterrupted ? UpdateText("RunFailed") : string.Join(Environment.NewLine, m_updatejobs.Select(j => (j.Air ? "ST_Air" : j.Product.Name + " — " + j.DataPath) + ": " + UpdateText(j.Failed ? "Failed" : j.Air ? "AirReady" : "Installed")));
			if (tabctrl.SelectedIndex == DONE)
				btnForward.Text = GetXML_Setup("Resource", "Finish", "");
			}
		}

		/// <summary>
		/// Plans updates for one instance. A record whose Channel contains "beta" in any case, e.g.
		/// "Beta2", matches beta catalogue entries, and all other records match release entries. A
		/// record without a matching entry of positive build becomes an InvalidBuild warning.
		/// </summary>
		private void PlanInstanceUpdates(ProductCatalog.Instance instance, int platform, List<UpdateCatalogProduct> products, Dictionary<string, List<FamilyUpdateFile>> airPlans, HashSet<string> licenses, List<UpdateNotice> warnings)
		{
			string dataPath = instance.DataPath;
			foreach (var record in instance.Products.Where(record => record.Family == m_updatefamily))
			{
				string channel = !string.IsNullOrEmpty(record.Channel) && record.Channel.IndexOf("beta", StringComparison.OrdinalIgnoreCase) >= 0 ? "beta" : "release";
				var product = products.Find(candidate => candidate.Platform == instance.Platform && candidate.Channel == channel && candidate.Build > 0 && string.Equals(candidate.VendorId, record.VendorId, StringComparison.OrdinalIgnoreCase) && string.Equals(candidate.Id, record.ProductId, StringComparison.OrdinalIgnoreCase));
				if (product == null)
				{
					warnings.Add(new UpdateNotice("InvalidBuild", record.ProductId));
					continue;
				}
				string edition; List<FamilyUpdateFile> allFiles, airFiles, normalFiles;
				try
					{
					// The loaded setup is cached on the catalogue product, so later instances of
					// the same product reuse it.
					if (product.Setup == null)
						product.Setup = STIMSystem.LoadProductEditionSetup(product.VendorIndex, product.Id, m_updatefamily);
					if (m_updatefamily == "x26") CollectAirFromSetup(product, platform, dataPath, airPlans);
					string selected = record.Edition;
					// The edition comes from the record, or from the instance's installation
					// record when that belongs to the same family; failing both, the record
					// channel is passed to SelectUpdateEdition.
					if (string.IsNullOrEmpty(selected) && product.Setup.Editions.Count > 0 && InstallationRecords.Family(dataPath, platform) == m_updatefamily) selected = InstallationRecords.Edition(dataPath, platform);
					edition = SelectUpdateEdition(product.Setup, string.IsNullOrEmpty(selected) ? record.Channel : selected);
					allFiles = ResolveUpdateFiles(product, platform, dataPath, product.Setup.BuildInstallation(edition));
					}
				catch (Exception) { warnings.Add(new UpdateNotice("SetupUnavailable", product.Name + " — " + dataPath)); continue; }
				// Files under the air executable's folder are split off into the shared air plan,
				// merged per target path.
				airFiles = allFiles.Where(f => Within(f.Target, Path.GetDirectoryName(AirExe))).ToList();
				foreach (var air in airFiles) airPlans[air.Target] = MergeAirFile(airPlans, air);
				// The product still contributes an air license when its own build is already
				// current.
				if (airFiles.Count > 0) m_airlicenseproducts.Add(product);
				// A job is added only when the installed build is lower than the catalogue build
				// and files outside the air folder remain.
				if (record.Build >= product.Build) continue;
				normalFiles = allFiles.Except(airFiles).ToList(); if (normalFiles.Count == 0) continue;
				AddUpdateLicense(product, licenses);
				m_updatejobs.Add(new FamilyUpdateJob { Product = product, DataPath = dataPath, Platform = platform, Edition = edition, InstalledBuild = record.Build, Build = product.Build, Files = normalFiles });
			}
		}

		/// <summary>
		/// Covers catalogue products with a non-positive build, plus platform "MT" products whose
		/// Id or LocalName contains "air". Only EditionSetupException becomes a warning; other
		/// exceptions reach the catch in CheckFamilyUpdates.
		/// </summary>
		private void CollectCentralAir(List<UpdateCatalogProduct> products, Dictionary<string, List<FamilyUpdateFile>> airPlans, HashSet<string> licenses, List<UpdateNotice> warnings)
		{
			foreach (var product in products.Where(p => p.Build <= 0 || (p.Platform == "MT" && (p.Id.IndexOf("air", StringComparison.OrdinalIgnoreCase) >= 0 || p.LocalName.IndexOf("air", StringComparison.OrdinalIgnoreCase) >= 0))))
				{
				try
					{
					if (product.Setup == null)
						product.Setup = STIMSystem.LoadProductEditionSetup(product.VendorIndex, product.Id, m_updatefamily);
					// An explicit "MT4" or "MT5" platform is used as is; any other platform
					// follows the caller host, e.g. "MT" with host "MT4" gives 4.
					int platform = product.Platform == "MT4" ? 4 : product.Platform == "MT5" ? 5 : m_caller_host == "MT4" ? 4 : 5;
					CollectAirFromSetup(product, platform, m_mtcommonpath, airPlans);
					}
				catch (EditionSetupException) { warnings.Add(new UpdateNotice("AirSetupUnavailable", product.Name)); }
				}
		}
	}
}
