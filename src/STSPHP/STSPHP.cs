/*
 * A static client for a set of STS server scripts. It picks a reachable server from a fixed list,
 * builds query URLs, runs GET requests through LORDELIX.Internet.HTTP and reads "name=value;" text
 * replies. Init caches the chosen URL in m_url and the outcome in m_sts_status. RunScript resolves
 * the URL through GetURL, then either retries read-only commands on other servers or queries every
 * server and joins the replies. The public wrappers assemble parameter strings (vendor, product
 * id, credentials, product version); some also cut out the part between license markers. The STL
 * helpers swap ScriptName temporarily and restore it afterwards.
 */
using System;
using System.Windows.Forms;

namespace STSPHP {
    public static class STSPHP {
        /// <summary>
        /// Appended directly after command names, so a non-empty value has to start with '&amp;' to
        /// form its own parameter.
        /// </summary>
        private static string m_sys_pass;
        public static string SysPass { set { m_sys_pass=value; } }
        /// <summary>
        /// A non-null value makes GetURL replace stsx.php with this script and leave out every
        /// query parameter. It also makes CanRetryRequest refuse retries.
        /// </summary>
        public static string ScriptName { set { m_script_name=value; } }
        public static string ProductVersion {
            get { return m_product_version; }
            set { m_product_version=value; }
        }

        #region core
        /// <summary>
        /// Null means no server is chosen, so the next Init probes the list again.
        /// </summary>
        private static string m_url=null;
        private static STSStatus m_sts_status=STSStatus.Undefined;

        /// <summary>
        /// List order is probe order: Init with -1 takes the first server that answers the ping.
        /// </summary>
        private static readonly string[] m_server_urls=new string[]
        {
            "https://sts.primary-host.example/sts/stsx.php",
            "sts.mirror-one.example/sts/stsx.php",
            "http://sts.mirror-two.example/sts/stsx.php",
        };

        /// <summary>
        /// With -1, a cached URL is reused, otherwise every server is probed in order. A given
        /// index probes only that server. With useping false the first candidate is accepted
        /// without any request. An index outside the list, such as 5 with three URLs, runs no
        /// iteration and ends with NoPing and false.
        /// </summary>
        private static bool Init(int serverno=-1,bool useping=true) {
            if(m_url!=null&&serverno==-1)
                return true;
            // Cleared first so that a failed probe leaves no stale server selected.
            m_url=null;

            int start;
            int end;
            if(serverno==-1) {
                start=0;
                end=m_server_urls.Length;
            }
            else {
                start=serverno;
                end=serverno+1;
            }
            for(int i=start;i>=0&&i<end&&i<m_server_urls.Length;i++) {
                string url=m_server_urls[i];
                if(!useping) {
                    m_url=url;
                    m_sts_status=STSStatus.OK;
                    return true;
                }
                // Check URL...
                string rtndata=LORDELIX.Internet.HTTP.Get(url+"?ping",true);
                // A server counts as alive when its reply contains "status=ok" anywhere.
                if(rtndata!=null&&rtndata.IndexOf("status=ok")>=0) {
                    // If status is OK return ...
                    m_url=url;
                    m_sts_status=STSStatus.OK;
                    return true;
                }
            }
            // All URLS are invalid!
            m_sts_status=STSStatus.NoPing;
            return false;
        }

        public static STSStatus Status() {
            return m_sts_status;
        }

        /// <summary>
        /// With -1 the cache is dropped and all servers are probed again, which can change the
        /// chosen server. An explicit index only pings that server and leaves m_url and the status
        /// untouched.
        /// </summary>
        public static bool IsReachable(int serverno=-1) {
            if(serverno==-1) {
                m_url=null;
                return Init(-1,true);
            }
            if(serverno<0||serverno>=m_server_urls.Length) return false;
            string rtndata=LORDELIX.Internet.HTTP.Get(m_server_urls[serverno]+"?ping",true);
            return rtndata!=null&&rtndata.IndexOf("status=ok")>=0;
        }

        private static string m_caller_id="generic";

        private static string m_version="100";
        private static string m_product_version="x26";
        private static string m_script_name=null;

