/*
 * Holds updater settings as public fields: three timeouts with defaults, two folders, a resource
 * assembly, flags, and delegate callbacks that stay null until a caller assigns them.
 */
namespace LORDELIX.AppUpdate
{
	public class AppUpdaterOptions
	{
		public int ManifestTimeoutMs = 8000; 
		public int DownloadTimeoutMs = 60000; 
		public int HandshakeTimeoutMs = 30000;

		public System.Reflection.Assembly ResourceAssembly;
		public string MainFolder;
		public string UpdateFolder;

		public System.Action<string> Log;
		public System.Func<string, string> ResolveMacro;
		
		public System.Action OnStart;
		public System.Action OnWait;

		public System.Func<string, string, string> BuildRestartArguments;

		public bool StartedByUpdate;

		public bool AllowUnsigned;
		public bool CheckOnly;
	}
}
