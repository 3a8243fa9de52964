using System.Linq;
using System.Windows.Forms;
using Xunit;
using static STIM.Tests.ProgramTests;

namespace STIM.Tests
{
    [Collection("stubs")]
    public class WizardTests
    {
        /// <summary>Runs a click that opens a MessageBox, closes the box and returns its text (Mono's message box keeps it in msgbox_text).</summary>
        static string ClickExpectingMessage(Button button)
        {
            string text = null;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (open.GetType().Name.Contains("MessageBox"))
                    {
                        text = (string)open.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(open);
                        timer.Stop();
                        open.Close();
                    }
                }
            };
            timer.Start();
            button.PerformClick();
            for (int i = 0; i < 50 && text == null; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
            timer.Dispose();
            return text;
        }

        [Fact]
        public void LanguageTranslatesThePages()
        {
            using (var form = Start())
            {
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
                var forward = Find<Button>(form, "btnForward");
                var tabs = Find<TabControl>(form, "tabctrl");
                forward.PerformClick();
                Application.DoEvents();
                Assert.Equal(1, tabs.SelectedIndex);
                Assert.Contains("General licence of the installation manager.", Find<RichTextBox>(form, "mlicense_rtf").Text);
                Assert.Contains("Please accept the licence agreement.", ClickExpectingMessage(forward));
                Assert.Equal(1, tabs.SelectedIndex);
                Find<CheckBox>(form, "mlicense_accept").Checked = true;
                forward.PerformClick();
                Application.DoEvents();
                Assert.Equal(2, tabs.SelectedIndex);
                var vendors = Find<TreeView>(form, "tvProducts").Nodes.Cast<TreeNode>();
                Assert.Equal(new[] { "Stereo Vendor", "Miva Vendor" }, vendors.Select(n => n.Text));
                Assert.Contains("StereoTrader 5", vendors.First().Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.DoesNotContain("StereoTrader 5 Beta", vendors.First().Nodes.Cast<TreeNode>().Select(n => n.Text));

                var tree = Find<TreeView>(form, "tvProducts");
                tree.SelectedNode = vendors.First();
                Assert.False(forward.Enabled);
                tree.SelectedNode = vendors.First().Nodes.Cast<TreeNode>().First(n => n.Text == "StereoTrader 5");
                Application.DoEvents();
                forward.PerformClick();
                Application.DoEvents();
                Assert.Equal(3, tabs.SelectedIndex);
                Assert.Equal(new[] { "Basic", "Professional" }, Find<ListBox>(form, "lbProductEdition").Items.Cast<string>());
            }
        }
    }
}
