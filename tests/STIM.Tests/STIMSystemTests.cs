/*
 * Exercises STIMSystem and STIMConnect against the Stubs servers and data folder: vendor and
 * product loading per product version, login and product selection, deployment and upload to the
 * vendor file area, vendor variables, edition setups and deploy tests. The constructor resets
 * shared static state before every test. It pings the server, sets STS.ProductVersion to "x26" and
 * calls Init and then Reload. A test that changes the version must set it back and reload. The
 * class sits in the "stubs" collection, so it never runs in parallel with other tests that touch
 * the same server files, the current directory and the static STIMSystem state.
 */
using System.IO;
using STSPHP;
using Xunit;
using STS = global::STSPHP.STSPHP;

namespace STIM.Tests
{
    [Collection("stubs")]
    public class STIMSystemTests
    {
        /// <summary>
        /// Index of vendor "st" in STIMSystem.Vendor, looked up again on each access so it still
        /// holds after a Reload inside a test.
        /// </summary>
        static int St => STIMSystem.IndexOfVendor("st");

        /// <summary>
        /// Flattens an installation XML into one "name value" line per element, walking
        /// GetFirstElement("response") and then GetNextElement until null, so tests can check file
        /// names with Contains; with no response element the result is an empty string.
        /// </summary>
        static string Files(LORDELIX.CXML install)
        {
            string text = "";
            for (var e = install.GetFirstElement("response"); e != null; e = install.GetNextElement())
                text += e.Name() + " " + e.Value() + "\n";
            return text;
        }

        public STIMSystemTests()
        {
            // Reachability is probed but not asserted here; Init and Reload below must succeed for
            // every test.
            STS.IsReachable();
            // Every test starts on version "x26"; VersionChangeReloadsVendorsAndProducts switches
            // to "299" and back before it ends.
            STS.ProductVersion = "x26";
            Assert.True(STIMSystem.Init());
            Assert.True(STIMSystem.Reload());
        }

        [Fact]
        public void VendorDeploysThroughSTIMConnect()
        {
            // The local development settings are read from local_dev.ini in the Stubs data folder
            // before the connection is built.
            Assert.True(STIMSystem.ReadLocalDev(Path.Combine(Stubs.Root, "local_dev.ini")));
            var connect = new STIMConnect { VendorId = "st", VendorPass = "st-secret", ProductVersion = "x26" };
            Assert.True(connect.SelectProduct("stcommon"), connect.LastError);
            Assert.Equal("Sample Common Files", connect.GetProductAttribute("name"));
            // At level All the setup lists common.dat with a source URL made of the vendor file
            // URL, the version and the product id.
            Assert.Contains("http://files.vendor.example/st/x26/stcommon/common.dat", connect.GetSetupXML(STIMSystem.SetupXMLLevels.All).GetFirstElement("root;files").Attribute("source").Value());

            string dir = Stubs.TempFolder(), current = Directory.GetCurrentDirectory();
            File.WriteAllText(Path.Combine(dir, "common.dat"), "shared data");
            File.WriteAllText(Path.Combine(dir, "notes.txt"), "notes");
            // Deploy runs with the temp folder as current directory; finally restores the previous
            // one even when an assertion throws, since later tests depend on it.
            Directory.SetCurrentDirectory(dir);
            try
            {
                // Deploy returns 0 and reports its count in LastError: one file is counted
                // although the folder holds two.
                Assert.Equal(0, connect.Deploy());
                Assert.Equal("Deploy: 1 files, 0 failed", connect.LastError);
            }
            finally { Directory.SetCurrentDirectory(current); }
            // UploadFile places the file in the given subfolder of the product's area, here
            // st/x26/stcommon/docs/notes.txt.
            Assert.True(connect.UploadFile(Path.Combine(dir, "notes.txt"), "docs"), connect.LastError);
            Assert.Equal("notes", File.ReadAllText(Stubs.FileArea("st", "x26", "stcommon", "docs", "notes.txt")));
            // UploadDirectory returns the number of files sent: both files of the temp folder go
            // to the "all" subfolder.
            Assert.Equal(2, connect.UploadDirectory(dir, "all"));
            Assert.True(File.Exists(Stubs.FileArea("st", "x26", "stcommon", "all", "common.dat")));

            Assert.True(connect.LoadVendorVars("MT5"));
            Assert.Equal("terminal64.exe", connect.GetVendorVar("terminal"));
            // Known names between percent signs are replaced; %x% has no variable and stays as
            // written.
            Assert.Equal("MQL5/terminal64.exe %x%", connect.ApplyVendorVars("%mql%/%terminal% %x%"));
            // Loading an unknown host fails; MT5 is then loaded again and its variable read back.
            Assert.False(connect.LoadVendorVars("MT9"));
            Assert.True(connect.LoadVendorVars("MT5"));
            Assert.Equal("terminal64.exe", connect.GetVendorVar("terminal"));
            // The static lookup fills parallel id and value lists for vendor St at x26 in matching
            // order: terminal with terminal64.exe, mql with MQL5.
            Assert.True(STIMSystem.GetVendorVars(St, "MT5", out var ids, out var values, "x26"));
            Assert.Equal("terminal;mql", ids.ToString(";"));
            Assert.Equal("terminal64.exe;MQL5", values.ToString(";"));
        }

