/*
 * Status and type enumerations shared with the STS server code. VersionStatus pins its named
 * values Current, Match and OutDated to 1, 2 and 3.
 */
namespace STSPHP {
    public enum STSStatus { Undefined, OK, NoPing, Invalid }
    public enum VerificationMode { Both }
    public enum AccountType { Undefined, Live }
    public enum LicenseStatus { None, Active, Expired, Blocked, Invalid }
    public enum VersionStatus { None, Current=1, Match=2, OutDated=3, Invalid }
    public enum LicenseType { Unknown, STS, Manufacturer, Account_STL, Individual, DGS24, Product }
    public enum VerificationStatus { None, OK, Invalid, NoLicense }
}
