namespace STIM
{
    /// <summary>The numeric "type" of a product in the product list; a product without one is Normal.</summary>
    public enum InstallType { Normal = 0, Beta, Patch, Common, Dev }

    /// <summary>The platforms of a "BetaOnly" configuration.</summary>
    public enum BetaType { None, Both, MT5Only, MT4Only }

    internal enum ShutdownFailure { StillRunning, RequestFailed, Timeout, InspectionFailed }
}
