using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace STIM
{
    /// <summary>A licence text and its SHA-256 hash, which identifies it once accepted.</summary>
    internal sealed class EulaDocument
    {
        public EulaDocument(string text)
        {
            Text = text;
            using (var sha = SHA256.Create())
                Hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
        }

        public string Text { get; private set; }
        public string Hash { get; private set; }
    }

    /// <summary>Loads licences and keeps the accepted ones in the licence store, one file a hash.</summary>
    internal static class EulaRecords
    {
        /// <summary>Null when the licence cannot be loaded; notFound only when the server said 404.</summary>
        public static EulaDocument Load(string url, out bool notFound)
        {
            notFound = false;
            try
            {
                using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    return new EulaDocument(client.DownloadString(url));
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                notFound = response != null && response.StatusCode == HttpStatusCode.NotFound;
                return null;
            }
        }

        public static bool IsAccepted(string folder, EulaDocument document)
        {
            return File.Exists(Path.Combine(folder, document.Hash));
        }

        public static void Accept(string folder, EulaDocument document)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, document.Hash), DateTime.UtcNow.ToString("o"));
        }
    }
}