        /// <summary>
        /// Only read commands may be retried on another server. The answer is false when ScriptName
        /// is set, when any write command appears, or when no known read command appears. For
        /// example, "&amp;vendor=x&amp;getVar&amp;var=y" gives true and "lcm=publish" gives false;
        /// the empty part before a leading '&amp;' matches no case.
        /// </summary>
        private static bool CanRetryRequest(string urlparams) {
            if(m_script_name!=null||urlparams==null) return false;
            bool sawGetCommand=false;
            foreach(string rawParam in urlparams.Split('&')) {
                string[] parts=rawParam.Split('=');
                switch(parts[0]) {
                    case "getSTIMInitData":
                    case "getSTIMProducts":
                    case "getProductVar":
                    case "getVendorData":
                    case "getSTLProductName":
                    case "getVar":
                    case "verifyUser":
                    case "getVendorBaseUrl":
                    case "getVendorProductUrl":
                    case "getVendorVar":
                    case "verifyBundle":
                    case "verifyBuild":
                        sawGetCommand=true;
                        break;
                    case "lcm":
                        // Only these two lcm values count as read-only; any other lcm value blocks
                        // retries.
                        if(rawParam!="lcm=chklcrnd"&&rawParam!="lcm=chklcform")
                            return false;
                        sawGetCommand=true;
                        break;
                    case "setUserVar":
                    case "file":
                    case "replayLog":
                        return false;
                }
            }
            return sawGetCommand;
        }

        /// <summary>
        /// Null parameters return the bare server URL. For example, "&amp;vendor=v&amp;getVar"
        /// gives "&lt;url&gt;?stsv=100&amp;caller=generic&amp;vendor=v&amp;getVar" once the doubled
        /// "&amp;" from the leading '&amp;' is collapsed.
        /// </summary>
        private static string GetURL(string urlparams) {
            if(!Init())
                return null;
            if(urlparams==null)
                return m_url;
            string url=m_url;
            if(m_script_name!=null)
                url=url.Replace("/stsx.php","/"+m_script_name);
            else {
                url=url+"?stsv="+m_version+"&caller="+m_caller_id+"&"+urlparams;
            }
            url=url.Replace("&&","&");
            return url;
        }

        /// <summary>
        /// The default mode tries the current server first. For retryable requests it then tries
        /// the other servers in list order, wrapping around and adding readonly=1. For example,
        /// with three servers and current index 1, the retries go to 2 and then 0.
        /// </summary>
        public static string RunScript(string url,bool runonallservers=false) {

            if(!runonallservers||m_server_urls.Length==1) {
                // Run on current server only.
                string realURL=GetURL(url);
                if(realURL==null) return null;
                int current=Array.IndexOf(m_server_urls,m_url);
                bool retryFailedRequests=CanRetryRequest(url);
                for(int retry=0;retry<m_server_urls.Length;retry++) {
                    if(retry>0) {
                        if(!retryFailedRequests) break;
                        // Re-probes that specific server; an unreachable one is skipped without a
                        // request.
                        if(!Init((current+retry)%m_server_urls.Length,true))
                            continue;
                        realURL=GetURL(url+"&readonly=1");
                    }
                    string rtndata=LORDELIX.Internet.HTTP.Get(realURL,true);
                    if(rtndata!=null) {
                        m_sts_status=STSStatus.OK;
                        return rtndata;
                    }
                    // Clearing the cache makes the next call re-probe from the start of the list.
                    m_url=null; // Reset Init flag to try another URL in the next request
                }
                m_sts_status=STSStatus.Invalid;
                return null;
            }
            else {
                // Run on all server and take the first valid response ...
                string currentUrl=m_url;
                string rtndata="";
                bool validResponse=false;
                for(int i=0;i<m_server_urls.Length;i++) {
                    if(!Init(i,true)) {
                        if(m_server_urls[i]==currentUrl) currentUrl=null;
                        continue;
                    }
                    string thisdata=LORDELIX.Internet.HTTP.Get(GetURL(url),true);
                    if(thisdata==null) {
                        if(m_server_urls[i]==currentUrl) currentUrl=null;
                        continue;
                    }
                    rtndata+=thisdata;
                    validResponse=true;
                }
                m_url=currentUrl;
                if(!validResponse) {
                    m_sts_status=STSStatus.Invalid;
                    return null;
                }
                m_sts_status=STSStatus.OK;
                return rtndata;
            }
        }
        #endregion