        [Fact]
        public void LoginAndSelectionErrors()
        {
            // A wrong password makes Login return false with "Login failed"; changing VendorPass
            // on the same object lets the next Login succeed.
            var connect = new STIMConnect { VendorId = "st", VendorPass = "wrong" };
            Assert.False(connect.Login());
            Assert.Equal("Login failed", connect.LastError);
            connect.VendorPass = "st-secret";
            Assert.True(connect.Login());
            // A product name may carry a version before an underscore: "x26_nothing" has a valid
            // version but an unknown product, "x.y_stcommon" fails on the version, and
            // "x26_stcommon" sets ProductVersion to x26.
            Assert.False(connect.SelectProduct("x26_nothing"));
            Assert.Equal("Invalid product", connect.LastError);
            Assert.False(connect.SelectProduct("x.y_stcommon"));
            Assert.Equal("Invalid product version", connect.LastError);
            Assert.True(connect.SelectProduct("x26_stcommon"));
            Assert.Equal("x26", connect.ProductVersion);
            // Another vendor's login selects the product anew: mv has no stcommon.
            connect.VendorId = "mv";
            connect.VendorPass = "mv-secret";
            Assert.False(connect.SelectProduct());
            Assert.Equal("Invalid product", connect.LastError);
            connect.VendorId = "st";
            connect.VendorPass = "st-secret";
            // A named ProductSetupFile that does not exist makes selection fail, with the file
            // name quoted in LastError.
            connect.ProductSetupFile = "missing.xml";
            Assert.False(connect.SelectProduct());
            Assert.Equal("Setup data not found by 'missing.xml'", connect.LastError);
        }

        [Fact]
        public void VersionChangeReloadsVendorsAndProducts()
        {
            // A version change needs a Reload before vendor URLs and product lists follow it; the
            // x26 state is restored at the end of the test.
            STS.ProductVersion = "299";
            Assert.True(STIMSystem.Reload());
            Assert.Equal("http://files.vendor.example/st/299/", STIMSystem.Vendor[St].Url);
            // At 299 st5ce is listed and st5deploy is not, yet asking for st5deploy's URL with an
            // explicit x26 still gives the x26 panel5 path.
            Assert.NotNull(STIMSystem.GetProductNode(St, "st5ce", null));
            Assert.Null(STIMSystem.GetProductNode(St, "st5deploy", null));
            Assert.Equal("http://files.vendor.example/st/x26/panel5/", STIMSystem.GetVendorProductUrl(St, "st5deploy", "x26"));
            // LoadProductInfo on its own keeps the vendor URL at the 299 value set by the last
            // Reload.
            STIMSystem.LoadProductInfo();
            Assert.Equal("http://files.vendor.example/st/299/", STIMSystem.Vendor[St].Url);
            STS.ProductVersion = "x26";
            Assert.True(STIMSystem.Reload());
            // Back at x26, the vendor's product XML again contains st5deploy.
            Assert.Contains("id=\"st5deploy\"", STIMSystem.Vendor[St].ProductXML);
        }

