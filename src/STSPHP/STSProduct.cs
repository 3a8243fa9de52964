/*
 * Holds a product's vendor, account and license data and verifies it against the server in one
 * call. Verify fills defaults for missing account fields, calls STSPHP.VerifyBundle, keeps the raw
 * reply and maps it to a VerificationStatus. It can show a message box for each problem found.
 */
using System;
using System.Windows.Forms;

namespace STSPHP {
    public class STSProduct {
        private AccountType a_type=AccountType.Undefined;
        public AccountType AccountType { get { return a_type; } set { a_type=value; } }
        public string ProductId { get; set; }
        public string ProductName { get; set; }
        public string VendorId { get; set; }
        public string VendorPass { get; set; }
        public string UserName { get; set; }
        public string CompanyName { get; set; }
        public string AccountNumber { get; set; }
        public int ProductBuild { get; set; }
        public string LicenseKeys { get; set; }

        private string m_result;
        /// <summary>
        /// Both properties re-parse m_result on every read. m_result stays null until Verify gets a
        /// reply, and the parsers call IndexOf on it, so they cannot be read before then.
        /// </summary>
        public VersionStatus VersionStatus { get { return STSPHP.GetVersionStatus(m_result); } }
        public LicenseStatus LicenseStatus { get { return STSPHP.GetLicenseStatus(m_result); } }

        public VerificationStatus Verify(VerificationMode mode=VerificationMode.Both,bool showmessages=true) {
            VerificationStatus vs=VerificationStatus.None;
            if(ProductId==null||VendorId==null) {
                if(showmessages) MessageBox.Show("General error during product verification",ProductName);
                return VerificationStatus.None;
            }

            // Defaults are written back to the properties, so they remain set for later calls.
            if(AccountType==AccountType.Undefined) AccountType=AccountType.Live;
            if(UserName==null) UserName=Environment.UserName;
            if(CompanyName==null) CompanyName="";
            bool browsermode=false;
            m_result=STSPHP.VerifyBundle(VendorId,ProductId,LicenseKeys,AccountNumber,UserName,CompanyName,AccountType,ProductBuild,VerificationMode.Both,browsermode);

            if(m_result==null) {
                if(showmessages) MessageBox.Show("General error during product verification",ProductName);
                return VerificationStatus.None;
            }
            // An invalid version ends verification here, and the license is not checked.
            if(VersionStatus==VersionStatus.Invalid) {
                if(showmessages) MessageBox.Show("This version is not longer applicable.\nPlease install a newer build.",ProductName);
                return VerificationStatus.Invalid;
            }
            if(LicenseStatus!=LicenseStatus.Active) {
                if(showmessages) MessageBox.Show("License-key is invalid or not applicable",ProductName);
                vs=VerificationStatus.NoLicense;
            }
            else
                vs=VerificationStatus.OK;

            // An outdated version only adds a notice and does not change the result. For example,
            // an active license with p_vr=3 still returns OK.
            if(VersionStatus==VersionStatus.OutDated) {
                if(showmessages) MessageBox.Show("A newer version is available.",ProductName);
            }
            return vs;
        }

    }
}