        /// <summary>
        /// ScriptName is switched only for this call and then restored; no retries happen because
        /// CanRetryRequest refuses while a script name is set.
        /// </summary>
        public static string STLRunScript_Old(string vendor,string urlparams,bool runonallservers=false) {
            string oldScriptName=m_script_name;
            ScriptName="stl_service.php";
            string result=RunScript("&vendor="+vendor+urlparams,runonallservers);
            ScriptName=oldScriptName;
            return result;
        }

        public static string RunSTLService(string lcm,string vendor,string urlparams)
        {
            // Bypasses the server list and Init entirely and always adds dbmode=release.
            return LORDELIX.Internet.HTTP.Get("http://licensing.mirror-two.example/sts_service.php?lcm="+lcm+"&vendor="+vendor+urlparams+"&dbmode=release",true);
        }

        public static string RunSTLService_PublishLicense(int id,string vendor) {
            return RunSTLService("publish",vendor,"&id="+id.ToString());
        }

        /// <summary>
        /// Posts a file to stl_upload.php. In all-servers mode the replies are joined, and with
        /// useping false Init accepts each server without pinging, leaving the last one selected.
        /// </summary>
        public static string STLUpload(string filename,bool runonallservers=false,bool useping=false)
        {
            string oldScriptName=m_script_name;
            string rtndata=null;
            ScriptName="stl_upload.php";

            if(!runonallservers||m_server_urls.Length==1) {
                string url=GetURL("");
                if(url!=null)
                    rtndata=LORDELIX.Internet.HTTP.PostFile(filename,url);
            }
            else {
                for(int i=0;i<m_server_urls.Length;i++) {
                    if(Init(i,useping)) {
                        string url=GetURL("");
                        rtndata+=LORDELIX.Internet.HTTP.PostFile(filename,url);
                    }
                }
            }

            ScriptName=oldScriptName;
            return rtndata;
        }
        #region core sts actions
        public static string RunScript(string vendor,string productid,string urlparams,bool runonallservers=false) {
            return RunScript("&vendor="+vendor+"&pid="+productid+"&"+urlparams,runonallservers);
        }

        public static string RunScript(string vendor,string urlparams,bool runonallservers=false) {
            return RunScript("&vendor="+vendor+"&"+urlparams,runonallservers);
        }

        /// <summary>
        /// Uses the given version, else the default (initially "x26"), URL-encoded. If both are
        /// empty, the parameters are returned unchanged.
        /// </summary>
        private static string AddProductVersion(string urlparams,string productversion) {
            if(string.IsNullOrEmpty(productversion))
                productversion=m_product_version;
            if(string.IsNullOrEmpty(productversion))
                return urlparams;
            return urlparams+"&pversion="+LORDELIX.Internet.HTTP.URLEncode(productversion);
        }

        public static string GetSTIMInitData() {
            return RunScript("getSTIMInitData"+m_sys_pass,false);
        }

        public static string GetSTIMProducts(string vendor,string productversion=null) {
            return RunScript(vendor,AddProductVersion("getSTIMProducts"+m_sys_pass,productversion),false);
        }

        public static string GetProductVars(string vendor,string productid,string productversion=null) {
            return RunScript(vendor,productid,AddProductVersion("getProductVar"+m_sys_pass,productversion),false);
        }

        public static string GetSTLProductName(int id) {
            return RunScript("&getSTLProductName&stdlid="+id.ToString(),false);
        }

        public static string GetSTLProductName(string id) {
            return RunScript("&getSTLProductName&stlid="+id,false);
        }


        /// <summary>
        /// Both the variable name and the node are URL-encoded before being sent.
        /// </summary>
        public static string GetVar(string varname,string node=null) {
            varname=LORDELIX.Internet.HTTP.URLEncode(varname);
            if(node==null)
                return RunScript("&getVar&var="+varname,false);
            return RunScript("&getVar&var="+varname+"&node="+LORDELIX.Internet.HTTP.URLEncode(node),false);
        }
        #endregion
        #region user account functions
        /// <summary>
        /// Returns false without a request when either argument is null. Only the password is
        /// URL-encoded.
        /// </summary>
        public static bool VerifyUser(string user,string pass) {
            if(user==null||pass==null)
                return false;
            string rtndata=RunScript("verifyUser&user="+user+"&pass="+LORDELIX.Internet.HTTP.URLEncode(pass),false);
            return rtndata==null?false:rtndata.IndexOf("status=ok")>=0;
        }

