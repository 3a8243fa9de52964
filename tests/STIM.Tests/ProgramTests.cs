/*
 * Checks the main form's welcome page, licence text loading and acceptance, the product catalog
 * per version, shutting down terminals when none run, font rewriting in licence text and the
 * recursive file search, several of them against the stub servers.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LORDELIX.NamedArgs;
using Xunit;

namespace STIM.Tests
{
    [Collection("stubs")]
    public class ProgramTests
    {
        /// <summary>
        /// Find searches child controls recursively, and Single throws unless exactly one control
        /// has the name.
        /// </summary>
        internal static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        internal static frmMain Start(string commandLine = "")
        {
            // The command line is a static shared by all tests and is set before the form is
            // created.
            Program.CommandLine = new CNamedArgs(commandLine);
            var form = new frmMain();
            form.Show();
            // Lets queued window messages be handled before the controls are read.
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void StartsWithTheWelcomePage()
        {
            using (var form = Start())
            {
                Assert.Equal("Welcome to STIM", Find<Control>(form, "welcome_title").Text);
                Assert.Equal(new[] { "EN", "DE" }, Find<ComboBox>(form, "cmbLang").Items.Cast<string>());
                Assert.Equal(new[] { "MetaTrader 4", "MetaTrader 5" }, Find<ComboBox>(form, "cmbHost").Items.Cast<string>());
                Assert.Equal(new[] { "Version 26", "Version 2.99" }, Find<ComboBox>(form, "cmbVersion").Items.Cast<string>());
            }
        }

        [Fact]
        public void LicencesAreLoadedAndAcceptedByHash()
        {
            bool notFound;
            var eula = EulaRecords.Load("http://files.vendor.example/st/x26/panel5/eula.rtf", out notFound);
            Assert.False(notFound);
            Assert.Equal(64, eula.Hash.Length);
            Assert.Null(EulaRecords.Load("http://files.vendor.example/st/x26/panel4/eula.rtf", out notFound));
            Assert.True(notFound);
            // Through the stub server an offline host gets 503 and a missing file 404; Load is
            // expected to set notFound only for the missing file.
            using (Stubs.Offline("files.vendor.example"))
            {
                Assert.Null(EulaRecords.Load("http://files.vendor.example/st/x26/panel5/eula.rtf", out notFound));
                Assert.False(notFound);
            }
            string store = Path.Combine(Stubs.TempFolder(), "Licenses");
            Assert.False(EulaRecords.IsAccepted(store, eula));
            EulaRecords.Accept(store, eula);
            Assert.True(EulaRecords.IsAccepted(store, eula));
            // Acceptance is tied to the exact text: the same text with one added space is not
            // accepted.
            Assert.False(EulaRecords.IsAccepted(store, new EulaDocument(eula.Text + " ")));
        }

        [Fact]
        public void FamilyCatalogListsChannelsAndBuilds()
        {
            global::STSPHP.STSPHP.IsReachable();
            var products = FamilyUpdateCatalog.Load("x26", out var warnings);
            Assert.Empty(warnings);
            Assert.Equal("beta", products.Single(p => p.Id == "st5beta").Channel);
            var st5 = products.Single(p => p.Id == "st5deploy");
            Assert.Equal(("release", 2601, "panel5", "st"), (st5.Channel, st5.Build, st5.LocalName, st5.VendorId));
            Assert.Empty(FamilyUpdateCatalog.Load("x27", out warnings));
            Assert.Equal(new[] { "VendorUnavailable", "VendorUnavailable" }, warnings.Select(w => w.Key));
        }

        [Fact]
        public async Task NothingRunningGivesNoShutdownIssue()
        {
            var terminals = new UpdateTerminals();
            // The /none paths name no running program, so no shutdown issue is expected.
            Assert.Null(await terminals.CloseAllAsync("/none/st_air.exe", true, "/none/sea_app.exe"));
            Assert.Null(await UpdateTerminals.CloseSharedApplicationsAsync("/none/st_air.exe", "/none/sea_app.exe"));
            terminals.Restart(null);
            Assert.Null(terminals.Error);
        }

        [Fact]
        public void FontsAndFileSearch()
        {
            // Only names inside the font table are replaced, and family tags such as \fswiss stay;
            // the word Arial in the body text is left alone.
            Assert.Equal(@"{\rtf1{\fonttbl{\f0\fswiss Segoe UI;}{\f1 Segoe UI;}}\f0 Arial text}",
                RtfFonts.UseSegoeUI(@"{\rtf1{\fonttbl{\f0\fswiss Arial;}{\f1 Times New Roman;}}\f0 Arial text}"));
            // Text with no font table comes back unchanged.
            Assert.Equal("plain", RtfFonts.UseSegoeUI("plain"));
            string root = Stubs.TempFolder();
            Directory.CreateDirectory(Path.Combine(root, "A", "MQL5"));
            File.WriteAllText(Path.Combine(root, "A", "terminal64.exe"), "");
            File.WriteAllText(Path.Combine(root, "A", "MQL5", "terminal64.exe"), "");
            // Both the top-level and the nested terminal64.exe are found.
            Assert.Equal(2, FileDirectorySearch.Search(root, "terminal64.exe").Count);
            // A missing root gives an empty result instead of an exception.
            Assert.Empty(FileDirectorySearch.Search(Path.Combine(root, "none"), "terminal64.exe"));
        }
    }
}
