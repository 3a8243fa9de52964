/*
 * Calls the static STSPHP client directly to check the key=value; text each server query returns,
 * and the fallback from the primary host through the mirrors. It shares the "stubs" collection
 * because Stubs.Offline changes which hosts answer for every test.
 */
using Xunit;
using STS = global::STSPHP.STSPHP;

namespace STIM.Tests
{
    [Collection("stubs")]
    public class StsClientTests
    {
        [Fact]
        public void QueriesTheServer()
        {
            Assert.True(STS.IsReachable());
            Assert.Contains("vendors=st,mv;", STS.GetSTIMInitData());
            Assert.Contains("url=http://files.vendor.example/st/x26/;", STS.GetVendorData("st", null, null, "x26"));
            Assert.Contains("id=\"st5ce\"", STS.GetSTIMProducts("st", "299"));
            Assert.Contains("url=http://files.vendor.example/st/x26/panel5/;", STS.GetVendorProductUrl("st", "st5deploy", null, null, "x26"));
            Assert.Contains("terminal=terminal64.exe;", STS.GetVendorVar("st", "*", "MT5"));
            Assert.Contains("minbuild=100;", STS.GetVar("minbuild", "stim"));
            Assert.Contains("channel=release;", STS.GetProductVars("st", "st5deploy"));
            Assert.Contains("name=Sample Panel Licence;", STS.GetSTLProductName("17"));
            Assert.True(STS.VerifyUser("st", "st-secret"));
            Assert.False(STS.VerifyUser("st", "wrong"));
            // A null vendor id is refused just like a wrong password.
            Assert.False(STS.VerifyUser(null, "st-secret"));
        }

        [Fact]
        public void FallsBackToTheNextServer()
        {
            using (Stubs.Offline("sts.primary-host.example"))
            {
                Assert.True(STS.IsReachable());
                // An index probes a single server: 0 is the offline primary and 1 the next one,
                // while with no argument the call succeeds if any server answers.
                Assert.False(STS.IsReachable(0));
                Assert.True(STS.IsReachable(1));
                Assert.Contains("status=ok;", STS.GetSTIMInitData());
            }
            using (Stubs.Offline("sts.primary-host.example", "sts.mirror-one.example", "sts.mirror-two.example"))
            {
                Assert.False(STS.IsReachable());
                // With all three hosts offline, Status reports NoPing and queries return null
                // rather than throwing.
                Assert.Equal(global::STSPHP.STSStatus.NoPing, STS.Status());
                Assert.Null(STS.GetSTIMInitData());
            }
        }
    }
}
