/*
 * Checks licence verification against the stub servers, whose licence scripts answer with errors,
 * and the reading and writing of status fields in response text.
 */
using Xunit;
using STSPHP;
using STS = global::STSPHP.STSPHP;

namespace STIM.Tests
{
    [Collection("stubs")]
    public class LicenceTests
    {
        [Fact]
        public void LicenceServerRefusesAndNoLicenceIsReported()
        {
            var product = new STSProduct { VendorId = "st", ProductId = "st5deploy", ProductName = "Sample Panel 5", LicenseKeys = "KEY-1", ProductBuild = 2601 };
            // With the server refusing, a product with a key is expected to report NoLicense and
            // an Invalid licence, with no version status set.
            Assert.Equal(VerificationStatus.NoLicense, product.Verify(VerificationMode.Both, false));
            Assert.Equal(LicenseStatus.Invalid, product.LicenseStatus);
            Assert.Equal(VersionStatus.None, product.VersionStatus);

            Assert.Equal(LicenseStatus.Invalid, STS.GetLicenseStatus(STS.VerifyBundle("st", "st5deploy", "KEY-1")));
            // The expected text equals the stub's answer for licence commands without its
            // #LCRBEGIN# and #LCREND# markers.
            Assert.Equal("status=err;l_status=invalid;", STS.VerifyLicenseKey("ABCD"));
            Assert.Equal(LicenseStatus.Invalid, STS.GetLicenseStatus(STS.VerifyVersion("st", "st5deploy", 2601)));
            Assert.Contains("status=err;", STS.GetInstantLicenseLics("st"));
            Assert.False(STS.ResetInstantLics("st"));
            Assert.Equal("status=err;", STS.RunSTLService("check", "st", "&id=1"));
            Assert.Equal("status=err;", STS.RunSTLService_PublishLicense(1, "st"));
            Assert.Equal("status=err;", STS.STLRunScript_Old("st", "&lcm=chklcform"));
        }

        [Fact]
        public void ResponseCodesAreReadAndWritten()
        {
            Assert.Equal(VersionStatus.OutDated, STS.GetVersionStatus("status=ok;p_vr=3;"));
            Assert.Equal(VersionStatus.Invalid, STS.GetVersionStatus("p_vr=9;"));
            Assert.Equal(LicenseStatus.None, STS.GetLicenseStatus("status=ok;"));
            // SetLicenseStatus adds the status to the content so that GetLicenseStatus reads it
            // back, and the same content is read as a Product licence.
            string content = STS.SetLicenseStatus(LicenseStatus.Active, "status=ok;");
            Assert.Equal(LicenseStatus.Active, STS.GetLicenseStatus(content));
            Assert.Equal(LicenseType.Product, STS.GetLicenseType(content));
        }
    }
}
