/*
 * Drives the STIMSystem and STSPHP calls for one vendor and one product through a stateful object.
 * Every operation first calls Login, which verifies the vendor and finds its index. It then calls
 * SelectProduct, which resolves the product node and its FTP folder and checks that the setup file
 * can be read. Results are cached in fields, and each setter clears what depends on it. So a new
 * credential forces a new login, and a new product forces a new selection. Vendor variables are
 * loaded separately and substituted into %name% placeholders.
 */
using LORDELIX;
using LORDELIX.Common;
using LORDELIX.NamedArgs;
using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Windows.Forms;

namespace STSPHP
{
    public class STIMConnect
    {
        private string m_sts_vendor;
        private string m_sts_pass;
        private string m_sts_vendorconfig;

        /// <summary>
        /// The requested id is kept as given; m_sts_productid is the id used for lookups, with any
        /// version prefix removed.
        /// </summary>
        private string m_sts_productid_requested;
        private string m_sts_productid;
        private string m_sts_productversion;

        /// <summary>
        /// Holds the validation error from the last id or version setter; SelectProduct reports it
        /// instead of selecting.
        /// </summary>
        private string m_productid_error;
        /// <summary>
        /// While true, the product id is used whole and not split.
        /// </summary>
        private bool m_sts_productversion_explicit;

        public string VendorId
        {
            get { return m_sts_vendor; }
            // Changing a credential sets the login state back to not tried and drops the vendor
            // index and the selected product's folder, so the next Login verifies again and the
            // next SelectProduct selects anew.
            set
            {
                m_sts_vendor = value;
                m_loginstatus = 0;
                m_sts_vendorindex = -1;
                m_sts_productdirectory = null;
            }
        }

        public string VendorConfig
        {
            get { return m_sts_vendorconfig; }
            set
            {
                m_sts_vendorconfig = value;
                m_loginstatus = 0;
                m_sts_vendorindex = -1;
                m_sts_productdirectory = null;
            }
        }

        public string VendorPass
        {
            get { return m_sts_pass; }
            set
            {
                m_sts_pass = value;
                m_loginstatus = 0;
                m_sts_vendorindex = -1;
                m_sts_productdirectory = null;
            }
        }

        public string ProductId
        {
            get { return m_sts_productid_requested; }
            set { SetProductId(value); }
        }

        public string ProductVersion
        {
            get { return m_sts_productversion; }
            set
            {
                SetProductVersion(value);
            }
        }

        /// <summary>
        /// _ResetProduct clears the setup file name, so the value is assigned after it.
        /// </summary>
        public string ProductSetupFile
        {
            get { return m_sts_productsetupfile; }
            set
            {
                _ResetProduct();
                m_sts_productsetupfile = value;
            }
        }

        /// <summary>
        /// An empty version drops the explicit flag and splits the requested id again. Otherwise
        /// the version may hold only ASCII letters, digits and '-'. A valid version is used with
        /// the unsplit id. An invalid one sets the error and keeps the previous version.
        /// </summary>
        private void SetProductVersion(string value)
        {
            _ResetProduct();
            m_productid_error = null;
            if (string.IsNullOrEmpty(value))
            {
                m_sts_productversion_explicit = false;
                SetProductId(m_sts_productid_requested);
                return;
            }

            m_sts_productversion_explicit = true;
            foreach (var ch in value)
            {
                if (!((ch >= 'A' && ch <= 'Z') ||
                      (ch >= 'a' && ch <= 'z') ||
                      (ch >= '0' && ch <= '9') ||
                      ch == '-'))
                {
                    m_productid_error = "Invalid product version";
                    return;
                }
            }

            m_sts_productversion = value;
            m_sts_productid = m_sts_productid_requested;
        }

        /// <summary>
        /// Without an explicit version, the id is split at its first '_' unless that is the first
        /// or last character. "2-1_tool" gives version 2-1 and id tool, while "_tool" keeps the
        /// whole text as id with no version. A prefix like "v.2" sets the error.
        /// </summary>
        private void SetProductId(string value)
        {
            _ResetProduct();
            m_sts_productid_requested = value;
            m_sts_productid = value;
            m_productid_error = null;

            if (string.IsNullOrEmpty(value))
            {
                m_sts_productversion = null;
                m_sts_productversion_explicit = false;
                return;
            }

            if (m_sts_productversion_explicit)
                return;

            m_sts_productversion = null;

            int idx = value.IndexOf('_');
            if (idx > 0 && idx < value.Length - 1)
            {
                var version = value.Substring(0, idx);
                foreach (var ch in version)
                {
                    if (!((ch >= 'A' && ch <= 'Z') ||
                          (ch >= 'a' && ch <= 'z') ||
                          (ch >= '0' && ch <= '9') ||
                          ch == '-'))
                    {
                        m_productid_error = "Invalid product version";
                        return;
                    }
                }

                m_sts_productversion = version;
                m_sts_productid = value.Substring(idx + 1);
            }
        }