        [Fact]
        public void EditionsAndIncludesBuildInstallations()
        {
            // st5deploy has two editions; BuildInstallation takes an edition key (basic, pro) and
            // adds only that edition's own files, so basic has basic.set but no pro.set.
            var editions = STIMSystem.LoadProductEditionSetup(St, "st5deploy", "x26");
            Assert.Equal(new[] { "Basic", "Professional" }, editions.Editions.ConvertAll(e => e.Name));
            string basic = Files(editions.BuildInstallation("basic"));
            Assert.Contains("basic.set", basic);
            Assert.DoesNotContain("pro.set", basic);
            Assert.Contains("pro.set", Files(editions.BuildInstallation("pro")));
            // Here a null edition key throws EditionSetupException with ResourceKey Err_NoEdition.
            Assert.Equal("Err_NoEdition", Assert.Throws<EditionSetupException>(() => editions.BuildInstallation(null)).ResourceKey);

            // A setup.xml in the current folder is no setup from the server.
            string current = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(Stubs.TempFolder());
            File.WriteAllText("setup.xml", "<root><files><file name=\"local.dat\" action=\"copy\"/></files></root>");
            LORDELIX.CXML install;
            // st4deploy accepts a null edition; the current directory is restored in finally
            // before any assertion runs.
            try { install = STIMSystem.LoadProductEditionSetup(St, "st4deploy", "x26").BuildInstallation(null); }
            finally { Directory.SetCurrentDirectory(current); }
            // cntfiles on the response element gives the file count; the stcommon source URL shows
            // that files of another product are included.
            Assert.Equal(2, install.GetFirstElement("response").Attribute("cntfiles").Int());
            Assert.Contains("http://files.vendor.example/st/x26/stcommon/common.dat", Files(install));

            // Loading fails with distinct resource keys: stbundle's editions are rejected as
            // invalid, and an unknown product cannot be loaded at all.
            Assert.Equal("Err_InvalidEditions", Assert.Throws<EditionSetupException>(() => STIMSystem.LoadProductEditionSetup(St, "stbundle", "x26")).ResourceKey);
            Assert.Equal("Err_LoadEditions", Assert.Throws<EditionSetupException>(() => STIMSystem.LoadProductEditionSetup(St, "nothing", "x26")).ResourceKey);
        }

        [Fact]
        public void DeployTestCountsMissingFiles()
        {
            string lastLine = null;
            // Keeps only the protocol text seen at the first OnProtocolAdd event; the event is
            // static, so the handler is removed in finally and cannot outlive the test.
            System.EventHandler added = (s, e) => lastLine = lastLine ?? STIMSystem.Protocol.Text;
            STIMSystem.OnProtocolAdd += added;
            try
            {
                // With level First DeployTest returns the number of missing files, 4 here; the
                // first protocol line starts with "Missing: " and the summary is left as
                // Protocol.Text.
                Assert.Equal(4, STIMSystem.DeployTest(St, "st5deploy", null, STIMSystem.SetupXMLLevels.First, "x26"));
            }
            finally { STIMSystem.OnProtocolAdd -= added; }
            Assert.StartsWith("Missing: ", lastLine);
            Assert.Equal("Deploy test: 4 files, 4 missing", STIMSystem.Protocol.Text);
            // An unknown product yields -1 instead of a count.
            Assert.Equal(-1, STIMSystem.DeployTest(St, "nothing", null, STIMSystem.SetupXMLLevels.All, "x26"));
        }
    }
}
