/*
 * Fetches, downloads and uploads over HTTP and FTP. The HTTP helpers make one try with the URL as
 * given and, on any exception, one more try after CheckUrl swaps http and https. TimeOut is
 * static, so a change affects every later request-based call, but the WebClient-based calls never
 * read it. CFTP keeps the base URL and credentials set by Setup; CombineUrl builds every remote
 * path from them. Most methods turn errors into null, false or -1, but PostContent and the upload
 * part of CreateTextFile let exceptions reach the caller.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace LORDELIX.Internet {
	public static class HTTP {
		/// <summary>Default request timeout in milliseconds. Callers may override by setting TimeOut.</summary>
		public static int TimeOut { get; set; } = 4000;

		/// <summary>
		/// A TimeOut of zero or below is not passed through as infinite; it becomes 3600000 ms, one
		/// hour.
		/// </summary>
		private static void ApplyTimeOut(ref HttpWebRequest request) {
			if (TimeOut > 0) {
				request.Timeout = TimeOut;
			} else {
				request.Timeout = 3600000;
			}
		}

		/// <summary>
		/// This overload serves PostContent, which builds a plain WebRequest instead of an
		/// HttpWebRequest.
		/// </summary>
		private static void ApplyTimeOut(ref System.Net.WebRequest request) {
			if (TimeOut > 0) {
				request.Timeout = TimeOut;
			} else {
				request.Timeout = 3600000;
			}
		}

		public static string Get(string url, bool avoidchache = true) {
			// The cache-avoiding query is added only when the URL has no '?' yet, e.g. "host/data"
			// becomes "host/data?request=0" while "host/data?x=1" stays as it is.
			if (url != null && (url.IndexOf("?") == -1 & avoidchache)) {
				url += "?request=0";
			}

			try {
				url = CheckUrl(url, false);
				HttpWebRequest wrGETURL = (HttpWebRequest)WebRequest.Create(url);
				ApplyTimeOut(ref wrGETURL);
				Stream objStream = ((HttpWebResponse)wrGETURL.GetResponse()).GetResponseStream();
				string responsefromserver = new StreamReader(objStream, Encoding.UTF8).ReadToEnd();
				objStream.Close();
				return responsefromserver;
			} catch {
				url = CheckUrl(url);
				try {
					HttpWebRequest wrGETURL = (HttpWebRequest)WebRequest.Create(url);
					ApplyTimeOut(ref wrGETURL);
					Stream objStream = ((HttpWebResponse)wrGETURL.GetResponse()).GetResponseStream();
					string responsefromserver = new StreamReader(objStream, Encoding.UTF8).ReadToEnd();
					objStream.Close();
					return responsefromserver;
				} catch {
					return null;
				}
			}
		}

		/// <summary>Downloads a file to a local path. Retries with the other protocol on first failure.</summary>
		public static bool DownLoad(string targetfile, string url) {
			// Folders are created only before the first try; the retry relies on that earlier
			// call, and the result of CreateLocalFolders is ignored.
			url = CheckUrl(url, false);
			WebClient objWebClient = new WebClient();
			try {
				CreateLocalFolders(targetfile);
				objWebClient.DownloadFile(url, targetfile);
				return true;
			} catch {
				try {
					url = CheckUrl(url);
					objWebClient.DownloadFile(url, targetfile);
					return true;
				} catch {
					return false;
				}
			}
		}

		private static bool CreateLocalFolders(string path, bool removefilenamefrompath = true) {
			if (path == null) {
				return false;
			}

			// The literal "\\\\" is two backslashes, so doubled backslashes collapse to one and
			// forward slashes become backslashes, e.g. "C:/data//x.csv" becomes "C:\data\\x.csv"
			// and then "C:\data\x.csv".
			path = path.Replace("\\\\", "\\").Replace("/", "\\");

			if (removefilenamefrompath) {
				int length = path.Length;
				if (length == 0) {
					return false;
				}

				int index = -1;
				// Scanning from the end finds the last backslash, so "C:\data\x.csv" is cut to
				// "C:\data"; a bare name without any backslash gives false and creates nothing.
				for (int i = length - 1; i >= 0; i--) {
					if (path.Substring(i, 1) == "\\") {
						index = i;
						break;
					}
				}

				if (index == -1) {
					return false;
				}

				path = path.Substring(0, index);
			}

			try {
				Directory.CreateDirectory(path);
				return true;
			} catch {
				return false;
			}
		}

		/// <summary>Uploads a local file to url and ignores the server response body.</summary>
		public static bool PostFileBool(string filename, string url = null) {
			url = CheckUrl(url, false);
			WebClient objWebClient = new WebClient();
			// The header is set once on the WebClient, so the retry sends it again without adding
			// it twice.
			objWebClient.Headers.Add("Content-Type", "binary/octet-stream");
			bool success;
			try {
				objWebClient.UploadFile(url, "POST", filename);
				success = true;
			} catch {
				try {
					url = CheckUrl(url);
					objWebClient.UploadFile(url, "POST", filename);
					success = true;
				} catch {
					success = false;
				}
			}

			return success;
		}

		public static string PostFile(string filename, string url = null) {
			url = CheckUrl(url, false);
			WebClient objWebClient = new WebClient();
			objWebClient.Headers.Add("Content-Type", "binary/octet-stream");
			// This one-byte buffer is always replaced by UploadFile's result before it is read.
			byte[] fromServer = new byte[1];
			string responsefromserver = null;
			try {
				fromServer = objWebClient.UploadFile(url, "POST", filename);
				// The reply is decoded as ASCII; if both tries fail the method returns null.
				responsefromserver = Encoding.ASCII.GetString(fromServer);
			} catch {
				try {
					url = CheckUrl(url);
					fromServer = objWebClient.UploadFile(url, "POST", filename);
					responsefromserver = Encoding.ASCII.GetString(fromServer);
				} catch {
				}
			}

			return responsefromserver;
		}

		/// <summary>Posts buffer as form content and puts the server's reply into buffer.</summary>
		public static bool PostContent(ref string buffer, string url = null) {
			// This method has no retry and no catch, so network or HTTP errors propagate to the
			// caller; buffer is both the request body and, on return, the response text.
			url = CheckUrl(url, false);
			System.Net.WebRequest req = System.Net.WebRequest.Create(url);
			ApplyTimeOut(ref req);
			req.Method = "POST";
			byte[] bytes = System.Text.Encoding.UTF8.GetBytes(buffer);
			req.ContentType = "application/x-www-form-urlencoded";
			// ContentLength is the UTF-8 byte count, not the character count, so non-ASCII text is
			// sent in full.
			req.ContentLength = bytes.Length;
			Stream os = req.GetRequestStream();
			os.Write(bytes, 0, bytes.Length);
			os.Close();
			System.Net.WebResponse resp = req.GetResponse();
			Console.WriteLine(((System.Net.HttpWebResponse)resp).StatusDescription);
			using (var sr = resp.GetResponseStream()) {
				buffer = new StreamReader(sr).ReadToEnd();
			}

			resp.Close();
			return true;
		}

		/// <summary>Adds http:// to a URL without a scheme; with swap (a retry) it switches between http and https.</summary>
		private static string CheckUrl(string url, bool swap = true) {
			if (url.IndexOf("://") < 0) {
				url = "http://" + url;
			} else if (!swap) {
				return url;
			} else if (url.IndexOf("https://") >= 0) {
				url = url.Replace("ps://", "p://");
			} else {
				url = url.Replace("p://", "ps://");
			}

			return url;
		}

		public static string URLEncode(string value) {
			// Null is treated as an empty string, so both helpers return "" for null.
			return System.Uri.EscapeDataString(value ?? "");
		}

		public static string URLDecode(string value) {
			return System.Uri.UnescapeDataString(value ?? "");
		}
	}

	/// <summary>
	/// CFTP - FTP client state holder (baseurl + credentials) with basic upload/download/list helpers.
	/// </summary>
	public class CFTP {
		private string m_baseurl = "";
		private string m_username = "";
		private string m_password = "";
		/// <summary>
		/// Only UploadDirectory sets this; other methods report failure just through their return
		/// values.
		/// </summary>
		private string m_lasterror;

		/// <summary>Gets the last error message set by methods of this class.</summary>
		public string LastError {
			get {
				return m_lasterror;
			}
		}

		public void Setup(string baseurl, string username, string password) {
			m_baseurl = baseurl;
			m_username = username;
			m_password = password;
		}

		/// <summary>Downloads a remote text file and returns its contents or null on error.</summary>
		public string ReadTextFile(string name) {
			FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(CombineUrl(name));
			ftpRequest.Method = WebRequestMethods.Ftp.DownloadFile;
			ftpRequest.Credentials = new NetworkCredential(m_username, m_password);

			try {
				// Any exception from the request or the read yields null, so an empty file ("")
				// can be told apart from a failure.
				Stream responseStream = ((FtpWebResponse)ftpRequest.GetResponse()).GetResponseStream();
				string stringresponse = new StreamReader(responseStream, Encoding.UTF8).ReadToEnd();
				responseStream.Close();
				return stringresponse;
			} catch {
			}

			return null;
		}

		/// <summary>Uploads a string to a remote text file (overwrites existing).</summary>
		public bool CreateTextFile(string name, string stringcontent) {
			bool success = false;
			string destinationFile = CombineUrl(name);

			// Best-effort delete; result ignored - an existing file will simply be overwritten.
			FtpWebRequest delRequest = (FtpWebRequest)WebRequest.Create(destinationFile);
			delRequest.Method = WebRequestMethods.Ftp.DeleteFile;
			delRequest.Credentials = new NetworkCredential(m_username, m_password);
			// The delete must run before the upload; its failure, e.g. for a file that does not
			// exist yet, is ignored.
			try { delRequest.GetResponse().Close(); } catch { }

			FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(destinationFile);
			ftpRequest.Method = WebRequestMethods.Ftp.UploadFile;
			ftpRequest.Credentials = new NetworkCredential(m_username, m_password);
			// ContentLength is set from the same UTF-8 encoding used for the bytes written below,
			// so the two agree.
			ftpRequest.ContentLength = System.Text.Encoding.UTF8.GetByteCount(stringcontent);

			using (Stream requestStream = ftpRequest.GetRequestStream()) {
				byte[] content = System.Text.Encoding.UTF8.GetBytes(stringcontent);
				requestStream.Write(content, 0, content.Length);
				requestStream.Close();

				using (FtpWebResponse respon = (FtpWebResponse)ftpRequest.GetResponse()) {
					// Success is set only after the server response is obtained, which confirms
					// the transfer finished.
					success = true;
				}
			}

			return success;
		}

		/// <summary>Creates all intermediate directories leading to filename.</summary>
		/// <returns>Result of the last MKD request.</returns>
		public bool CreateDirectory(string filename) {
			string destinationFile = CombineUrl(filename);
			int index = destinationFile.Length - filename.Length;
			bool outValue = false;
			while (index < destinationFile.Length && index > 0) {
				string pathToCreate = destinationFile.Substring(0, index);
				outValue = _CreateDirectory(pathToCreate);
				index = destinationFile.IndexOf("/", index) + 1;
			}

			return outValue;
		}

		public bool _CreateDirectory(string url) {
			try {
				FtpWebRequest ftpRequest = (FtpWebRequest)WebRequest.Create(url);
				ftpRequest.Method = WebRequestMethods.Ftp.MakeDirectory;
				ftpRequest.Credentials = new NetworkCredential(m_username, m_password);
				ftpRequest.GetResponse().Close();
				// Any exception, including a server that refuses MKD, yields false.
				return true; // Success (dir was created)
			} catch {
			}

			return false;
		}

		/// <summary>Uploads a local file. Retries maxretries (creating folders on first failure if requested).</summary>
		public bool Upload(string filename, string localpath, bool createdirectories = true, int maxretries = 4) {
			try {
				var webClient = new System.Net.WebClient();
				webClient.Credentials = new System.Net.NetworkCredential(m_username, m_password);
				string remote = CombineUrl(filename);
				// With the default of 4 there are at most four tries; a maxretries of zero or
				// below makes no try and returns false.
				for (int tries = 0; tries < maxretries; tries++) {
					try {
						webClient.UploadFile(remote, "STOR", localpath);
						return true;
					} catch {
						// The first failure triggers folder creation without a pause, and later
						// failures wait 250 ms; with createdirectories false, every failure waits.
						if (tries == 0 & createdirectories) {
							CreateDirectory(filename);
						} else {
							Thread.Sleep(250);
						}
					}
				}
			} catch {
			}

			return false;
		}
		/// <summary>
		/// Returns the number of files uploaded, or -1 with LastError set; upload stops at the
		/// first file that fails, and files already sent stay on the server.
		/// </summary>
		public int UploadDirectory(string targetpath, string localpath = null, string filter = "*") {
			if (localpath == null) {
				m_lasterror = "Local source folder not specified";
				return -1;
			}

			if (targetpath == null) {
				targetpath = "";
			}

			string[] files = null;
			try {
				files = Common.Commons.GetDirectoryFiles(localpath, filter);
			} catch {
			}

			if (files == null) {
				m_lasterror = "No files found in folder";
				return -1;
			}

			int c = 0;
			for (int i = 0; i < files.Length; i++) {
				string ftpfilepath = Common.Commons.GetFileName(files[i], Common.Commons.FileName.Name);
				string remote = Common.Commons.SafeUrl(targetpath, ftpfilepath);
				if (!Upload(remote, files[i])) {
					m_lasterror = "File '" + Common.Commons.GetFileName(files[i], Common.Commons.FileName.Name) + "' could not be uploaded";
					return -1;
				}

				c++;
				// DoEvents lets the Windows Forms message loop run between files, so this method
				// needs that assembly.
				System.Windows.Forms.Application.DoEvents();
			}

			return c;
		}

		/// <summary>Downloads a remote file to a local path. Retries maxretries times.</summary>
		public bool Download(string filename, string localpath, int maxretries = 4) {
			try {
				var webClient = new System.Net.WebClient();
				webClient.Credentials = new System.Net.NetworkCredential(m_username, m_password);
				string remote = CombineUrl(filename);
				// Each failed try waits 250 ms, so four failures take at least about one second
				// before false.
				for (int tries = 0; tries < maxretries; tries++) {
					try {
						webClient.DownloadFile(remote, localpath);
						return true;
					} catch {
						Thread.Sleep(250);
					}
				}
			} catch {
			}

			return false;
		}

		private string CombineUrl(string valueright, bool checkleading = true) {
			if (m_baseurl == null) {
				return null;
			}

			string outvalue = m_baseurl;
			string ftpproto = "ftp://";

			if (!outvalue.StartsWith(ftpproto)) {
				outvalue = ftpproto + outvalue;
			}

			if (outvalue.Substring(outvalue.Length - 1, 1) != "/") {
				outvalue += "/";
			}

			if (valueright == null) {
				return outvalue;
			}
			if (valueright.Length == 0) {
				return outvalue;
			}

			if (valueright.Substring(0) == "/") {
				valueright = valueright.Substring(1);
			}

			outvalue += valueright;
			return Common.Commons.SafeUrl(outvalue);
		}
	}
}