        /// <summary>
        /// Clearing the folder makes the next SelectProduct run in full. A setup file name set
        /// through ProductSetupFile does not outlive a product change.
        /// </summary>
        private void _ResetProduct()
        {
            m_sts_productdirectory = null;
            m_productnode = null;
            m_sts_productsetupfile = null;
        }

        private string m_sts_productsetupfile = "setup.xml";
        private int m_sts_vendorindex = -1;

        private string m_ftp_basedirectory;
        private string m_sts_productdirectory;
        private CXMLElement m_productnode;

        private string m_lasterror;
        public string LastError
        {
            get { return m_lasterror; }
        }


        /// <summary>
        /// Do not upload files but signal that upload is success
        /// </summary>
        private bool m_testmode;
        public bool TestMode
        {
            get { return m_testmode; }
            set { m_testmode = value; }
        }

        /// <summary>
        /// 0 means not tried, 1 logged in, 2 tried and failed; only the credential setters set it
        /// back to 0.
        /// </summary>
        private int m_loginstatus;

        /// <summary>
        /// A failure is remembered: later calls return false without calling VerifyUser again until
        /// a credential changes, though STIMSystem.Init still runs on each call. A user who
        /// verifies but has no vendor entry also stays at 2.
        /// </summary>
        public bool Login()
        {
            m_lasterror = null;
            if (m_loginstatus == 1) return true; // Logged in allready
            if (!STIMSystem.Init())
            {
                m_lasterror = "STIM system init failed";
                return false;
            }

            m_lasterror = "Login failed";

            if (m_loginstatus == 2) return false;
            m_loginstatus = 2;
            if (STSPHP.VerifyUser(m_sts_vendor, m_sts_pass))
            {
                m_sts_vendorindex = STIMSystem.IndexOfVendor(m_sts_vendor);
                if (m_sts_vendorindex == -1) return false;

                m_loginstatus = 1;
                m_lasterror = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns early once a product folder is set, so the operations below do the remote work
        /// only once. A passed id that differs from the requested one replaces it and resets the
        /// selection.
        /// </summary>
        public bool SelectProduct(string vendorproductid = null)
        {
            m_lasterror = null;
            if (!Login()) return false;  // Login included

            if (vendorproductid != null && vendorproductid != m_sts_productid_requested)
            {
                SetProductId(vendorproductid);
            }

            if (m_productid_error != null)
            {
                m_lasterror = m_productid_error;
                return false;
            }

            if (string.IsNullOrEmpty(m_sts_productid))
            {
                m_lasterror = "Invalid product";
                return false;
            }

            if (m_sts_productdirectory != null)
                return true; // already done SelectProduct

            if (!STIMSystem.LoadVendorData(m_sts_vendorindex, m_sts_productversion))
            {
                m_lasterror = "Vendor data not found for product version";
                return false;
            }

            string url = STIMSystem.Vendor[m_sts_vendorindex].Url;
            // The vendor URL must start with URL_Root. The rest of the URL becomes the FTP base
            // folder: root R and URL R + x give x.
            if (string.IsNullOrEmpty(url) ||
                string.IsNullOrEmpty(STIMSystem.URL_Root) ||
                url.IndexOf(STIMSystem.URL_Root) != 0)
            {
                m_lasterror = "Vendor path is not applicable";
                return false;
            }

            m_ftp_basedirectory = url.Substring(STIMSystem.URL_Root.Length);
            m_productnode = STIMSystem.GetProductNode(m_sts_vendorindex, m_sts_productid, m_sts_productversion);
            if (m_productnode == null)
            {
                m_lasterror = "Invalid product";
                _ResetProduct();
                return false;
            }
            string name = STIMSystem.GetVendorProductLocalname(m_productnode);
            // The folder is set before the setup check, so each failure below must call
            // _ResetProduct; otherwise the early return would report success.
            m_sts_productdirectory = Commons.SafeUrl(m_ftp_basedirectory, name);

            var vendorproducturl = STIMSystem.GetVendorProductUrl(m_sts_vendorindex, m_sts_productid, m_sts_productversion);

            if (vendorproducturl != null)
            {
                // Product XML must be a clean setup.xml loading
                if (Commons.IsEmpty(m_sts_productsetupfile)) m_sts_productsetupfile = "setup.xml";
                // A null HTTP result is replaced by an empty string, which avoids the exception
                // from CXML's constructor. That text has no declaration, so the check fails.
                // "*;files" asks for a files element inside the root.
                CXML x = new CXML(LORDELIX.Internet.HTTP.Get(vendorproducturl + m_sts_productsetupfile, true) ?? "");
                if (x.GetFirstElement("*;files") != null)
                {
                    return true;
                }
            }
            m_lasterror = "Setup data not found by '" + m_sts_productsetupfile +  "'";

            _ResetProduct();

            return false;
        }

        /// <summary>
        /// A null target uses the local file name. A target without '.' is a folder, and the file
        /// name is appended to it. Anything else is a file path under the product folder. Test mode
        /// sends nothing and returns true.
        /// </summary>
        public bool UploadFile(string localfile, string targetpath)
        {
            if(!Login()) return false; // Handles also vendor selection
            if(!SelectProduct(null)) return false;

            if (!File.Exists(localfile))
            {
                m_lasterror = "Source file does not exist '" + localfile + "'";
                return false;
            }

            if (targetpath == null)
            {
                targetpath = Commons.GetFileName(localfile, Commons.FileName.Name);
            }
            else if (targetpath.IndexOf(".") < 0)
            {
                targetpath = Commons.SafeUrl(targetpath, Commons.GetFileName(localfile, Commons.FileName.Name));
            }

            targetpath = Commons.SafeUrl(m_sts_productdirectory, targetpath); // Make prefixed complete target
            if (!m_testmode && !STIMSystem.FTP.Upload(targetpath, localfile, true, 4)) // with Production version directory autocreation
            {
                m_lasterror = "File could not be uploaded '" + Commons.GetFileName(localfile, Commons.FileName.Name);
                return false;
            }
            m_lasterror = null;
            return true;
        }

        /// <summary>
        /// Returns -1 when login or selection fails; otherwise returns the FTP count, and a
        /// negative count copies the FTP error. Test mode uploads nothing and returns 0.
        /// </summary>
        public int UploadDirectory(string localpath, string targetpath = null, string filter = "*")
        {
            if (!Login()) return -1; // Handles also vendor selection
            if (!SelectProduct(null)) return -1; // Do nothing

            if (targetpath == null)
            {
                targetpath = "";
            }
            targetpath = Commons.SafeUrl(m_sts_productdirectory, targetpath); // Make prefixed complete target
            int n = 0;
            if (!m_testmode)
            {
                n = STIMSystem.FTP.UploadDirectory(targetpath, localpath, filter);
                if (n < 0)
                {
                    m_lasterror = STIMSystem.FTP.LastError;
                }
            }

            return n;
        }

        /// <summary>
        /// A call without arguments binds to this overload rather than the one with an optional
        /// levels parameter; both use all levels by default.
        /// </summary>
        public CXML GetSetupXML()
        {
            if (!Login()) return null; // Handles also vendor selection
            if (!SelectProduct(null)) return null; // Do nothing
            return STIMSystem.LoadProductSetupXML(m_sts_vendorindex, m_sts_productid, m_sts_productsetupfile, STIMSystem.SetupXML.Both, STIMSystem.SetupXMLLevels.All, m_sts_productversion);
        }

        public int Deploy(STIMSystem.SetupXMLLevels levels = STIMSystem.SetupXMLLevels.All)
        {
            if (!Login()) return -1; // Handles also vendor selection
            if (!SelectProduct(null)) return -1; // Do nothing
            int result = STIMSystem.Deploy(m_sts_vendorindex, m_sts_productid, m_sts_productsetupfile, levels, m_testmode, m_sts_productversion);
            // Set whatever the result, so LastError may hold text after a success.
            m_lasterror = STIMSystem.Protocol.Text;
            return result;
        }

        public CXML GetSetupXML(STIMSystem.SetupXMLLevels levels = STIMSystem.SetupXMLLevels.All)
        {
            if (!Login()) return null; // Handles also vendor selection
            if (!SelectProduct(null)) return null; // Do nothing
            return STIMSystem.LoadProductSetupXML(m_sts_vendorindex, m_sts_productid, m_sts_productsetupfile, STIMSystem.SetupXML.Both, levels, m_sts_productversion);
        }

        /// <summary>
        /// Starts a walk over setup entries held inside STIMSystem and returns the first one;
        /// GetSetupXML_Next continues it. The out values stay null if login, selection or the start
        /// fails.
        /// </summary>
        public bool GetSetupXML_First(out string name, out string url, out string origin, STIMSystem.SetupXMLLevels levels = STIMSystem.SetupXMLLevels.All)
        {
            name = null;
            url = null;
            origin = null;
            if (!Login()) return false; // Handles also vendor selection
            if (!SelectProduct(null)) return false; // Do nothing

            if (STIMSystem._DeployBegin(m_sts_vendorindex, m_sts_productid, m_sts_productsetupfile, levels, m_sts_productversion) == null)
            {
                m_lasterror = STIMSystem.SetupError ?? "Setup data could not be read for '" + m_sts_productid + "'";
                return false;
            }

            return GetSetupXML_Next(out name, out url, out origin);
        }

        /// <summary>
        /// Checks neither login nor selection, so it continues only a walk started by a successful
        /// GetSetupXML_First.
        /// </summary>
        public bool GetSetupXML_Next(out string name, out string url, out string origin)
        {
            return STIMSystem._DeployNext(out name, out url, out origin)!= null;
        }

        public string GetProductAttribute(string attrname)
        {
            if (!Login()) return null;
            if (!SelectProduct(null)) return null;
            // m_productnode comes from the SelectProduct above. Attribute never returns null, so a
            // missing attribute yields null.
            return m_productnode.Attribute(attrname).Value();
        }

        /// <summary>
        /// Vars are cached by vendor index, platform and product version, and the same triple skips
        /// the reload. A failed load has cleared the vars, so it drops the cache key.
        /// </summary>
        public bool LoadVendorVars(string platform)
        {
            if (!Login())
            {
                return false;
            }

            if (var_vendor == m_sts_vendorindex &&
                platform == var_platform &&
                m_sts_productversion == var_productversion)
            {
                return true;
            }

            if (!STIMSystem.GetVendorVars(
                m_sts_vendorindex,
                platform,
                out vendor_var_id,
                out vendor_var_value,
                m_sts_productversion))
            {
                var_vendor = -1;
                return false;
            }

            var_vendor = m_sts_vendorindex;
            var_platform = platform;
            var_productversion = m_sts_productversion;
            return true;
        }

        /// <summary>
        /// Reloads with the cached platform and skips the cache check; only a vendor index from an
        /// earlier Login is needed. On success the cache key is left unchanged.
        /// </summary>
        public bool ApplyVendorVarsOverride()
        {
            if (m_sts_vendorindex < 0)
            {
                return false;
            }

            if (!STIMSystem.GetVendorVars(
                m_sts_vendorindex,
                var_platform,
                out vendor_var_id,
                out vendor_var_value,
                m_sts_productversion))
            {
                var_vendor = -1;
                return false;
            }
            return true;
        }

        public string GetVendorVar(string varname)
        {
            if (vendor_var_id == null) return null;
            // The id and value arrays are parallel, so a name's value sits at the same index.
            int idx = vendor_var_id.IndexOf(varname);
            if (idx == -1) return null;
            return vendor_var_value[idx];
        }

        /// <summary>
        /// Replaces each %name% in array order, so text inserted by one replacement can be replaced
        /// by a later one. With ROOT = C:\x, %ROOT%\bin becomes C:\x\bin; unknown placeholders stay
        /// as written.
        /// </summary>
        public string ApplyVendorVars(string inout)
        {
            if (inout == null) return null; // Unattainable value, return also null
            if (inout.IndexOf("%") < 0) return inout; // No variables to be applied
            if (vendor_var_id == null) return inout; // Vars not available

            string output = inout;

            // Set envs
            for (int i = 0; i < vendor_var_id.Length; i++)
            {
                output = output.Replace("%" + vendor_var_id[i] + "%", vendor_var_value[i]);
            }

            return output;
        }

        public bool IsVendorVar(string varname)
        {
            if (vendor_var_id == null) return false; // Vars not available
            return vendor_var_id.IndexOf(varname) >= 0;
        }

        private LORDELIX.Common.CArrayString vendor_var_id;
        private LORDELIX.Common.CArrayString vendor_var_value;
        /// <summary>
        /// -1 marks the cache empty, so the next LoadVendorVars reloads.
        /// </summary>
        private int var_vendor = -1;
        private string var_platform;
        private string var_productversion;
    }
}
