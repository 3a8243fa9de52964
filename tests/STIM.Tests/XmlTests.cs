/*
 * Exercises the CXML reader on small XML strings. It checks that a semicolon-separated path
 * selects a starting element, that element and attribute cursors advance in document order and end
 * in null, and that missing tags or attributes yield null or defaults.
 */
using LORDELIX;
using Xunit;

namespace STIM.Tests
{
    public class XmlTests
    {
        /// <summary>
        /// Two sibling products where only the first has a type, giving later lookups a ready case
        /// of an absent attribute.
        /// </summary>
        const string Products = "<?xml version=\"1.0\"?><products><product id=\"a\" name=\"A\" type=\"2\"/><product id=\"b\" name=\"B\"/></products>";

        [Fact]
        public void ReadsElementsAndAttributesInOrder()
        {
            var xml = new CXML(Products);
            var first = xml.GetFirstElement("*;");
            Assert.Equal("product", first.Name());
            Assert.Equal("a", first.Attribute("id").Value());
            Assert.Equal(2, first.Attribute("type").Int());
            // GetNextElement continues from the element that GetFirstElement selected, so it
            // reaches product b and then null.
            Assert.Equal("B", xml.GetNextElement().Attribute("name").Value());
            Assert.Null(xml.GetNextElement());
        }

        [Fact]
        public void MissingTagsAndAttributesGiveNullOrDefault()
        {
            var xml = new CXML(Products);
            // A path segment that does not exist gives null rather than an exception.
            Assert.Null(xml.GetFirstElement("products;files"));
            var e = xml.GetFirstElement("products");
            // A missing attribute still returns an object; only its Value is null and its Bool is
            // false.
            Assert.Null(e.Attribute("url").Value());
            Assert.Equal("x", e.AttributeValue("url", "x"));
            Assert.False(e.Attribute("url").Bool());
            Assert.Null(new CXML("<products></products>").GetFirstElement("*"));
            Assert.Equal("b", new CXML("<?xml version=\"1.0\"?><root version=\"2\"><files><file id=\"b\"/></files></root>").GetFirstElement("*;files").Attribute("id").Value());
        }

        [Fact]
        public void WalksAttributesAndNestedTags()
        {
            var xml = new CXML("<?xml version=\"1.0\"?><root><files><file name=\"x.ex4\" action=\"copy\"/></files></root>");
            var file = xml.GetFirstElement("root;files");
            var a = file.GetFirstAttribute();
            Assert.Equal("name", a.Name());
            Assert.Equal("x.ex4", a.Value());
            Assert.Equal("copy", file.GetNextAttribute().Value());
            Assert.Null(file.GetNextAttribute());
            var nested = new CXML("<?xml version=\"1.0\"?><root><item id=\"out\"/><list><item id=\"in\"></item></list><files><br/><text x=\"1\"/></files></root>");
            // Only the item under root;list matches; the earlier item with id out, directly under
            // root, is skipped.
            Assert.Equal("in", nested.GetElementByName("root;list;", "item").Attribute("id").Value());
            Assert.Equal("br", nested.GetFirstElement("root;files").Name());
            Assert.Equal("1", nested.GetNextElement().Attribute("x").Value());
            // Assign replaces the element name, with the attributes passed as one raw string.
            file.Assign("folder", "path=\"x\"");
            Assert.Equal("folder", file.Name());
        }
    }
}
