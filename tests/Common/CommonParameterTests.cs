/*
 * Loads a parameter store from XML and checks typed reads, range clamping, selection lists and
 * maximum values, then saves it and reads it back. It also covers a float round trip, a maximum
 * set before any value exists, and range bounds read and written under a comma-decimal culture.
 * Each test works in its own temporary folder, and the class joins the sequential collection so it
 * never runs beside other Common tests.
 */
using Pelmemex.VelnoRia.Common;
using Xunit;

namespace Pelmemex.Tests.Common
{
    [Collection("Common.Sequential")]
    public class CommonParameterTests
    {
        /// <summary>
        /// Three parameters: a double with a 0 to 10 range, a string with two options, and an int
        /// carrying both a value and a maximum, each with defaults.
        /// </summary>
        const string ParamsXml = "<VelnoRia><ParameterStore>\n" +
            "<Parameter Name=\"CtThreshold\" DisplayName=\"Ct threshold\" ReadOnly=\"False\" Value=\"0.2\" DefaultValue=\"0.1\" DataType=\"System.Double\"><ValidRange Min=\"0\" Max=\"10\"/></Parameter>\n" +
            "<Parameter Name=\"CtThresholdMethod\" Value=\"Auto\" DefaultValue=\"Auto\" DataType=\"System.String\"><SelectionValues><Option Value=\"Auto\"/><Option Value=\"User\"/></SelectionValues></Parameter>\n" +
            "<Parameter Name=\"AssayCycles\" Value=\"5\" MaxValue=\"35\" DefaultValue=\"1\" DefaultMaxValue=\"40\" DataType=\"System.Int32\"/>\n" +
            "</ParameterStore></VelnoRia>";

        [Fact]
        public void CommonParameters_LoadConstrainSaveAndReload()
        {
            using (var tmp = new CommonTempDir())
            {
                // The stored Value 0.2 is read back, not the DefaultValue 0.1.
                ParameterCollection store = ParameterCollection.ReadXmlFromFile(tmp.File("params.xml", ParamsXml));
                Assert.Equal(0.2, store.GetParamValueOrDefaultDouble("CtThreshold", -1));
                Assert.Equal(2, store["CtThresholdMethod"].SelectionValues.Count);
                Assert.Equal(5, store["AssayCycles"].IntValue);
                // 55 lies above Max 10, so the store is expected to hold 10.0 instead.
                store["CtThreshold"].Value = 55.0;
                Assert.Equal(10.0, store["CtThreshold"].DoubleValue);

                string saved = tmp.File("saved.xml");
                store.SaveXmlToFile(saved);
                // The reload shows that the clamped 10, the option order and the MaxValue 35 were
                // all written to the file.
                ParameterCollection reloaded = ParameterCollection.ReadXmlFromFile(saved);
                Assert.Equal(10.0, reloaded.GetParamValueOrDefaultDouble("CtThreshold", -1));
                Assert.Equal("User", reloaded["CtThresholdMethod"].SelectionValues[1]);
                Assert.Equal(35, reloaded["AssayCycles"].MaxIntValue);
                // File is called without content, so none.xml is never created, and reading it is
                // expected to give null rather than throw.
                Assert.Null(ParameterCollection.ReadXmlFromFile(tmp.File("none.xml")));
            }
        }

        [Fact]
        public void CommonParameters_FloatRoundTripAndMaxClampWithoutValue()
        {
            using (var tmp = new CommonTempDir())
            {
                var store = new ParameterCollection();
                // The float type and value must survive the save, not come back as a double.
                store.Add(new Parameter("Gain") { DataType = typeof(float), Value = 1.5f, DefaultValue = 1.0f });
                string file = tmp.File("float.xml");
                store.SaveXmlToFile(file);
                Parameter gain = ParameterCollection.ReadXmlFromFile(file)["Gain"];
                Assert.Equal(typeof(float), gain.DataType);
                Assert.Equal(1.5f, gain.Value);

                // with no value yet, the maximum is held to the range only
                var p = new Parameter("Window") { DefaultValue = 5.0, ValueRange = new Range(0.0, 10.0) };
                // 3.0 is below DefaultValue 5.0 but inside 0 to 10, and it is kept as is.
                p.MaxValue = 3.0;
                Assert.Equal(3.0, p.MaxDoubleValue);
            }
        }

        [Fact]
        public void CommonRange_BoundsSurviveACommaDecimalCulture()
        {
            var saved = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so this checks that range bounds are
            // parsed and written independently of the thread culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var doc = new System.Xml.XmlDocument();
                doc.LoadXml("<ValidRange Min=\"0.5\" Max=\"1.5\"/>");
                Range read = Range.ReadXmlNode(doc.DocumentElement);
                Assert.Equal(0.5, read.Min);
                Assert.Equal(1.5, read.Max);
                Assert.Equal("1.5", new Range(0.5, 1.5).CreateXmlNode("ValidRange", doc).Attributes["Max"].Value);
            }
            finally
            {
                // Culture is per-thread state; restoring it keeps later tests on the same thread
                // unaffected.
                System.Threading.Thread.CurrentThread.CurrentCulture = saved;
            }
        }
    }
}
