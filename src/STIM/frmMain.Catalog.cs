/*
 * Keeps a per-user JSON product catalogue under a common folder, reads per-installation settings
 * from a data folder, and checks whether a process belongs to the current user and session.
 * InstallationRecords works on the data folder's MQL4 or MQL5 subfolder: it reads the family and
 * edition from a settings file and deletes older .inf records. ProductCatalog does every read and
 * write of products.cat while holding a named mutex for the current user. On load it checks the
 * raw JSON tokens, then deserializes and validates the schema; on save it writes a temporary file
 * and swaps it in. ProcessScope compares a process's session, token owner and start time with the
 * current process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Design;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Management;
using System.Xml;
using Microsoft.Win32.SafeHandles;
using LORDELIX;
using LORDELIX.NamedArgs;

namespace STIM
{
	public partial class frmMain : Form
	{
		private sealed class FamilyUpdateFile
		{
			internal string Source;

			internal string Target;

			internal string Action;

			internal bool Directory;
		}

		/// <summary>
		/// State for one installation's update; Files holds the FamilyUpdateFile entries for that
		/// job.
		/// </summary>
		private sealed class FamilyUpdateJob
		{
			internal UpdateCatalogProduct Product;

			internal string DataPath;

			internal int Platform;

			internal string Edition;

			internal int InstalledBuild;

			internal int Build;

			internal bool Air;

			internal string ManifestPath;

			internal bool Failed;

			internal List<FamilyUpdateFile> Files;
		}

		/// <summary>
		/// Pairs a vendor index with a product XML element.
		/// </summary>
		private class ProductTreeNodeData
		{
			public int VendorIndex;

			public CXMLElement Product;
		}
	}

	internal static class InstallationRecords
	{
		/// <summary>
		/// Returns the absolute form of a data folder, or null for blank or unusable paths. If the
		/// last segment is "MQL" plus the platform number, the parent folder is returned instead.
		/// Example: "C:\Data\MQL5\" with platform 5 trims to "C:\Data\MQL5", whose last segment
		/// matches, so "C:\Data" is returned.
		/// </summary>
		internal static string NormalizeDataPath(string path, int platform)
		{
			if (string.IsNullOrWhiteSpace(path))
			{
				return null;
			}
			try
			{
				string result = Path.GetFullPath(path);
				string rootedData = result.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				string root = Path.GetPathRoot(result).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				// A path that is only a drive root is returned unchanged, even though it has a
				// last segment to test.
				if (!string.Equals(rootedData, root, StringComparison.OrdinalIgnoreCase)
					&& string.Equals(Path.GetFileName(rootedData), "MQL" + platform, StringComparison.OrdinalIgnoreCase))
				{
					return Directory.GetParent(rootedData).FullName;
				}
				return result;
			}
			catch (ArgumentException)
			{
				return null;
			}
			catch (NotSupportedException)
			{
				return null;
			}
			catch (IOException)
			{
				return null;
			}
		}

		/// <summary>
		/// Returns "299" when the settings file or its folder does not exist. It returns null when
		/// the file cannot be probed or holds no usable product value. Otherwise it returns the
		/// first three characters of cfg_lcproduct, which must be "x26" or "299". Example:
		/// cfg_lcproduct "x26pro" gives "x26", and "abc" gives null.
		/// </summary>
		internal static string Family(string dataPath, int platform)
		{
			string family;
			string configPath = Path.Combine(PlatformFolder(dataPath, platform), "Files", "stmt", "st_config.set");
			try
			{
				// Reading the attributes only probes the file, so a missing file can be told apart
				// from one that cannot be accessed.
				File.GetAttributes(configPath);
			}
			catch (FileNotFoundException)
			{
				return "299";
			}
			catch (DirectoryNotFoundException)
			{
				return "299";
			}
			catch (UnauthorizedAccessException)
			{
				return null;
			}
			catch (IOException)
			{
				return null;
			}
			StringArgs config = StringArgs.FromFile(configPath, null);
			string product = (config == null) ? null : config.Get<string>("cfg_lcproduct", null);
			if (product == null || product.Length < 3)
			{
				return null;
			}
			family = product.Substring(0, 3);
			if (family != "x26" && family != "299")
			{
				return null;
			}
			return family;
		}

		/// <summary>
		/// Returns the trimmed cfg_appedition value from the same settings file, or null when it is
		/// blank or the file gives no settings.
		/// </summary>
		internal static string Edition(string dataPath, int platform)
		{
			StringArgs config = StringArgs.FromFile(Path.Combine(PlatformFolder(dataPath, platform), "Files", "stmt", "st_config.set"), null);
			string edition = (config == null) ? null : config.Get<string>("cfg_appedition", null);
			if (!string.IsNullOrWhiteSpace(edition))
			{
				return edition.Trim();
			}
			return null;
		}

		/// <summary>
		/// Deletes .inf records in MQLn\Files\STIM, but only when the file name exactly matches the
		/// name rebuilt from the record's own family, vendor and product. Any I/O or access error
		/// ends the work quietly. The PlatformFolder argument checks run before the try, so they
		/// can still throw.
		/// </summary>
		internal static void CleanLegacyRecords(string dataPath, int platform)
		{
			string mqlPath = PlatformFolder(dataPath, platform);
			string filesPath = Path.Combine(mqlPath, "Files");
			string recordPath = Path.Combine(filesPath, "STIM");
			try
			{
				string[] pathsToStat = new string[]
				{
					dataPath,
					mqlPath,
					filesPath,
					recordPath
				};
				int statIndex = 0;
				while (statIndex < pathsToStat.Length)
				{
					string pathToStat = pathsToStat[statIndex];
					FileAttributes attributes = File.GetAttributes(pathToStat);
					// Each of the four folders must be a real directory and not a reparse point. A
					// file, a junction or a missing path (which throws and is caught below) stops
					// the cleanup before any deletion.
					if ((attributes & (FileAttributes.Directory | FileAttributes.ReparsePoint)) != FileAttributes.Directory)
					{
						return;
					}
					statIndex++;
				}
				foreach (string infPath in Directory.EnumerateFiles(recordPath, "*.inf", SearchOption.TopDirectoryOnly))
				{
					try
					{
						string leaf = Path.GetFileName(infPath);
						string[] parts = leaf.Split(new char[]
						{
							'.'
						});
						// Only names of the form family.vendor.product.inf are considered, and
						// .inf files that are reparse points are skipped.
						if (parts.Length == 4 && (parts[0] == "x26" || parts[0] == "299") && (File.GetAttributes(infPath) & FileAttributes.ReparsePoint) == 0)
						{
							StringArgs args = StringArgs.FromFile(infPath, null);
							if (args != null)
							{
								string family = args.Get<string>("family", null);
								string vendor = args.Get<string>("vendor_id", null);
								string product = args.Get<string>("product_id", null);
								// Escaping never shortens a value, so a raw vendor or product
								// longer than its name segment cannot match. This check rejects
								// such files before the name is rebuilt. A build of at least 1 is
								// also required.
								if (family == parts[0] && !string.IsNullOrWhiteSpace(vendor) && !string.IsNullOrWhiteSpace(product) && vendor.Length <= parts[1].Length && product.Length <= parts[2].Length && args.Get<int>("build", 0) > 0)
								{
									// Example: family "x26", vendor "st", product "st_air" rebuild
									// to "x26.st.st_air.inf"; the comparison ignores case.
									string expectedLeaf = family + "." + FilenamePart(vendor) + "." + FilenamePart(product) + ".inf";
									if (string.Equals(leaf, expectedLeaf, StringComparison.OrdinalIgnoreCase))
									{
										File.Delete(infPath);
									}
								}
							}
						}
					}
					catch (IOException)
					{
					}
					catch (UnauthorizedAccessException)
					{
					}
				}
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
		}

		/// <summary>
		/// Returns the build value, with negative values clamped to 0. It returns 0 when no
		/// settings could be read.
		/// </summary>
		internal static int ReadBuild(string infPath)
		{
			StringArgs build = StringArgs.FromFile(infPath, null);
			if (build != null)
			{
				return Math.Max(0, build.Get<int>("build", 0));
			}
			return 0;
		}

		/// <summary>
		/// Only platforms 4 and 5 are accepted; other values and a blank data folder throw.
		/// </summary>
		private static string PlatformFolder(string dataPath, int platform)
		{
			if (string.IsNullOrWhiteSpace(dataPath))
			{
				throw new ArgumentException("Missing data folder.", "dataPath");
			}
			if (platform != 4 && platform != 5)
			{
				throw new ArgumentOutOfRangeException("platform");
			}
			return Path.Combine(dataPath, "MQL" + platform);
		}

		/// <summary>
		/// Percent-escapes the value and also escapes dots, so a vendor or product cannot add '.'
		/// segments to the four-part record name. Example: "a.b" becomes "a%2Eb".
		/// </summary>
		private static string FilenamePart(string value)
		{
			return Uri.EscapeDataString(value).Replace(".", "%2E");
		}
	}

	internal static class ProductCatalog
	{
		[DataContract]
		internal sealed class Catalog
		{
			[DataMember(Name = "schema_version", Order = 0, IsRequired = true)]
			public int SchemaVersion = 1;

			[DataMember(Name = "instances", Order = 1, IsRequired = true)]
			public List<Instance> Instances = new List<Instance>();

			[DataMember(Name = "common_products", Order = 2, IsRequired = true)]
			public List<CommonProduct> CommonProducts = new List<CommonProduct>();
		}

		[DataContract]
		internal sealed class Instance
		{
			/// <summary>
			/// Matches on the exact "MT4" or "MT5" string and on normalized paths compared without
			/// case.
			/// </summary>
			internal bool Matches(string dataPath, int platform)
			{
				return this.Platform == "MT" + platform && SamePath(this.DataPath, dataPath);
			}

			[DataMember(Name = "platform", Order = 0, IsRequired = true)]
			public string Platform;

			[DataMember(Name = "data_path", Order = 1, IsRequired = true)]
			public string DataPath;

			[DataMember(Name = "products", Order = 2, IsRequired = true)]
			public List<InstalledProduct> Products;
		}

		[DataContract]
		internal sealed class CommonProduct
		{
			[DataMember(Name = "family", Order = 0, IsRequired = true)]
			public string Family;

			[DataMember(Name = "vendor_id", Order = 1, IsRequired = true)]
			public string VendorId;

			[DataMember(Name = "product_id", Order = 2, IsRequired = true)]
			public string ProductId;

			[DataMember(Name = "installed_build", Order = 3, IsRequired = true)]
			public int InstalledBuild;

			[DataMember(Name = "staged_build", Order = 4, IsRequired = true)]
			public int StagedBuild;
		}

		/// <summary>
		/// Returns null when the catalogue file or its folder is missing. It throws when the
		/// content is invalid or the lock cannot be taken in time.
		/// </summary>
		internal static Catalog Read(string commonPath)
		{
			string filename = CatalogFilename(commonPath);
			Catalog catalog = null;
			WithCatalogLock(delegate
			{
				catalog = Load(filename);
			});
			return catalog;
		}

		/// <summary>
		/// Adds or replaces one product record for a data folder and platform. If the folder has no
		/// MQLn subfolder, it is treated as possibly being the MQLn folder itself. Example:
		/// "D:\T\MQL4" with platform 4 resolves to "D:\T". All arguments are checked before the
		/// lock is taken.
		/// </summary>
		internal static void Write(string commonPath, string dataPath, int platform, InstalledProduct product)
		{
			if (platform != 4 && platform != 5)
			{
				throw new ArgumentOutOfRangeException("platform");
			}
			string folder = NormalizePath(dataPath);
			if (folder != null && !Directory.Exists(Path.Combine(folder, "MQL" + platform)))
			{
				folder = NormalizePath(InstallationRecords.NormalizeDataPath(folder, platform));
			}
			if (folder == null)
			{
				throw new ArgumentException("Invalid data folder.", "dataPath");
			}
			if (!Valid(product))
			{
				throw new ArgumentException("Invalid installation record.", "product");
			}
			string filename = CatalogFilename(commonPath);
			WithCatalogLock(delegate
			{
				// A catalogue that fails validation makes Load throw, so Write stops without
				// overwriting it; only a missing file starts a new catalogue.
				Catalog catalog = Load(filename) ?? new Catalog();
				Instance instance = catalog.Instances.Find((Instance existing) => existing.Matches(folder, platform));
				if (instance == null)
				{
					instance = new Instance
					{
						Platform = "MT" + platform,
						DataPath = folder,
						Products = new List<InstalledProduct>()
					};
					catalog.Instances.Add(instance);
				}
				// A product is identified by the exact family plus vendor and product ids compared
				// without case; a match is replaced by the new record as a whole.
				int index = instance.Products.FindIndex((InstalledProduct existing) => existing.Family == product.Family && string.Equals(existing.VendorId, product.VendorId, StringComparison.OrdinalIgnoreCase) && string.Equals(existing.ProductId, product.ProductId, StringComparison.OrdinalIgnoreCase));
				if (index < 0)
				{
					instance.Products.Add(product);
				}
				else
				{
					instance.Products[index] = product;
				}
				Save(filename, catalog);
			});
		}

		/// <summary>
		/// Syncs the common x26/st/st_air entry with build.inf files under the common st_air
		/// folder. The staged build is the higher of the Update and Updates copies. Nothing happens
		/// when no catalogue exists yet, when no build and no st_air.exe is present, or when the
		/// stored builds already match.
		/// </summary>
		internal static void RefreshAir(string commonPath)
		{
			string filename = CatalogFilename(commonPath);
			WithCatalogLock(delegate
			{
				Catalog catalog = Load(filename);
				if (catalog == null)
				{
					return;
				}
				string airPath = Path.Combine(commonPath, "Files", "STMTx", "st_air");
				int installedBuild = InstallationRecords.ReadBuild(Path.Combine(airPath, "build.inf"));
				int stagedBuild = Math.Max(InstallationRecords.ReadBuild(Path.Combine(airPath, "Update", "build.inf")), InstallationRecords.ReadBuild(Path.Combine(airPath, "Updates", "build.inf")));
				if (installedBuild == 0 && stagedBuild == 0 && !File.Exists(Path.Combine(airPath, "st_air.exe")))
				{
					return;
				}
				// Ids are compared with case here, unlike the case-insensitive match in Write.
				CommonProduct existingProduct = catalog.CommonProducts.Find((CommonProduct product) => product.Family == "x26" && product.VendorId == "st" && product.ProductId == "st_air");
				if (existingProduct != null && existingProduct.InstalledBuild == installedBuild && existingProduct.StagedBuild == stagedBuild)
				{
					return;
				}
				if (existingProduct == null)
				{
					existingProduct = new CommonProduct
					{
						Family = "x26",
						VendorId = "st",
						ProductId = "st_air"
					};
					catalog.CommonProducts.Add(existingProduct);
				}
				existingProduct.InstalledBuild = installedBuild;
				existingProduct.StagedBuild = stagedBuild;
				Save(filename, catalog);
			});
		}

		/// <summary>
		/// Cleans legacy records for both platforms in each distinct normalized folder. The folders
		/// come from discoveredPaths and from every catalogue instance. A null catalogue does
		/// nothing, even for discovered paths. discoveredPaths must not be null, because Concat
		/// throws on null.
		/// </summary>
		internal static void CleanLegacyRecords(Catalog catalog, IEnumerable<string> discoveredPaths)
		{
			if (catalog == null)
			{
				return;
			}
			HashSet<string> cleanedDataPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (string rawDataPath in discoveredPaths.Concat(catalog.Instances.Select(instance => instance.DataPath)))
			{
				string dataPath = NormalizePath(rawDataPath);
				if (dataPath != null && cleanedDataPaths.Add(dataPath))
				{
					int[] platforms = new int[]
					{
						4,
						5
					};
					int platformIndex = 0;
					while (platformIndex < platforms.Length)
					{
						int platform = platforms[platformIndex];
						InstallationRecords.CleanLegacyRecords(dataPath, platform);
						platformIndex++;
					}
				}
			}
		}

		/// <summary>
		/// Builds commonPath\Files\STMTx\STIM2\products.cat, throwing on a blank common folder.
		/// </summary>
		private static string CatalogFilename(string commonPath)
		{
			if (string.IsNullOrWhiteSpace(commonPath))
			{
				throw new ArgumentException("Missing common folder.", "commonPath");
			}
			return Path.Combine(new string[]
			{
				commonPath,
				"Files",
				"STMTx",
				"STIM2",
				"products.cat"
			});
		}

		/// <summary>
		/// Runs the action while holding a Global mutex named with the current user's SID, so
		/// processes of the same user in any session take turns. Waiting longer than 30 seconds
		/// throws IOException. An abandoned mutex still counts as acquired, so the action runs and
		/// the mutex is released as usual.
		/// </summary>
		private static void WithCatalogLock(Action action)
		{
			using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
			{
				using (Mutex mutex = new Mutex(false, "Global\\MivaDorSTIMProductCatalog_" + identity.User.Value))
				{
					try
					{
						if (!mutex.WaitOne(TimeSpan.FromSeconds(30.0)))
						{
							throw new IOException("The product catalogue is busy.");
						}
					}
					catch (AbandonedMutexException)
					{
					}
					try
					{
						action();
					}
					finally
					{
						mutex.ReleaseMutex();
					}
				}
			}
		}

		/// <summary>
		/// Returns null only when the file or its folder is missing; other open errors propagate.
		/// Invalid UTF-8 throws instead of being replaced.
		/// </summary>
		private static Catalog Load(string filename)
		{
			FileStream stream;
			try
			{
				stream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
			}
			catch (FileNotFoundException)
			{
				return null;
			}
			catch (DirectoryNotFoundException)
			{
				return null;
			}
			string jsonText;
			using (stream)
			{
				using (StreamReader reader = new StreamReader(stream, new UTF8Encoding(true, true), false))
				{
					jsonText = reader.ReadToEnd();
				}
			}
			// The token check runs before deserialization, so only a single well-formed top-level
			// object reaches the serializer.
			ValidateJsonTokens(jsonText);
			using (XmlDictionaryReader jsonReader = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(jsonText), XmlDictionaryReaderQuotas.Max))
			{
				Catalog catalog = (Catalog)new DataContractJsonSerializer(typeof(Catalog)).ReadObject(jsonReader);
				// Rejects the catalogue if any of these holds: wrong schema, a null list, an
				// instance with a platform other than MT4 or MT5, an unusable path or invalid
				// products, or a common product with blank ids or negative builds.
				if (catalog == null || catalog.SchemaVersion != 1 || catalog.Instances == null || catalog.CommonProducts == null || Enumerable.Any<Instance>(catalog.Instances, (Instance instance) => instance == null || (instance.Platform != "MT4" && instance.Platform != "MT5") || NormalizePath(instance.DataPath) == null || instance.Products == null || Enumerable.Any<InstalledProduct>(instance.Products, (InstalledProduct product) => !Valid(product))) || Enumerable.Any<CommonProduct>(catalog.CommonProducts, (CommonProduct product) => product == null || string.IsNullOrWhiteSpace(product.Family) || string.IsNullOrWhiteSpace(product.VendorId) || string.IsNullOrWhiteSpace(product.ProductId) || product.InstalledBuild < 0 || product.StagedBuild < 0))
				{
					throw new SerializationException("Invalid product catalogue.");
				}
				return catalog;
			}
		}

		/// <summary>
		/// Walks the text token by token with the \G-anchored regex, so any character that starts
		/// no valid token ends the walk. The text must open with '{' and keep bracket depth above
		/// zero until the last closer. No closer may follow a comma, and the final closer must be
		/// '}' followed only by whitespace. Example: "{}" returns; "{\"a\":[1,]}" throws at ']'.
		/// </summary>
		private static void ValidateJsonTokens(string json)
		{
			Match match = JsonToken.Match(json);
			if (match.Success && match.Groups[1].Value == "{")
			{
				int depth = 1;
				bool previousWasComma = false;
				while ((match = match.NextMatch()).Success)
				{
					Group token = match.Groups[1];
					// An empty token is the end-of-text alternative, meaning the text ended while
					// brackets were still open.
					if (token.Length == 0)
					{
						break;
					}
					char value = json[token.Index];
					if (value == '{' || value == '[')
					{
						depth++;
					}
					if (value == '}' || value == ']')
					{
						if (previousWasComma)
						{
							break;
						}
						depth--;
						if (depth == 0)
						{
							match = match.NextMatch();
							// The outermost closer must be '}' and the next match must be end of
							// text, so trailing content is rejected.
							if (value == '}' && match.Success && match.Groups[1].Length == 0)
							{
								return;
							}
							break;
						}
					}
					previousWasComma = (value == ',');
				}
			}
			throw new SerializationException("Invalid product catalogue document.");
		}

		/// <summary>
		/// Each match skips whitespace, then takes a JSON string with valid escapes, a structural
		/// character, a number or literal followed by a delimiter or the end, or the end itself. A
		/// match running longer than two seconds throws RegexMatchTimeoutException.
		/// </summary>
		private static readonly Regex JsonToken = new Regex(@"
            \G [\x20\t\r\n]*
            (
                "" (?: [^""\\\x00-\x1f] | \\ (?: [""\\/bfnrt] | u[0-9a-fA-F]{4} ) )* ""
                | [{}\[\]:,]
                | (?: -?(?:0|[1-9][0-9]*)(?:\.[0-9]+)?(?:[eE][+-]?[0-9]+)? | true | false | null )
                    (?=[\x20\t\r\n,}\]]|\z)
                | \z
            )", RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant, TimeSpan.FromSeconds(2.0));

		/// <summary>
		/// Returns a full path without trailing separators, or null. It rejects blank paths and
		/// relative or drive-relative roots shorter than three characters, such as "C:" or "\". It
		/// also rejects "\\.\" paths and "\\?\" paths unless they are UNC or have the form
		/// "\\?\C:\". Example: "C:\" trims to "C:", which is shorter than its root, so "C:\" is
		/// returned.
		/// </summary>
		private static string NormalizePath(string path)
		{
			if (string.IsNullOrWhiteSpace(path))
			{
				return null;
			}
			try
			{
				string root = Path.GetPathRoot(path);
				if (string.IsNullOrEmpty(root) || root.Length < 3)
				{
					return null;
				}
				string fullPath = Path.GetFullPath(path);
				if (fullPath.StartsWith("\\\\.\\", StringComparison.OrdinalIgnoreCase) || (fullPath.StartsWith("\\\\?\\", StringComparison.OrdinalIgnoreCase) && !fullPath.StartsWith("\\\\?\\UNC\\", StringComparison.OrdinalIgnoreCase) && (fullPath.Length < 7 || fullPath[5] != ':' || fullPath[6] != Path.DirectorySeparatorChar)))
				{
					return null;
				}
				string normalized = fullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				if (normalized.Length < Path.GetPathRoot(fullPath).Length)
				{
					return Path.GetPathRoot(fullPath);
				}
				return normalized;
			}
			catch (ArgumentException)
			{
				return null;
			}
			catch (NotSupportedException)
			{
				return null;
			}
			catch (PathTooLongException)
			{
				return null;
			}
		}

		/// <summary>
		/// Two paths are equal only if both normalize; a null result never matches.
		/// </summary>
		private static bool SamePath(string left, string right)
		{
			string a = NormalizePath(left);
			string b = NormalizePath(right);
			return a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// A record needs family "x26" or "299", a build of at least 1, and non-blank vendor and
		/// product ids.
		/// </summary>
		private static bool Valid(InstalledProduct product)
		{
			return product != null && (product.Family == "x26" || product.Family == "299") && product.Build > 0 && !string.IsNullOrWhiteSpace(product.VendorId) && !string.IsNullOrWhiteSpace(product.ProductId);
		}

		/// <summary>
		/// Writes to a uniquely named temporary file beside the target, flushes it to disk, then
		/// replaces or moves it into place. The finally clause removes the temporary file if a step
		/// failed. After a successful replace or move it no longer exists, and File.Delete does not
		/// throw for a missing file.
		/// </summary>
		private static void Save(string filename, Catalog catalog)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(filename));
			string temporary = filename + "." + Guid.NewGuid().ToString("N") + ".tmp";
			try
			{
				using (FileStream output = File.Open(temporary, FileMode.CreateNew, FileAccess.Write, FileShare.None))
				{
					new DataContractJsonSerializer(typeof(Catalog)).WriteObject(output, catalog);
					output.Flush(true);
				}
				if (File.Exists(filename))
				{
					File.Replace(temporary, filename, null);
				}
				else
				{
					File.Move(temporary, filename);
				}
			}
			finally
			{
				File.Delete(temporary);
			}
		}
	}

	[DataContract]
	internal sealed class InstalledProduct
	{
		[DataMember(Name = "family", Order = 0, IsRequired = true)]
		public string Family;

		[DataMember(Name = "vendor_id", Order = 1, IsRequired = true)]
		public string VendorId;

		[DataMember(Name = "product_id", Order = 2, IsRequired = true)]
		public string ProductId;

		[DataMember(Name = "build", Order = 3, IsRequired = true)]
		public int Build;

		[DataMember(Name = "edition", Order = 4, EmitDefaultValue = false)]
		public string Edition;

		[DataMember(Name = "channel", Order = 5, EmitDefaultValue = false)]
		public string Channel;
	}

	internal static class ProcessScope
	{
		/// <summary>
		/// Looks up the live process behind a WMI process object and applies the Process overload
		/// after checking the session. With requireKnown, errors such as missing properties are
		/// rethrown instead of giving false. A process that is gone by lookup gives false in both
		/// modes.
		/// </summary>
		internal static bool Matches(ManagementObject process, bool requireKnown = false)
		{
			try
			{
				if (process == null || process["SessionId"] == null || process["ProcessId"] == null)
				{
					throw new InvalidOperationException();
				}
				if (Convert.ToInt32(process["SessionId"], CultureInfo.InvariantCulture) != SessionId)
				{
					return false;
				}
				int processId = Convert.ToInt32(process["ProcessId"], CultureInfo.InvariantCulture);
				Process local;
				try
				{
					local = Process.GetProcessById(processId);
				}
				catch (ArgumentException)
				{
					return false;
				}
				using (local)
				{
					return Matches(local, requireKnown);
				}
			}
			catch (Exception)
			{
				if (requireKnown)
				{
					throw;
				}
			}
			return false;
		}

		/// <summary>
		/// True only for a running process in the same session whose token user SID matches the
		/// current user's SID. Its start time must also be the same before and after the token is
		/// read. Without requireKnown, any failure gives false; with it, failures are rethrown.
		/// </summary>
		internal static bool Matches(Process process, bool requireKnown = false)
		{
			try
			{
				if (process == null || process.SessionId != SessionId || process.HasExited)
				{
					return false;
				}
				// Without the current user's SID, ownership cannot be compared, so it is treated
				// as an error.
				if (OwnerSid == null)
				{
					throw new InvalidOperationException();
				}
				DateTime start = process.StartTime;
				using (Microsoft.Win32.SafeHandles.SafeProcessHandle processHandle = OpenProcess(ProcessQueryLimitedInformation, false, process.Id))
				{
					SafeAccessTokenHandle tokenHandle;
					if (processHandle.IsInvalid || !OpenProcessToken(processHandle, TokenQuery, out tokenHandle))
					{
						// A handle or token that cannot be opened counts as a plain mismatch only
						// if the process has exited meanwhile.
						if (process.HasExited)
						{
							return false;
						}
						throw new InvalidOperationException("Process ownership could not be verified.");
					}
					using (tokenHandle)
					{
						using (WindowsIdentity identity = new WindowsIdentity(tokenHandle.DangerousGetHandle()))
						{
							if (identity.User == null)
							{
								throw new InvalidOperationException("Process ownership could not be verified.");
							}
							return string.Equals(identity.User.Value, OwnerSid, StringComparison.OrdinalIgnoreCase) && !process.HasExited && process.StartTime == start;
						}
					}
				}
			}
			catch (Exception)
			{
				if (requireKnown)
				{
					throw;
				}
			}
			return false;
		}

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern Microsoft.Win32.SafeHandles.SafeProcessHandle OpenProcess(uint access, bool inheritHandle, int processId);

		[DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool OpenProcessToken(Microsoft.Win32.SafeHandles.SafeProcessHandle process, uint access, out SafeAccessTokenHandle token);

		internal static int ReadSessionId()
		{
			using (Process process = Process.GetCurrentProcess())
			{
				return process.SessionId;
			}
		}

		private static string ReadOwnerSid()
		{
			using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
			{
				return ((identity.User == null) ? null : identity.User.Value);
			}
		}

		/// <summary>
		/// Win32 access rights: limited query for the process handle and query for its token.
		/// </summary>
		private const uint ProcessQueryLimitedInformation = 4096u;

		private const uint TokenQuery = 8u;

		/// <summary>
		/// Both values are read once, when the type is initialized, and reused for every check.
		/// </summary>
		internal static readonly int SessionId = ReadSessionId();

		private static readonly string OwnerSid = ReadOwnerSid();
	}

	/// <summary>
	/// Records a shutdown problem for one application; only the exception's type name is kept, not
	/// the exception itself.
	/// </summary>
	internal sealed class ShutdownIssue
	{
		internal ShutdownIssue(string application, ShutdownFailure failure, int? processId = null, Exception error = null)
		{
			this.Application = application;
			this.Failure = failure;
			this.ProcessId = processId;
			this.ErrorType = ((error == null) ? null : error.GetType().Name);
		}

		internal readonly string Application;

		internal readonly ShutdownFailure Failure;

		internal readonly int? ProcessId;

		internal readonly string ErrorType;
	}
}