        #endregion
        #region vendor functions 

        public static string GetVendorData(string vendor,string user=null,string pass=null,string productversion=null) {
            // A null user selects the system password; otherwise the user name and encoded
            // password are sent instead.
            string auth=(user==null)?m_sys_pass:"&user="+user+"&pass="+LORDELIX.Internet.HTTP.URLEncode(pass);
            return RunScript(vendor,AddProductVersion("getVendorData"+auth,productversion),false);
        }

        public static string GetVendorBaseUrl(string vendor,string user=null,string pass=null,string productversion=null) {
            string auth=(user==null)?m_sys_pass:"&user="+user+"&pass="+LORDELIX.Internet.HTTP.URLEncode(pass);
            return RunScript(vendor,AddProductVersion("getVendorBaseUrl"+auth,productversion),false);
        }

        public static string GetVendorProductUrl(string vendor,string productid,string user=null,string pass=null,string productversion=null) {
            string auth=(user==null)?m_sys_pass:"&user="+user+"&pass="+LORDELIX.Internet.HTTP.URLEncode(pass);
            return RunScript(vendor,productid,AddProductVersion("getVendorProductUrl"+auth,productversion),false);
        }

        /// <summary>
        /// This Function is deprecated! Use GetVendorProductUrl instead.
        /// </summary>
        public static string GeVendorProductUrl(string vendor,string productid,string user=null,string pass=null,string productversion=null) {
            return GetVendorProductUrl(vendor,productid,user,pass,productversion);
        }

        public static string GetVendorVar(string vendor,string var,string node,string user=null,string pass=null) {
            string auth=(user==null)?m_sys_pass:"&user="+user+"&pass="+LORDELIX.Internet.HTTP.URLEncode(pass);
            if(node!=null)
                return RunScript(vendor,"getVendorVar&var="+var+"&node="+node+auth,false);
            return RunScript(vendor,"getVendorVar&var="+var+auth,false);
        }

        #endregion

        #region license system management functions
        /// <summary>
        /// Runs on all servers, so the result is the replies of every reachable server joined
        /// together.
        /// </summary>
        public static string GetInstantLicenseLics(string vendor,bool usebackups=false) {
            string req=usebackups?"getinstantlicsbackups":"getinstantlics";
            return RunScript(vendor,"lcm="+req,true);
        }

        public static bool ResetInstantLics(string vendor,bool usebackups=false) {
            string rtn=RunScript(vendor,"lcm=resetinstantlics",true);
            // True when a reply exists and contains no "status=err"; a null reply gives false.
            return rtn==null?false:rtn.IndexOf("status=err")==-1;
        }
        #endregion


        #region licensing
        /// <summary>
        /// Returns the text between the markers, where 10 is the length of "#LCRBEGIN#". For
        /// example, "x#LCRBEGIN#abc#LCREND#" gives "abc". If either marker is missing, the whole
        /// reply is returned.
        /// </summary>
        private static string Extract_R(ref string rtn) {
            if(rtn==null) return null;
            int start=rtn.IndexOf("#LCRBEGIN#");
            int end=rtn.IndexOf("#LCREND#");
            if(start<0||end<0) return rtn;// must be an error thrown out by php ...
            return rtn.Substring(start+10,end-start-10);
        }

        public static string VerifyLicenseKey(string licensekey4) {
            string rtn=RunScript("lcm=chklcrnd&code="+licensekey4,false);
            return Extract_R(ref rtn);
        }

        public static string VerifyBundle(string vendor,string p_id,string keys,int p_build=0,VerificationMode mode=VerificationMode.Both,bool browsermode=false) {
            // Defaults are an empty account number and company, the current Windows user name and
            // a Live account.
            return VerifyBundle(vendor,p_id,keys,"",Environment.UserName,"",AccountType.Live,p_build,mode,browsermode);
        }


