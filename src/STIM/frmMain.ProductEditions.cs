/*
 * Holds the form's shared state, such as the EULA caches, update job lists and Air paths. It also
 * sets up the main window and runs the product-edition page. The constructor records the designer
 * texts of the edition page, so translation can fall back to them when the setup XML has no text.
 * PrepareProductEditions loads the editions of the current product once and caches them, and
 * ResetProductEditions clears that cache so the next call reloads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LORDELIX.Common;
using STSPHP;

namespace STIM
{
    /// <summary>
    /// Hauptklasse von STIM, die alles steuert.
    /// </summary>
    public partial class frmMain : Form
    {
        private readonly Dictionary<string, EulaDocument> m_eulacache = new Dictionary<string, EulaDocument>(StringComparer.Ordinal);
        private readonly HashSet<string> m_absenteulas = new HashSet<string>(StringComparer.Ordinal);
        private readonly HashSet<string> m_sessioneulas = new HashSet<string>(StringComparer.Ordinal);
        /// <summary>
        /// Filled by PlanAirUpdate and worked through in order by RunFamilyUpdates.
        /// </summary>
        private readonly List<FamilyUpdateJob> m_updatejobs = new List<FamilyUpdateJob>();
        private readonly List<UpdateNotice> m_updatewarnings = new List<UpdateNotice>();
        private readonly List<EulaDocument> m_updatelicenses = new List<EulaDocument>();
        /// <summary>
        /// Products that contributed Air files, collected by CollectAirFromSetup.
        /// </summary>
        private readonly HashSet<UpdateCatalogProduct> m_airlicenseproducts = new HashSet<UpdateCatalogProduct>();
        private String m_lang = "e";
        private String m_msgtitle = "Setup";
        private Boolean m_showlicensedialog = true;
        /// <summary>
        /// Fixed location of the Air executable in the user's roaming application data. Its
        /// directory is the Air root used by the update checks.
        /// </summary>
        private String AirExe = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
            "\\MetaQuotes\\Terminal\\Common\\Files\\STMTx\\st_air\\st_air.exe";
        private String SEAAppExe = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
            "\\MetaQuotes\\Terminal\\Common\\Files\\STMTx\\sea_app\\sea_app.exe";
        private Int32 m_app_vendorindex = -1;
        private List<String> m_versionids = new List<String>();
        private bool m_targetchanged = true;
        private Dictionary<Control, string> m_producteditiondefaulttexts = new Dictionary<Control, string>();

        public frmMain()
        {
            Int32 darkmode = 1;

            InitializeComponent();

            btnForward.Paint += NavigationButton_Paint;
            btnBack.Paint += NavigationButton_Paint;

            // Captured before any translation, so these are the designer texts
            // ApplyProductEditionText falls back to.
            foreach (Control c in new Control[] { tabProductEdition, productedition_title, productedition_subtitle, productedition_label })
            {
                m_producteditiondefaulttexts.Add(c, c.Text);
            }

            // Reading Handle creates the window handle, so the attribute is applied to a real
            // window.
            DwmSetWindowAttribute(this.Handle, 20, ref darkmode, sizeof(Int32));
            lblCode.Visible = false;
            tbCode.Visible = false;

            Setup = new LORDELIX.CXML();

            cmbVersion.SelectedIndexChanged += cmbVersion_SelectedIndexChanged;
        }

        /// <summary>
        /// Owner-draws only disabled navigation buttons. It fills inside the border with the button
        /// colour and draws the text in silver, centred on one line; HidePrefix keeps '&amp;' from
        /// being shown as a mnemonic.
        /// </summary>
        private void NavigationButton_Paint(object sender, PaintEventArgs e)
        {
            Button button = (Button)sender;
            if (button.Enabled)
            {
                return;
            }

            Rectangle bounds = button.ClientRectangle;
            int inset = button.FlatAppearance.BorderSize;
            bounds.Inflate(-inset, -inset);
            using (SolidBrush background = new SolidBrush(button.BackColor))
            {
                e.Graphics.FillRectangle(background, bounds);
            }
            TextRenderer.DrawText(e.Graphics, button.Text, button.Font, bounds,
                Color.Silver, TextFormatFlags.HidePrefix | TextFormatFlags.HorizontalCenter
                | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.PreserveGraphicsClipping);
        }

        private void TranslateProductEditionPage()
        {
            ApplyProductEditionText(tabProductEdition, "Title");
            ApplyProductEditionText(productedition_title, "Title");
            ApplyProductEditionText(productedition_subtitle, "Subtitle");
            ApplyProductEditionText(productedition_label, "Label");
        }

        private void ApplyProductEditionText(Control control, string attribute)
        {
            string text = GetXML_Setup("Edition", attribute, "");
            control.Text = String.IsNullOrEmpty(text) ? m_producteditiondefaulttexts[control] : text;
        }

        private void ResetProductEditions()
        {
            m_producteditions = null;
            ProductSetupXML = null;
            lbProductEdition.Items.Clear();
        }

        /// <summary>
        /// Returns true once editions are loaded and the first one is preselected.
        /// m_producteditions is assigned last, so a load that throws EditionSetupException leaves
        /// the cache empty and the next call retries; other exceptions propagate.
        /// </summary>
        private bool PrepareProductEditions()
        {
            if (m_producteditions != null)
            {
                return true;
            }

            try
            {
                ProductEditionSetup setup = STIMSystem.LoadProductEditionSetup(m_app_vendorindex, m_app_id, STSPHP.STSPHP.ProductVersion);
                lbProductEdition.Items.Clear();
                for (int i = 0; i < setup.Editions.Count; i++)
                {
                    lbProductEdition.Items.Add(setup.Editions[i].Name);
                }
                lbProductEdition.SelectedIndex = setup.Editions.Count > 0 ? 0 : -1;
                m_producteditions = setup;
                return true;
            }
            catch (EditionSetupException ex)
            {
                ShowEditionError(ex.ResourceKey);
                return false;
            }
        }

        private void ShowEditionError(string key)
        {
            MessageBox.Show(GetXML_Setup("Resource", key, ""), m_msgtitle);
        }

    }
}
