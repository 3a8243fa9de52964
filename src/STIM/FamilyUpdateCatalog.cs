/*
 * Builds the update catalogue for one product family by asking the vendor system for each vendor's
 * product list and flattening the lists into UpdateCatalogProduct records. When the system or a
 * vendor cannot be reached, it collects a warning instead of failing. It also finds the sibling
 * terminal data folders of a data path by looking for an MQL4 or MQL5 subfolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LORDELIX;
using STSPHP;

namespace STIM
{
    /// <summary>A warning of the update check: its text key in config.xml and its detail.</summary>
    internal sealed class UpdateNotice
    {
        public UpdateNotice(string key, string detail)
        {
            Key = key;
            Detail = detail;
        }

        public string Key { get; private set; }
        public string Detail { get; private set; }
    }

    /// <summary>A product of a family's catalogue, as the vendor server lists it.</summary>
    internal sealed class UpdateCatalogProduct
    {
        public int VendorIndex;
        public string VendorId;
        public string Id;
        public string Name;
        public string LocalName;
        public string Platform;
        public string Channel;
        public int Build;
        public string Version;
        public ProductEditionSetup Setup;
    }

    internal static class FamilyUpdateCatalog
    {
        /// <summary>
        /// Every vendor's products of a family (product version). Beta products are the "beta"
        /// channel, all others "release". A vendor whose list cannot be read gives a warning.
        /// </summary>
        public static List<UpdateCatalogProduct> Load(string family, out List<UpdateNotice> warnings)
        {
            warnings = new List<UpdateNotice>();
            var products = new List<UpdateCatalogProduct>();
            // Without init data no vendor is known, so Load returns a single CheckFailed warning
            // and an empty list.
            if (!STIMSystem.Init())
            {
                warnings.Add(new UpdateNotice("CheckFailed", null));
                return products;
            }
            for (int vi = 0; vi < STIMSystem.Vendors; vi++)
            {
                // A vendor counts as unavailable when either its vendor data or its product list
                // cannot be read. The warning's detail is the vendor id.
                string list = STIMSystem.LoadVendorData(vi, family) ? STIMSystem.ProductList(vi, family) : null;
                if (list == null)
                {
                    warnings.Add(new UpdateNotice("VendorUnavailable", STIMSystem.Vendor[vi].Id));
                    continue;
                }
                CXML xml = new CXML(list);
                for (CXMLElement p = xml.GetFirstElement("products"); p != null; p = xml.GetNextElement())
                {
                    int build;
                    // A missing or non-numeric build_cur leaves build at 0; the product is still
                    // added.
                    int.TryParse(p.Attribute("build_cur").Value(), out build);
                    // Channel compares the type attribute with the text of the Beta value. Type 1
                    // gives beta; any other value, or no value, gives release.
                    products.Add(new UpdateCatalogProduct
                    {
                        VendorIndex = vi,
                        VendorId = STIMSystem.Vendor[vi].Id,
                        Id = p.Attribute("id").Value(),
                        Name = p.Attribute("name").Value(),
                        LocalName = STIMSystem.GetVendorProductLocalname(p),
                        Platform = p.Attribute("platform").Value(),
                        Channel = p.Attribute("type").Value() == ((int)InstallType.Beta).ToString() ? "beta" : "release",
                        Build = build,
                        Version = p.Attribute("version").Value(),
                    });
                }
            }
            return products;
        }

        /// <summary>The terminal data folders beside dataPath: each folder with an MQL4 or MQL5 folder.</summary>
        public static List<string> DiscoverDataFolders(string dataPath)
        {
            var folders = new List<string>();
            // The parent of the data path is the folder that holds all terminals. Trailing
            // separators are trimmed first so that C:\T\A\ gives C:\T rather than C:\T\A.
            string terminals = string.IsNullOrEmpty(dataPath) ? null : Path.GetDirectoryName(Path.GetFullPath(dataPath).TrimEnd('\\', '/'));
            if (terminals == null || !Directory.Exists(terminals))
                return folders;
            foreach (string folder in Directory.GetDirectories(terminals))
            {
                // Only direct subfolders are checked. The folder of dataPath itself is among them
                // if it holds an MQL folder.
                if (Directory.Exists(Path.Combine(folder, "MQL4")) || Directory.Exists(Path.Combine(folder, "MQL5")))
                    folders.Add(folder);
            }
            return folders;
        }
    }
}
