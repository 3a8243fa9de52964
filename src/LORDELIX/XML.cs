/*
 * Reads values out of XML text by plain string searches, without a parser. CXML keeps the document
 * with zero-width characters removed. It finds an element by walking a delimiter-separated tag
 * path, then hands out that element's children one at a time through a cursor kept between
 * GetFirstElement and GetNextElement. Each child becomes a CXMLElement whose content still holds
 * its attribute text, so attributes are found by searching that content. The found attributes come
 * back as CXMLAttribute values that can convert themselves to numbers or flags.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using LORDELIX.NamedArgs;

namespace LORDELIX
{
    /// <summary>
    /// XML document
    /// </summary>
    public class CXML
    {
        protected string m_content;

        public CXML()
        {
            m_content = null;
        }

        /// <summary>
        /// Passing null throws, because Replace is called on the argument; use the parameterless
        /// constructor for an empty document.
        /// </summary>
        public CXML(string content)
        {
            // Remove zero-width spaces (U+200B, U+200C, U+200D, U+FEFF)
            m_content = content.Replace("\u200B", string.Empty)  // U+200B
                               .Replace("\u200C", string.Empty)  // U+200C
                               .Replace("\u200D", string.Empty)  // U+200D
                               .Replace("\uFEFF", string.Empty); // U+FEFF
        }

        public void Assign(string content)
        {
            // Remove zero-width spaces (U+200B, U+200C, U+200D, U+FEFF)
            m_content = content.Replace("\u200B", string.Empty)  // U+200B
                               .Replace("\u200C", string.Empty)  // U+200C
                               .Replace("\u200D", string.Empty)  // U+200D
                               .Replace("\uFEFF", string.Empty); // U+FEFF
        }

        public bool IsAssigned()
        {
            return m_content != null;
        }

        // Elements in XML document are in hierarchy. Hierarchy is contained in tag list,
        // where tag names are separated by ';' or any character given by delimiter parameter.
        // Last tag name is target tag name.

        private string elementlist;

        /// <summary>
        /// Stores the content of the element named by the last tag as the cursor text, then returns
        /// its first child. A path that cannot be matched leaves the cursor null, so this call and
        /// every following GetNextElement return null. Calling it again restarts the walk.
        /// </summary>
        public CXMLElement GetFirstElement(string taglist, string delimiter = ";")
        {
            elementlist = GetElementContent(taglist, delimiter);
            return GetNextElement();
        }

        /// <summary>
        /// Takes the child at the front of the cursor and cuts it off, so repeated calls walk the
        /// children in order. For a cursor of &lt;a x="1"&gt;t&lt;/a&gt;&lt;b/&gt;, the first call
        /// gives name a with content x="1"&gt;t and leaves &lt;b/&gt;. The next call gives b with
        /// empty content.
        /// </summary>
        public CXMLElement GetNextElement()
        {
            if (elementlist == null)
            {
                return null;
            }

            // A malformed remainder throws inside the substring arithmetic and is reported as the
            // end of the children.
            try
            {
                elementlist = elementlist.TrimStart();
                int start = elementlist.IndexOf("<");
                if (start < 0) return null;
                int spaceIndex = elementlist.IndexOf(" ");
                int closingBracketIndex = elementlist.IndexOf(">");
                string name = null;
                if (spaceIndex < 0 || spaceIndex > closingBracketIndex)
                {
                    spaceIndex = closingBracketIndex;
                }
                // A self-closing element without attributes ("<a/>") has the name "a" and no content.
                name = elementlist.Substring(start + 1, spaceIndex - start - 1).TrimEnd('/');
                // Without a closing tag, the element ends at the first '/>'. extra is chosen so
                // the cut below lands just past '</name>' or '/>'.
                int end = elementlist.IndexOf("</" + name + ">");
                int extra = name.Length + 2;
                if (end < 0)
                {
                    end = elementlist.IndexOf("/>");
                    extra = 1;
                }

                // When '/>' comes before the end of the name, as in <b/>, the element has no
                // content.
                string content = end < spaceIndex ? "" : elementlist.Substring(spaceIndex + 1, end - spaceIndex - 1);
                elementlist = elementlist.Substring(end + 1 + extra);
                return new CXMLElement(name, content);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// node must already end with the delimiter. For example, node "setup;" and name "files"
        /// give "setup;files;". An unmatched path still returns an element, with null content.
        /// </summary>
        public CXMLElement GetElementByName(string node, string name, string delimiter = ";")
        {
            string content = GetElementContent(node + name + delimiter, delimiter);
            return new CXMLElement(name, content);
        }

        /// <summary>
        /// Each tag is searched between the start of its parent's content and the parent's first
        /// closing tag. The result starts two characters past '&lt;name', so for a tag with
        /// attributes it begins with the attribute text. For
        /// &lt;setup&gt;&lt;files&gt;x&lt;/files&gt;&lt;/setup&gt; and the path "setup;files", the
        /// result is x.
        /// </summary>
        private string GetElementContent(string taglist, string delimiter = ";")
        {
            if (m_content == null) return null; // Document empty

            // Remove zero-width spaces (U+200B, U+200C, U+200D, U+FEFF)
            m_content = m_content.Replace("\u200B", string.Empty)  // U+200B
                                .Replace("\u200C", string.Empty)  // U+200C
                                .Replace("\u200D", string.Empty)  // U+200D
                                .Replace("\uFEFF", string.Empty); // U+FEFF


            CArgs nargs = new CArgs(taglist, delimiter);//' tag list separated by ';'

            string nodename = nargs.GetNext();
            // An empty or '*' first tag stands for the root element, whose name is read from the
            // first tag after the '?>' of the XML declaration. Text without a declaration is
            // rejected.
            if (nodename == null || nodename == "" || nodename == "*")
            {
                // Match first tag in document
                int xmlheader = m_content.IndexOf("?>");//' skip xml header tag
                if (xmlheader < 0) return null; // Not a valid XML document

                int tagstart = m_content.IndexOf("<", xmlheader + 2);//' start of first tag
                int tagend = m_content.IndexOf(">", tagstart + 1);//' end of first tag
                int tagspace = m_content.IndexOf(" ", tagstart + 1);//' or of its name, when it has attributes
                if (tagspace >= 0 && tagspace < tagend) tagend = tagspace;
                nodename = m_content.Substring(tagstart + 1, tagend - tagstart - 1);
            }

            int start = 0;
            int end = 999999999;
            while (nodename != null)
            {
                // Try to match nodename . Tag can have attributes defined right after tag name
                int next = m_content.IndexOf("<" + nodename + ">", start);
                if (next < 0)
                {
                    next = m_content.IndexOf("<" + nodename + " ", start); // tag name with attributes
                }

                if (next < 0 || next > end) return null;//' Node name could not be matched

                start = next + nodename.Length + 2;//'  jump beyond <tagname>

                end = m_content.IndexOf("</" + nodename + ">", start);
                if (end < 0) return null;//' Node name could not be matched

                nodename = nargs.GetNext();
            }
            return m_content.Substring(start, end - start); // // content within tag
        }
    }

    public class CXMLElement
    {
        public CXMLElement(string name, string content)
        {
            m_name = name;
            m_content = content;
        }

        public void Assign(string name, string content)
        {
            m_name = name;
            m_content = content;
        }

        public string AttributeValue(string attributename, string defaultvalue = null)
        {
            CXMLAttribute att = Attribute(attributename);
            if (att == null) return defaultvalue;
            string v = att.Value();
            if (v == null || v == "") return defaultvalue;
            return v;
        }


        /// <summary>
        /// Never returns null. With null content, no match, or no closing quote, the result carries
        /// only the name, and its Value is null. The value is the text between the first name=" and
        /// the next quote.
        /// </summary>
        public CXMLAttribute Attribute(string attributename)
        {
            CXMLAttribute att = new CXMLAttribute();
            att.Assign(attributename); // Returned result if attribute is not found => no value to read

            if (m_content == null) return att;

            try
            {
                string match = attributename + "=\"";
                int start = m_content.IndexOf(match);
                if (start < 0) return att;
                string s = m_content.Substring(start + match.Length);
                start = s.IndexOf("\"");
                s = s.Substring(0, start);
                att.Assign(attributename, s.Substring(0, start));
                return att;
            }
            catch
            {
                return att;
            }
        }

        public string Value()
        {
            return m_content;
        }

        public string Name()
        {
            return m_name;
        }

        public CXMLAttribute GetFirstAttribute()
        {
            attrpart = m_content;
            return GetNextAttribute();
        }

        /// <summary>
        /// Reads the name before the first '=' and the value between the next two quotes, then cuts
        /// past the closing quote. For a="1" b="2"&gt;t, it yields a=1, then b=2, then null at
        /// &gt;t. Before GetFirstAttribute the cursor is null, so the exception is caught and null
        /// is returned.
        /// </summary>
        public CXMLAttribute GetNextAttribute()
        {
            try
            {
                int eqindex = attrpart.IndexOf("=");
                if (eqindex <= 0) return null;
                string name = attrpart.Substring(0, eqindex).Trim();
                int start = attrpart.IndexOf("\"");
                int end = attrpart.IndexOf("\"", start + 1);
                CXMLAttribute result = new CXMLAttribute(name, attrpart.Substring(start + 1, end - start - 1));
                attrpart = attrpart.Substring(end + 1);
                return result;
            }
            catch
            {
                return null;
            }
        }

        private string attrpart;
        private string m_content;
        private string m_name;
    }

    public class CXMLAttribute
    {
        public CXMLAttribute(string name = null, string content = null)
        {
            m_name = name;
            m_content = content;
        }

        public void Assign(string name = null, string content = null)
        {
            m_name = name;
            m_content = content;
        }

        public string Name()
        {
            return m_name;
        }

        public string Value()
        {
            return m_content;
        }

        /// <summary>
        /// Text that is not a whole number makes Convert.ToInt32 throw.
        /// </summary>
        public Int32 Int()
        {
            if (m_content == null || m_content == "") return 0;
            return Convert.ToInt32(m_content);
        }

        public double Double()
        {
            if (m_content == null) return 0;
            return Convert.ToDouble(m_content);
        }

        /// <summary>
        /// Only the exact strings true and 1 count; True or yes give false.
        /// </summary>
        public bool Bool()
        {
            if (m_content == null) return false;
            if (m_content == "true" || m_content == "1") return true;
            return false;
        }

        protected string m_name;
        protected string m_content;
    }
}
