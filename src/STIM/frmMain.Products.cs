/*
 * Handles the product side of the main form. Selecting a product in the tree copies its XML
 * attributes and its vendor's data into the m_app_* fields and refreshes the labels, links and
 * buttons. The link, what's-new and deploy handlers later read those fields. The host and version
 * combos change the platform or product version and then rebuild the tree through
 * FillProductsList. Small helpers cover opening links, the administrator check, reading WMI
 * strings, window titles and disposal.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;
using System.Management;
using LORDELIX.Common;
using LORDELIX.Internet;

using STSPHP;

namespace STIM
{
    public partial class frmMain : Form
    {
        #region "Methods"

        // This method fires when a new item within the TreeView control is selected.
        private void tvProducts_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Runs before validation, so state from the previous product is reset even when the
            // new selection turns out to be unusable.
            ResetProductEditions();

            int indProd = ValidateProductsList();
            
            btnForward.Enabled = false;

            // A negative index from ValidateProductsList means no usable product is selected. The
            // m_app_* fields are not overwritten and btnForward stays disabled.
            if (indProd < 0) {
                return;
            }

            // Assumes every selectable node carries a ProductTreeNodeData tag; any other tag makes
            // this cast throw.
            ProductTreeNodeData tag = (ProductTreeNodeData)tvProducts.SelectedNode.Tag;
            int vendorIndex = tag.VendorIndex;
            LORDELIX.CXMLElement product = tag.Product;

            m_app_name = product.Attribute("name").Value();
            m_app_id = product.Attribute("id").Value();
            m_app_version = product.Attribute("version").Value();
            m_app_build = product.Attribute("build_cur").Value();
            m_app_platformname = product.Attribute("platform").Value();
            // Only the exact string "0" gives false; any other value, including null, leaves
            // closing-before-install enabled.
            if (product.Attribute("platform_close_install").Value() == "0") m_app_platform_close_install = false;
            else m_app_platform_close_install = true;

            m_app_vendorindex = vendorIndex;
            m_app_url = STIMSystem.Vendor[vendorIndex].Url;
            m_app_vendorname = STIMSystem.Vendor[vendorIndex].Name;
            m_app_vendorurl_displayed = STIMSystem.Vendor[vendorIndex].Homepage;

            m_app_localname = product.Attribute("localname").Value();
            // An empty localname falls back to the product id. The result names the remote folder
            // that whatsnew.rtf is fetched from below.
            if (m_app_localname == null || m_app_localname == "")
            {
                m_app_localname = product.Attribute("id").Value();
            }

            m_app_urlproduct = product.Attribute("url_product").Value();
            
            // Falls back to the vendor homepage, so the vendor link is hidden only when both
            // values are empty.
            if (Commons.IsEmpty(m_app_urlproduct)) {
                m_app_urlproduct = STIMSystem.Vendor[vendorIndex].Homepage;
            }
            
            m_app_urlpurchase = product.Attribute("url_purchase").Value();

            linkPurchase.Visible = Commons.IsEmpty(m_app_urlpurchase) == false;

            lblPVendorUrl.Visible = (Commons.IsEmpty(m_app_urlproduct) == false);

            // The result is held until the end of the method and decides whether btnForward is
            // enabled.
            bool ok = ReadProductInfo(false);
            InstallType installType = (InstallType)product.Attribute("type").Int();
            // Common and Dev install types are marked with an asterisk after the name.
            if (installType == InstallType.Common || installType == InstallType.Dev)
            {
                lblPName.Text = m_app_name + " *";
            }
            else
            {
                lblPName.Text = m_app_name;
            }

            lblPBuild.Text = "V " + m_app_version + " / Build " + m_app_build;

            m_app_description = product.Attribute("description").Value();

            if (Commons.IsEmpty(m_app_description) == false)
            {
                // The label shows text up to the first line break, capped at 35 characters. For
                // example, "Fast scalper\nDetails" gives s = 12 and the label "Fast scalper ...".
                // A 60-character single line gives s = -1, which becomes 35. The full text is
                // wrapped for the tooltips only when it was shortened.
                int s = m_app_description.IndexOf("\n");
                if (m_app_description.Length > 35 || s > 0)
                {
                    // A description that starts with a line break (s = 0) and is 35 characters or
                    // fewer is not shortened, because neither branch condition holds.
                    if (s <= 0 || s > 35) s = 35;
                    lblPDescription.Text = m_app_description.Substring(0, s) + " ...";
                    m_app_description = Commons.InsertBreaks(m_app_description, 50);
                }
                else
                {
                    lblPDescription.Text = m_app_description;
                }
                toolTip.SetToolTip(lblPDescription, m_app_description);
                toolTip.SetToolTip(lblPName, m_app_description);
            }
            else
            {
                toolTip.SetToolTip(lblPDescription, "");
                toolTip.SetToolTip(lblPName, "");
            }

            lblPDescription.Visible = (Commons.IsEmpty(m_app_description) == false);

            lblPVendorname.Text = m_app_vendorname;
            lblPVendorUrl.Text = m_app_vendorurl_displayed + " >";
            
            app_vendor.Visible = true;

            m_app_whatsnew = product.Attribute("url_whatsnew").Value();

            // Only a missing attribute triggers the download; an empty attribute value skips it
            // and still shows label1. label1 stays hidden if the fetch yields null.
            if (m_app_whatsnew == null)
            {
                m_app_whatsnew = HTTP.Get(Commons.SafeUrl(m_app_url, m_app_localname, "whatsnew.rtf"), false);
            }
            label1.Visible = (m_app_whatsnew != null);

            // Deploy buttons appear only when the product's vendor id equals m_caller_vendor_dev.
            bool is_dev_system = STIMSystem.Vendor[m_app_vendorindex].Id == m_caller_vendor_dev;
            btnDeploy.Visible = is_dev_system;
            btnDeploySub.Visible = is_dev_system;

            btnForward.Enabled = ok;
        }

        private void cmbHost_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            m_targetchanged = true;
            // Index 0 selects MT4 and index 1 selects MT5. Any other index keeps the previous
            // target but still refills the list and searches the folders.
            switch (cmbHost.SelectedIndex)
            {
                case 0:
                    m_target = 4;
                    m_platformno = "4";
                    m_platformname = "MT4";
                    break;
                case 1:
                    m_target = 5;
                    m_platformno = "5";
                    m_platformname = "MT5";
                    break;
            }
            FillProductsList();
            FindMTFolders();
        }

        private void label1_Click(object sender, EventArgs e)
        {
            // ReadProductInfo(true) must succeed before anything is shown.
            if (!ReadProductInfo(true)) return;
            if (m_app_whatsnew == null) return;
            
            // m_app_whatsnew holds either a URL from the product attribute or downloaded content.
            // Text that contains "://" after its first character is opened as a link; anything
            // else is shown as content in frmBuildInfo.
            if (m_app_whatsnew.IndexOf("://") > 0) {
                VisitLink(m_app_whatsnew);
                return;
            }
            frmBuildInfo f = new frmBuildInfo(GetXML_Setup("WhatsNew", "Title", ""), GetXML_Setup("WhatsNew", "Subtitle", ""),
                    m_app_whatsnew, GetXML_Setup("WhatsNew", "Close", ""));
            f.ShowDialog();
        }

        private void lblPVendorUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            VisitLink(m_app_urlproduct);
        }

        private void linkPurchase_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            VisitLink(m_app_urlpurchase);
        }

        private void btnDeploy_Click(object sender, EventArgs e)
        {
            DeployLocalRemote(STIMSystem.SetupXMLLevels.First);
        }

        private void btnDeploySub_Click(object sender, EventArgs e)
        {
            DeployLocalRemote(STIMSystem.SetupXMLLevels.All);
        }

        /// <summary>
        /// Asks whether to deploy from a local setup.xml. Cancelling the file dialog deploys
        /// nothing; answering No deploys with SetupXML left null.
        /// </summary>
        private void DeployLocalRemote(STIMSystem.SetupXMLLevels levels)
        {
            DialogResult res = MessageBox.Show("Use local setup.xml for deployment?", m_app_name + " deployment",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);

            if (res == DialogResult.Yes)
            {
                OpenFileDialog dlgOpen = new OpenFileDialog();
                dlgOpen.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
                dlgOpen.Title = "Selext Setup.xml";
                dlgOpen.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
                if (dlgOpen.ShowDialog() == DialogResult.OK) {
                    Deploy(levels, dlgOpen.FileName);
                }
            } else {
                Deploy(levels);
            }
        }

        /// <summary>
        /// The protocol list replaces the product tree while the test and deploy run, and the tree
        /// is shown again at the end.
        /// </summary>
        private void Deploy(STIMSystem.SetupXMLLevels levels = STIMSystem.SetupXMLLevels.All, string SetupXML = null)
        {
            lbProtocol.Visible = true;
            tvProducts.Visible = false; 

            // A non-zero result from DeployTest stops the run. Protocol lines containing "Missing"
            // are collected into the message, and no deploy takes place.
            if (STIMSystem.DeployTest(m_app_vendorindex, m_app_id, SetupXML, levels, null) != 0) 
            {
                string s = "";
                foreach(string x in lbProtocol.Items) {
                    if (x.Contains("Missing")) s += "- " + x + System.Environment.NewLine;
                }
                MessageBox.Show(STIMSystem.Protocol.Text + "\n" + s, m_app_name + " deployment");
            }
            else if (MessageBox.Show(STIMSystem.Protocol.Text + "\nRun deploy process?", m_app_name + " deployment",
                MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                // The real deploy runs only after a successful test and the user's OK.
                STIMSystem.Deploy(m_app_vendorindex, m_app_id, SetupXML, levels, false, null);
                MessageBox.Show(STIMSystem.Protocol.Text, m_app_name + " deployment");
            }
            lbProtocol.Visible = false;
            tvProducts.Visible = true;
        }

        private void VisitLink(string url)
        {
            if (Commons.IsEmpty(url)) return;

            Uri uri;
            string address = url.Trim();
            if (address.IndexOf("://") < 0) address = "http://" + address;
            if (!Uri.TryCreate(address, UriKind.Absolute, out uri)) return;
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps) return;

            try
            {
                Process.Start(uri.AbsoluteUri);
            }
            catch
            {
            }
        }

        private void welcome_visit_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The link's Tag must be set; a null Tag makes ToString throw.
            VisitLink(welcome_visit.Tag.ToString());
        }

        #endregion

        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            RestoreClosedApps();
            // The flag is cleared before Restart, so terminals are restarted at most once per
            // close.
            if (m_restoreUpdateTerminalsOnClose)
            {
                m_restoreUpdateTerminalsOnClose = false;
                m_updateterminals.Restart(null);
                ShowRestartError();
            }
        }

        private void btnForward_MouseClick(object sender, MouseEventArgs e)
        {

        }

        private void cmbVersion_SelectedIndexChanged(object sender, EventArgs e)
        {
            ResetProductEditions();

            int ind = cmbVersion.SelectedIndex;
            // The range check skips -1 when the combo is cleared and any index that m_versionids
            // does not cover.
            if (ind >= 0 && ind < m_versionids.Count)
            {
                string id = m_versionids[ind];
                bool changed = STSPHP.STSPHP.ProductVersion != id;
                if (changed) STSPHP.STSPHP.ProductVersion = id;
                // Data is reloaded only when the version id changed or an earlier reload is still
                // pending. On failure m_initdatareloadrequired stays set, so the next selection
                // retries.
                if (changed || m_initdatareloadrequired) {
                    if (!STIMSystem.Reload()) {
                        // Clearing the tree and revalidating leaves no selectable product after a
                        // failed reload.
                        tvProducts.Nodes.Clear(); ValidateProductsList();
                        MessageBox.Show("Product data could not be reloaded.", m_msgtitle);
                        return;
                    }
                    m_initdatareloadrequired = false;
                }
                FillProductsList();
            }
        }

        private void panel2_Paint(object sender, PaintEventArgs e)
        {

        }

        // Returns whether this process should be able to write to all relevant folders and registry
        public bool IsUserAdministrator()
        {
            // Any failure counts as non-administrator, because both catches return false. With
            // UAC, a non-elevated process also reports false.
            try
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null for a null object, an empty name, a missing or null property, a value that
        /// is not a string (for example a numeric property) or any exception, such as an unknown
        /// property name.
        /// </summary>
        private static string GetWmiString(ManagementBaseObject mo, string propertyName)
        {
            if (mo == null || string.IsNullOrEmpty(propertyName))
                return null;

            try
            {
                PropertyData prop = mo.Properties[propertyName];
                if (prop == null || prop.Value == null)
                    return null;

                return prop.Value as string;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Returns an empty string when the process has exited, cannot be accessed or has no main
        /// window. Refresh discards cached process data so the current title is read.
        /// </summary>
        private static string GetMainWindowTitle(int processId)
        {
            try
            {
                using (var p = System.Diagnostics.Process.GetProcessById(processId))
                {
                    // Make sure we have fresh data
                    try { p.Refresh(); } catch { /* ignore */ }

                    return p.MainWindowTitle ?? string.Empty;
                }
            }
            catch
            {
                // Could not access process / window info
                return string.Empty;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Designer-created components are disposed only on an explicit Dispose, not when
            // called from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
