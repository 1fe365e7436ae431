/*
 * Reads a protocol XML file through CXMLParser: the header info, typed attributes and an element's
 * inner text. It also round-trips objects through the SOAP reader and writer. Files go to a
 * temporary folder that is removed after each test.
 */
using System.Collections;
using Pelmemex.VelnoRia.Common;
using Xunit;

namespace Pelmemex.Tests.Common
{
    [Collection("Common.Sequential")]
    public class CommonXmlTests
    {
        /// <summary>
        /// The XML comments in the root and inside Segment must not show up as nodes or as text.
        /// </summary>
        const string HeaderXml = "<Protocol>\n  <!-- note -->\n  <Info SystemID=\"S1\" Company=\"ACME\" Doc_Name=\"p\" Version=\"1.0\" Comment=\"c\"/>\n" +
                                 "  <Segment Name=\"Hold\" nCycles=\"40\" dTemp=\"95.5\"><!-- not text -->text</Segment>\n</Protocol>";

        [Fact]
        public void CommonXml_ParsesTreeTypedAttributesAndInfoHeader()
        {
            using (var tmp = new CommonTempDir())
            {
                var parser = new CXMLParser();
                Assert.True(parser.ParseXMLFile(tmp.File("header.xml", HeaderXml), "Protocol"));
                PelmemexXmlHeaderInfo info = parser.ReadHeaderInfo();
                Assert.Equal("S1", info.SystemID);
                Assert.Equal("ACME", info.Company);
                int cycles = 0;
                // The ref overloads convert the attribute to the variable's type: 40 as an int,
                // 95.5 as a double.
                Assert.True(parser.GetAttributeValue("Segment", "nCycles", ref cycles));
                Assert.Equal(40, cycles);
                double temp = 0;
                Assert.True(parser.GetAttributeValue("Segment", "dTemp", ref temp));
                Assert.Equal(95.5, temp);
                Assert.True(parser.StepIntoChild("Segment"));
                string text = "";
                // Inside Segment, asking for an attribute named like the element itself yields the
                // element's inner text, with the comment skipped.
                Assert.True(parser.GetAttributeValue("Segment", "Segment", ref text));
                Assert.Equal("text", text);
                int generic = 0;
                Assert.True(parser.GetAttributeValueGeneric("Segment", "nCycles", ref generic));
                Assert.Equal(40, generic);
                // missing.xml is given no content and is never created, so parsing reports false.
                Assert.False(parser.ParseXMLFile(tmp.File("missing.xml"), "Protocol"));
            }
        }

        [Fact]
        public void CommonSoap_WritesObjectAndReadsItBack()
        {
            using (var tmp = new CommonTempDir())
            {
                string file = tmp.File("header.soap");
                Assert.True(SOAPXmlReaderWriter.WriteXmlFile(new PelmemexXmlHeaderInfo { SystemID = "S1", Version = "2" }, file));
                // The first argument is null here, and the returned object is cast to the type
                // that was written.
                var header = (PelmemexXmlHeaderInfo)SOAPXmlReaderWriter.ReadXmlFile(null, file);
                Assert.Equal("S1", header.SystemID);
                Assert.Equal("2", header.Version);
                // an object of another type comes back as itself
                Assert.True(SOAPXmlReaderWriter.WriteXmlFile(new ArrayList { "a" }, file));
                Assert.Equal("a", ((ArrayList)SOAPXmlReaderWriter.ReadXmlFile(null, file))[0]);
            }
        }
    }
}
