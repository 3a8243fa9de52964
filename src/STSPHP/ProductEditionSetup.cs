/*
 * Parses a list of product editions from XML, records which setup-file entries belong to which
 * edition, and rebuilds an installation document for one chosen edition. ReadEditions fills
 * Editions and a per-id counter. CheckFile validates edition-tagged entries and counts them, and
 * AddFile records an entry's offset and XML text. Complete requires exactly one file per edition
 * and stores the resolved content. BuildInstallation then splices that content, keeping shared
 * entries and those of the chosen edition. Failures are raised as EditionSetupException carrying a
 * resource key as both message and ResourceKey.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.IO;

namespace STSPHP {
    internal sealed class ProductEdition {
        public string Id { get; internal set; }
        public string Name { get; internal set; }
    }

    internal sealed class EditionSetupException:Exception {
        public string ResourceKey { get; private set; }

        public EditionSetupException(string key) : base(key) {
            ResourceKey = key;
        }
    }

    internal sealed class ProductEditionSetup {
        public List<ProductEdition> Editions { get; private set; } = new List<ProductEdition>();
        /// <summary>
        /// Maps an edition id to the number of files CheckFile accepted for it. The comparison is
        /// ordinal, so ids that differ only in case are distinct.
        /// </summary>
        private readonly Dictionary<string,int> variants = new Dictionary<string,int>(StringComparer.Ordinal);
        private readonly List<SetupFile> files = new List<SetupFile>();
        private string content;

        internal void ReadEditions(string raw) {
            // DTDs are prohibited and no resolver is set, so no external entities or DTDs are
            // loaded while parsing.
            XmlReaderSettings settings=new XmlReaderSettings {
                DtdProcessing=DtdProcessing.Prohibit,
                XmlResolver=null
            };
            XDocument document;
            using(StringReader input=new StringReader(raw))
            using(XmlReader reader=XmlReader.Create(input,settings)) document=XDocument.Load(reader);

            if(document.Root==null||document.Root.Name!="root")
                throw new EditionSetupException("Err_InvalidEditions");

            XElement editions=null;
            // A second "editions" element is an error. With none, the method returns and Editions
            // stays empty without an exception.
            foreach(XElement element in document.Root.Elements("editions")) {
                if(editions!=null) throw new EditionSetupException("Err_InvalidEditions");
                editions=element;
            }
            if(editions==null) return;

            foreach(XElement edition in editions.Elements()) {
                string id=(string)edition.Attribute("id");
                string name=(string)edition.Attribute("name");
                // Every child must be an "edition" element with a non-blank id that has no
                // surrounding whitespace, a non-blank name, and an id not seen before.
                if(edition.Name!="edition"||
                    string.IsNullOrWhiteSpace(id)||
                    id!=id.Trim()||
                    string.IsNullOrWhiteSpace(name)||
                    variants.ContainsKey(id))
                    throw new EditionSetupException("Err_InvalidEditions");

                Editions.Add(new ProductEdition { Id=id,Name=name });
                variants.Add(id,0);
            }
            // An "editions" element with no children is rejected.
            if(Editions.Count==0) throw new EditionSetupException("Err_InvalidEditions");
        }

        internal string CheckFile(LORDELIX.CXMLElement file,bool isPrimary) {
            // A null edition value means the entry is not tied to an edition; it passes unchecked
            // and is treated as shared.
            string edition=file.Attribute("edition").Value();
            if(edition==null) return null;

            string name=file.Attribute("name").Value()??"";
            // An edition-tagged entry must be primary, use a known edition, be a "file" element
            // and carry a plain file name with no path or URL characters. It also needs name2
            // "st_config.set" and action "copy".
            if(!isPrimary||!variants.ContainsKey(edition)||file.Name()!="file"||
                string.IsNullOrWhiteSpace(name)||
                name=="."||
                name==".."||
                name.IndexOfAny(Path.GetInvalidFileNameChars())>=0||
                name.IndexOfAny(new[] { '/','\\','%',':','?','#' })>=0||
                file.Attribute("name2").Value()!="st_config.set"||
                file.Attribute("action").Value()!="copy")
                throw new EditionSetupException("Err_InvalidEditions");
            variants[edition]++;
            return edition;
        }

        /// <summary>
        /// Start is the character offset of xml within the content later given to Complete. Entries
        /// must be added in increasing, non-overlapping order, or the substring lengths in
        /// BuildInstallation turn negative.
        /// </summary>
        internal void AddFile(int start,string xml,string edition) {
            files.Add(new SetupFile { Start=start,Xml=xml,Edition=edition });
        }

        private sealed class SetupFile {
            public int Start;
            public string Xml;
            public string Edition;
        }

        internal void Complete(string resolvedContent) {
            // Zero or two files for any edition is a conflict. With no editions the loop does
            // nothing and the content is accepted.
            foreach(int count in variants.Values) {
                if(count!=1) throw new EditionSetupException("Err_EditionConflict");
            }
            content=resolvedContent;
        }

        public LORDELIX.CXML BuildInstallation(string selectedId) {
            // A selection is required only when editions exist; with none, any selectedId, even
            // null, passes.
            if(Editions.Count>0) {
                if(selectedId==null||!variants.ContainsKey(selectedId))
                    throw new EditionSetupException("Err_NoEdition");
            }
            if(content==null) throw new EditionSetupException("Err_LoadEditions");

            System.Text.StringBuilder installation=new System.Text.StringBuilder();
            int unchangedStart=0;
            int selectedFiles=0;

            // Text between entries is copied unchanged, and entries are kept when shared or of the
            // selected edition. For example, with content "AxxBy", entry "xx" at 1 for e1 and "y"
            // at 4 for e2, selecting e1 gives "AxxB" and cntfiles 1.
            foreach(SetupFile file in files) {
                installation.Append(content,unchangedStart,file.Start-unchangedStart);
                if(file.Edition==null||file.Edition==selectedId) {
                    installation.Append(file.Xml);
                    selectedFiles++;
                }
                unchangedStart=file.Start+file.Xml.Length;
            }
            installation.Append(content,unchangedStart,content.Length-unchangedStart);

            // cntfiles counts only the entries kept in the output, shared ones included.
            return new LORDELIX.CXML("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n<response>\n<sum cntfiles=\""+selectedFiles.ToString()+"\"></sum>\n"+installation.ToString()+"</response>");
        }
    }
}