        public static string VerifyBundle(string vendor,string p_id,string keys,string a_number,string a_name,string a_company,AccountType a_type,int p_build=0,VerificationMode mode=VerificationMode.Both,bool browsermode=false) {

            // Browser mode only adds test=1 to the request.
            string testmode=browsermode?"&test=1":"";

            string rtn=RunScript(vendor,p_id,
                "verifyBundle&codes="+LORDELIX.Internet.HTTP.URLEncode(keys)+
                "&anumber="+a_number+
                "&aowner="+LORDELIX.Internet.HTTP.URLEncode(a_name)+
                "&acompany="+LORDELIX.Internet.HTTP.URLEncode(a_company)+
                "&atype="+((int)a_type).ToString()+
                "&pbuild="+p_build.ToString()+
                "&mode="+Convert.ToString((int)mode)+
                testmode,
                false);
            return Extract_R(ref rtn);
        }

        public static string VerifyVersion(string vendor,string p_id,int p_build) {
            string rtn=RunScript(vendor,p_id,"verifyBuild&pbuild="+p_build.ToString(),false);
            return Extract_R(ref rtn);
        }


        #endregion

        #region response interpretation
        /// <summary>
        /// rtndata must not be null. Only values followed by ';' match; any other l_status value,
        /// such as "l_status=pending;", gives Invalid, and a missing key gives None.
        /// </summary>
        public static LicenseStatus GetLicenseStatus(string rtndata) {
            if(rtndata.IndexOf("l_status=active;")>=0) return LicenseStatus.Active;
            if(rtndata.IndexOf("l_status=expired;")>=0) return LicenseStatus.Expired;
            if(rtndata.IndexOf("l_status=blocked;")>=0) return LicenseStatus.Blocked;
            if(rtndata.IndexOf("l_status=")<0) return LicenseStatus.None;
            return LicenseStatus.Invalid;
        }

        /// <summary>
        /// Follows the same pattern as GetLicenseStatus: codes must end with ';', an unknown p_vr
        /// value gives Invalid and a missing one gives None.
        /// </summary>
        public static VersionStatus GetVersionStatus(string rtndata) {
            // 1:current / 2:match / 3:outdated
            if(rtndata.IndexOf("p_vr=1;")>=0) return VersionStatus.Current;
            if(rtndata.IndexOf("p_vr=2;")>=0) return VersionStatus.Match;
            if(rtndata.IndexOf("p_vr=3;")>=0) return VersionStatus.OutDated;
            if(rtndata.IndexOf("p_vr=")<0) return VersionStatus.None;
            return VersionStatus.Invalid;
        }

        /// <summary>
        /// Only the three known statuses are written, and each also sets l_type to "p", which
        /// GetLicenseType maps to Product. Other statuses return the content unchanged.
        /// </summary>
        public static string SetLicenseStatus(LicenseStatus ls,string content) {
            if(content==null) return null;
            string status;
            if(ls==LicenseStatus.Active) status="active";
            else if(ls==LicenseStatus.Expired) status="expired";
            else if(ls==LicenseStatus.Blocked) status="blocked";
            else return content;

            LORDELIX.NamedArgs.StringService.Service.Set<string>(ref content,"l_status",status);
            LORDELIX.NamedArgs.StringService.Service.Set<string>(ref content,"l_type","p");
            return content;
        }

        public static string SetVersionStatus(VersionStatus vs,string content) {
            if(content==null) return null;
            LORDELIX.NamedArgs.StringService.Service.Set<int>(ref content,"p_vr",(int)vs);
            return content;
        }

        /// <summary>
        /// A missing l_type reads as "" and gives Unknown. Both "dgs24" and "dgs" map to DGS24.
        /// </summary>
        public static LicenseType GetLicenseType(string content) {
            switch(LORDELIX.NamedArgs.StringService.Service.Get<string>(ref content,"l_type","")) {
                case "sts": return LicenseType.STS;
                case "mft": return LicenseType.Manufacturer;
                case "stl": return LicenseType.Account_STL;
                case "sti": return LicenseType.Individual;
                case "dgs24": return LicenseType.DGS24;
                case "dgs": return LicenseType.DGS24;
                case "p": return LicenseType.Product;
            }
            return LicenseType.Unknown;
        }

        #endregion
    }
}
