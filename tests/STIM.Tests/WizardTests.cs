/*
 * Drives the frmMain installation wizard through its Windows Forms controls, found by name with
 * Find and started with Start from ProgramTests, against the Stubs servers. Modal dialogs would
 * block the test thread, so Dialogs runs each action while a timer closes or answers every modal
 * form and records message box texts. Pages are read as the tab index of tabctrl: 1 licence, 2
 * products, 3 editions, 5 targets, 6 product licence, 8 at the end of an install. Terminals points
 * XDG_CONFIG_HOME at a fresh folder so each test sees its own MT5 data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static STIM.Tests.ProgramTests;

namespace STIM.Tests
{
    [Collection("stubs")]
    public class WizardTests
    {
        /// <summary>
        /// Runs the action while a timer answers every dialog it opens: answer gets each one (by
        /// default a dialog is closed). Pumps until done holds and returns the message boxes' texts
        /// (Mono's message box keeps its text in msgbox_text).
        /// </summary>
        static List<string> Dialogs(Action action, Action<Form> answer = null, Func<bool> done = null)
        {
            var texts = new List<string>();
            // A Windows Forms timer ticks on the UI message loop, so it still fires while a modal
            // dialog opened by the action runs its own loop.
            var timer = new Timer { Interval = 150 };
            timer.Tick += (s, e) =>
            {
                // The modal forms are copied to a list first, because closing one changes
                // Application.OpenForms during the loop.
                foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    // Only message boxes have the private msgbox_text field; other dialogs are
                    // answered without adding text.
                    var field = open.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    if (field != null) texts.Add((string)field.GetValue(open));
                    if (answer != null) answer(open); else open.Close();
                }
            };
            timer.Start();
            action();
            // After the action returns, messages are pumped every 20 ms until done is true, for at
            // most 500 rounds (about 10 seconds of sleep); with no done the condition holds at
            // once and the loop is skipped.
            for (int i = 0; i < 500 && !(done ?? (() => true))(); i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            // A final DoEvents lets pending ticks and closes finish before the timer is disposed.
            Application.DoEvents();
            timer.Dispose();
            return texts;
        }

        /// <summary>Clicks the first of the named buttons that the dialog has.</summary>
        static void Press(Form dialog, params string[] names)
        {
            // First throws when none of the names matches a button, which fails the test.
            dialog.Controls.OfType<Button>().First(b => names.Contains(b.Text)).PerformClick();
        }

        /// <summary>
        /// Clicks Forward and returns the message boxes it raised, so a refused step shows up as
        /// its single validation text.
        /// </summary>
        static List<string> Forward(Form form) => Dialogs(Find<Button>(form, "btnForward").PerformClick);

        static int Page(Form form) => Find<TabControl>(form, "tabctrl").SelectedIndex;

        /// <summary>Accepts the general licence and goes on to the product page.</summary>
        static void ToProducts(Form form)
        {
            Forward(form);
            Find<CheckBox>(form, "mlicense_accept").Checked = true;
            Forward(form);
        }

        static void Product(Form form, string name)
        {
            var tree = Find<TreeView>(form, "tvProducts");
            // Searches the second tree level only, where vendors are the roots and products their
            // children; First throws when the product name is absent.
            tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(v => v.Nodes.Cast<TreeNode>()).First(n => n.Text == name);
        }

        /// <summary>A fresh MetaQuotes folder (XDG_CONFIG_HOME) with one MT5 data folder D1; gives the folder.</summary>
        static string Terminals()
        {
            string config = Stubs.TempFolder();
            // The variable is process-wide, so it stays in effect for later tests until another
            // call to Terminals replaces it.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            string include = Path.Combine(config, "MetaQuotes", "Terminal", "D1", "MQL5", "Include");
            Directory.CreateDirectory(include);
            // D1 gets MQL5/Include/Object.mqh and Terminal gets a Common folder; tests later
            // expect D1 as the target and Common/Files for shared products.
            File.WriteAllText(Path.Combine(include, "Object.mqh"), "");
            Directory.CreateDirectory(Path.Combine(config, "MetaQuotes", "Terminal", "Common"));
            return Path.Combine(config, "MetaQuotes", "Terminal");
        }

        [Fact]
        public void NoServerStopsTheStart()
        {
            // With all three hosts offline, Start shows the no-server message, which Dialogs
            // collects, and the form ends up disposed.
            using (Stubs.Offline("sts.primary-host.example", "sts.mirror-one.example", "sts.mirror-two.example"))
            {
                frmMain form = null;
                Assert.Contains("No active installation server found.\nPlease try again later.", Dialogs(() => form = Start()));
                Assert.True(form.IsDisposed);
            }
        }

        [Fact]
        public void LanguageTranslatesThePages()
        {
            using (var form = Start())
            {
                // Index 1 of cmbLang gives German titles on three pages at once without leaving
                // the first page.
                Find<ComboBox>(form, "cmbLang").SelectedIndex = 1;
                Assert.Equal("Willkommen bei STIM", Find<Control>(form, "welcome_title").Text);
                Assert.Equal("Lizenzvereinbarung", Find<Control>(form, "mlicense_title").Text);
                Assert.Equal("Produkte", Find<Control>(form, "app_title").Text);
            }
        }

        [Fact]
        public void LicenceMustBeAcceptedBeforeTheProducts()
        {
            using (var form = Start())
            {
                Forward(form);
                Assert.Equal(1, Page(form));
                // Forward from page 1 without the checkbox shows exactly one message and stays on
                // page 1.
                Assert.Contains("General licence of the installation manager.", Find<RichTextBox>(form, "mlicense_rtf").Text);
                Assert.Equal(new[] { "Please accept the licence agreement." }, Forward(form));
                Assert.Equal(1, Page(form));
                Find<CheckBox>(form, "mlicense_accept").Checked = true;
                Forward(form);
                Assert.Equal(2, Page(form));
                var vendors = Find<TreeView>(form, "tvProducts").Nodes.Cast<TreeNode>();
                // Vendors appear as roots in server order; the beta product is left out of a
                // normal start.
                Assert.Equal(new[] { "Sample Vendor", "Grid Vendor" }, vendors.Select(n => n.Text));
                Assert.DoesNotContain("Sample Panel 5 Beta", vendors.First().Nodes.Cast<TreeNode>().Select(n => n.Text));
            }
        }

        [Fact]
        public void AcceptedLicenceCountsAgainFromATerminal()
        {
            string data = Path.Combine(Terminals(), "D1");
            // Parameters as a terminal passes them: host, data path, account, vendor, product and
            // version; the wizard then opens on the licence page.
            string terminal = "host=MT5;host_path=C:\\MT5;data_path=" + data + ";account=1234;app_vendorid=st;app_productid=st5deploy;pversion=x26";
            using (var form = Start(terminal))
            {
                // The first start from a terminal still needs the licence ticked.
                Assert.Equal(1, Page(form));
                Find<CheckBox>(form, "mlicense_accept").Checked = true;
                Forward(form);
                Assert.Equal(2, Page(form));
            }
            // The product catalogue for updates needs Windows (DESIGN.md 5): the normal install follows.
            using (var form = Start(terminal))
            {
                // The second start with the same parameters goes straight to products: the earlier
                // acceptance counts, the product is selected and the given data path is the only
                // target.
                Assert.Equal(2, Page(form));
                Assert.Equal("Sample Panel 5", Find<TreeView>(form, "tvProducts").SelectedNode.Text);
                Assert.Equal(new[] { data }, Find<CheckedListBox>(form, "lbTargets").Items.Cast<string>().Select(Path.GetFullPath));
            }
        }

        [Fact]
        public void VersionChoiceReloadsTheProducts()
        {
            using (var form = Start())
            {
                ToProducts(form);
                var version = Find<ComboBox>(form, "cmbVersion");
                var tree = Find<TreeView>(form, "tvProducts");
                // Version index 1 lists only the community product under the first vendor.
                version.SelectedIndex = 1;
                Assert.Equal(new[] { "Sample Panel 5 Community" }, tree.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                using (Stubs.Offline("sts.primary-host.example", "sts.mirror-one.example", "sts.mirror-two.example"))
                {
                    // When the reload fails, a message is shown and the tree is emptied rather
                    // than keeping the other version's products.
                    Assert.Equal(new[] { "Product data could not be reloaded." }, Dialogs(() => version.SelectedIndex = 0));
                    Assert.Empty(tree.Nodes);
                }
                // Setting the index that is already selected would not change the selection, so 1
                // and then 0 are chosen to reload the default list once the hosts answer again.
                version.SelectedIndex = 1;
                version.SelectedIndex = 0;
                Assert.Equal("Sample Panel 5", tree.Nodes[0].Nodes[0].Text);
            }
        }

        [Fact]
        public void BetaEntryAsksForTheBetaPasscode()
        {
            // app_edition=Beta selects index 1 of cmbEdition and shows the passcode box on the
            // licence page.
            using (var form = Start("app_edition=Beta"))
            {
                Assert.Equal(1, Find<ComboBox>(form, "cmbEdition").SelectedIndex);
                Forward(form);
                Assert.True(Find<TextBox>(form, "tbCode").Visible);
                Find<CheckBox>(form, "mlicense_accept").Checked = true;
                Find<TextBox>(form, "tbCode").Text = "beta25";
                // beta25 is refused with a message; beta26 is accepted and lists only the beta
                // product.
                Assert.Equal(new[] { "Invalid passcode entered." }, Forward(form));
                Find<TextBox>(form, "tbCode").Text = "beta26";
                Forward(form);
                Assert.Equal(2, Page(form));
                Assert.Equal(new[] { "Sample Panel 5 Beta" }, Find<TreeView>(form, "tvProducts").Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
            }

            // A beta setup with BetaOnly="4" keeps the MT4 beta product.
            string config = Stubs.FileArea("stim", "config.xml"), served = File.ReadAllText(config);
            try
            {
                using (var form = Start("app_edition=Beta"))
                {
                    // config.xml is changed after Start but before Forward and still takes effect
                    // for the product list; finally writes the served text back.
                    Find<ComboBox>(form, "cmbHost").SelectedIndex = 0;
                    File.WriteAllText(config, served.Replace("BetaOnly=\"\"", "BetaOnly=\"4\""));
                    Forward(form);
                    Find<CheckBox>(form, "mlicense_accept").Checked = true;
                    Find<TextBox>(form, "tbCode").Text = "beta26";
                    Forward(form);
                    Assert.Equal(new[] { "Sample Panel 4 Beta" }, Find<TreeView>(form, "tvProducts").Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
                }
            }
            finally { File.WriteAllText(config, served); }
        }

        [Fact]
        public void ProductDetailsAndWhatsNew()
        {
            using (var form = Start())
            {
                ToProducts(form);
                var tree = Find<TreeView>(form, "tvProducts");
                // A vendor node alone leaves Forward disabled; a product must be chosen.
                tree.SelectedNode = tree.Nodes[0];
                Assert.False(Find<Button>(form, "btnForward").Enabled);
                Product(form, "Sample Panel 5");
                Assert.Equal("V 2.6 / Build 2601", Find<Label>(form, "lblPBuild").Text);
                Assert.Equal("Sample Vendor", Find<Label>(form, "lblPVendorname").Text);
                Assert.True(Find<LinkLabel>(form, "linkPurchase").Visible);
                string shown = null;
                var whatsNew = Find<Label>(form, "label1");
                Assert.True(whatsNew.Visible);
                // Control.OnClick is protected, so it is invoked by reflection to raise Click on
                // label1; the answer joins the texts of the dialog's controls before closing it.
                Dialogs(() => typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(whatsNew, new object[] { EventArgs.Empty }),
                    dialog => { shown = string.Join("|", dialog.Controls.Cast<Control>().Select(c => c.Text)); dialog.Close(); });
                Assert.Contains("Build 2601: new order tools.", shown);
            }
        }

        [Fact]
        public void InstallsTheChosenEditionWithItsLicence()
        {
            string terminal = Terminals();
            string data = Path.Combine(terminal, "D1");
            // The wizard log goes to a fresh folder so its lines can be compared with the protocol
            // list.
            Program.LogDirectory = Stubs.TempFolder();
            using (var form = Start())
            {
                ToProducts(form);
                Product(form, "Sample Panel 5");
                Forward(form);
                Assert.Equal(3, Page(form));
                Assert.Equal(new[] { "Basic", "Professional" }, Find<ListBox>(form, "lbProductEdition").Items.Cast<string>());
                // -1 clears the edition so Forward shows the choose message; index 1 is
                // Professional.
                Find<ListBox>(form, "lbProductEdition").SelectedIndex = -1;
                Assert.Equal(new[] { "Please choose an edition." }, Forward(form));
                Find<ListBox>(form, "lbProductEdition").SelectedIndex = 1;
                Forward(form);
                // Forward from the editions page leads to page 5, so page 4 is not shown on this
                // path.
                Assert.Equal(5, Page(form));
                var targets = Find<CheckedListBox>(form, "lbTargets");
                // The found data folder is listed with a trailing slash and unchecked, so Forward
                // refuses until it is checked.
                Assert.Equal(new[] { data + "/" }, targets.Items.Cast<string>().Select(Path.GetFullPath));
                Assert.Equal(new[] { "Please check at least one target folder." }, Forward(form));
                targets.SetItemChecked(0, true);
                Forward(form);
                Assert.Equal(6, Page(form));
                Assert.Contains("Sample Panel 5 licence agreement.", Find<RichTextBox>(form, "license_rtf").Text);
                Assert.Equal(new[] { "Please accept the licence agreement." }, Forward(form));
                Find<CheckBox>(form, "license_accept").Checked = true;
                // The record in the product catalogue needs Windows (DESIGN.md 5), so the run ends "Cancelled".
                Assert.Equal(new[] { "Some files could not be installed." }, Dialogs(Find<Button>(form, "btnForward").PerformClick, null,
                    () => Find<ListBox>(form, "lbFiles").Items.Contains("Cancelled")));
                var protocol = Find<ListBox>(form, "lbFiles").Items.Cast<string>().ToList();
                Assert.Contains("pro.set -> st_config.set", protocol);
                Assert.Contains("The installation could not be recorded.", protocol);
                // Every line of the protocol list also appears in STIM_Log.txt.
                Assert.Empty(protocol.Except(File.ReadAllLines(Path.Combine(Program.LogDirectory, "STIM_Log.txt"))));
            }
            // The Professional edition's pro.set is installed under the name st_config.set, and
            // STIM.exe is copied to Common/Files/STMTx/STIM2.
            Assert.Equal("edition=pro\n", File.ReadAllText(Path.Combine(data, "MQL5", "Files", "Panel", "st_config.set")));
            Assert.True(File.Exists(Path.Combine(data, "MQL5", "Experts", "Panel.ex5")));
            Assert.True(File.Exists(Path.Combine(data, "MQL5", "Files", "Panel", "readme.txt")));
            Assert.True(File.Exists(Path.Combine(terminal, "Common", "Files", "STMTx", "STIM2", "STIM.exe")));
        }

        [Fact]
        public void SharedProductGoesToTheCommonFolder()
        {
            string terminal = Terminals();
            using (var form = Start())
            {
                ToProducts(form);
                Product(form, "Sample Common Files");
                Forward(form);
                Assert.Equal(5, Page(form));
                // A shared product hides the target list; the test waits for page 8 and "Done",
                // and the file lands in Terminal/Common/Files.
                Assert.False(Find<CheckedListBox>(form, "lbTargets").Visible);
                Dialogs(Find<Button>(form, "btnForward").PerformClick, null, () => Page(form) == 8);
                Assert.Contains("Done", Find<ListBox>(form, "lbFiles").Items.Cast<string>());
            }
            Assert.True(File.Exists(Path.Combine(terminal, "Common", "Files", "common.dat")));
        }

        [Fact]
        public void AddFolderAddsACheckedTarget()
        {
            Terminals();
            string other = Stubs.TempFolder();
            Directory.CreateDirectory(Path.Combine(other, "MQL5"));
            using (var form = Start())
            {
                ToProducts(form);
                Product(form, "Grid Tool");
                Forward(form);
                // btnAdd opens a dialog; the answer types the other folder, which has an MQL5
                // subfolder, and clicks btnAddFolder instead of closing it.
                Dialogs(Find<Button>(form, "btnAdd").PerformClick, dialog =>
                {
                    Find<TextBox>(dialog, "tbFolder").Text = other;
                    Find<Button>(dialog, "btnAddFolder").PerformClick();
                });
                var targets = Find<CheckedListBox>(form, "lbTargets");
                // The added folder comes second, after D1, and is checked at once.
                Assert.Equal(other, targets.Items[1]);
                Assert.True(targets.GetItemChecked(1));
            }
        }

        [Fact]
        public void SetupThatCannotBeReadStopsTheWizard()
        {
            string setup = Stubs.FileArea("mv", "x26", "gridtool", "setup.xml");
            // With setup.xml moved aside, Forward shows one message and stays on page 2; finally
            // moves the file back.
            File.Move(setup, setup + ".off");
            try
            {
                using (var form = Start())
                {
                    ToProducts(form);
                    Product(form, "Grid Tool");
                    Assert.Equal(new[] { "The product setup could not be loaded." }, Forward(form));
                    Assert.Equal(2, Page(form));
                }
            }
            finally { File.Move(setup + ".off", setup); }
        }

        [Fact]
        public void DeployButtonsTestAndUploadTheSetup()
        {
            string origin = Stubs.TempFolder();
            // The served common.dat is saved and written back in finally, because the deploy
            // overwrites it.
            string current = Directory.GetCurrentDirectory(), uploaded = Stubs.FileArea("st", "x26", "stcommon", "common.dat"), served = File.ReadAllText(uploaded);
            Directory.SetCurrentDirectory(origin);
            try
            {
                // Started with a vendor id, password and local_dev path, after which btnDeploy is
                // visible.
                using (var form = Start("vendor_id=st;vendor_pass=st-secret;local_dev=" + Path.Combine(Stubs.Root, "local_dev.ini")))
                {
                    ToProducts(form);
                    Product(form, "Sample Common Files");
                    var deploy = Find<Button>(form, "btnDeploy");
                    Assert.True(deploy.Visible);
                    // Presses No on a question and OK on a message, whichever button the dialog
                    // has.
                    Action<Form> serverSetup = dialog => Press(dialog, "No", "OK");
                    // Before common.dat exists in the current folder, the second dialog reports it
                    // as Missing.
                    Assert.Contains("Missing", Dialogs(deploy.PerformClick, serverSetup)[1]);
                    string content = "deployed " + Guid.NewGuid();
                    File.WriteAllText(Path.Combine(origin, "common.dat"), content);
                    // Once the file exists, deploying shows three dialogs and the served
                    // common.dat holds the new content; the GUID makes it differ from any earlier
                    // run.
                    Assert.Equal(3, Dialogs(deploy.PerformClick, serverSetup).Count);
                    Assert.Equal(content, File.ReadAllText(uploaded));
                }
            }
            finally { Directory.SetCurrentDirectory(current); File.WriteAllText(uploaded, served); }
        }
    }
}
