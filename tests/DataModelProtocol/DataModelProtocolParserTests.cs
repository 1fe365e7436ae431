/*
 * Drives the single process-wide protocol parser through two kinds of input and checks what it
 * reports: the segments, slices, generated scripts and timing. One input is a legacy protocol XML
 * written to a temporary folder; the other is a template model built in code. Every test takes the
 * same instance from GetSingleton, so each parse replaces what an earlier test left in it. The
 * last test checks that a new instance can be had after release. The template test also unrolls
 * the shared sample template to check how repeats and melt steps are expanded.
 */
using System.IO;
using System.Linq;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Xunit;

namespace Pelmemex.Tests.DataModelProtocol
{
    /// <summary>ProtocolParser is a process-wide singleton: its tests stay in this one class.</summary>
    public class DataModelProtocolParserTests
    {
        [Fact]
        public void LegacyProtocolXmlParsesIntoSegmentsScriptsAndTime()
        {
            string file = Path.Combine(DataModelProtocolTestSupport.NewTempDir(), "tiny.xml");
            File.WriteAllText(file, DataModelProtocolTestSupport.LegacyProtocolXml);
            // This is the same instance the other tests use; what they parsed stays in it until
            // this parse replaces it.
            ProtocolParser parser = ProtocolParser.GetSingleton();

            Assert.True(parser.ParseProtocolXMLFile(file));
            Assert.Equal("Tiny PCR", parser.ProtocolName);
            Assert.Equal(2, parser.NumOfSegments);
            // Indexes are zero-based, so this is Segment2_Slice2 of the legacy XML, the only slice
            // with Type CAPTURE_IMAGE and Image_Capture_Mode EXPERT_TIME.
            Assert.Equal(eSliceType.CAPTURE_IMAGE, parser.Segments[1].SliceArray[1].SliceType);
            Assert.Equal(eCaptureMode.EXPERT_TIME, parser.Segments[1].SliceArray[1].CaptureMode);
            Assert.Equal(31, parser.GetScriptsCount());
            Assert.Equal(175, parser.GetEstimatedProtocolTime());
            // The dump has one line per script, and the first lines are compared as exact text,
            // trailing space included, so any change in how a script or its arguments is printed
            // breaks them.
            string[] lines = parser.DumpScriptMappingList().Split('\n');
            Assert.Equal("[3004(2)]updatechiprunstatus 0 14 ", lines[0]);
            Assert.Equal("[3001(1)]setramp 10 0 ", lines[1]);
            Assert.Equal("[3000(2)]settemp 95 True ", lines[2]);
            Assert.Equal("[3002(2)]holdtemp 60 True ", lines[3]);
            Assert.Equal("[3004(2)]updatechiprunstatus 0 284 ", lines[4]);

            // a second parse replaces the script list instead of appending to it
            Assert.True(parser.ParseProtocolXMLFile(file));
            Assert.Equal(31, parser.GetScriptsCount());
        }

        [Fact]
        public void TemplateBecomesCompensatedUnrolledScriptSteps()
        {
            // A constrained model with one 30 s slice at 95 that carries a compensation ID, which
            // the parser splits into the two slices checked below.
            ProtocolModelTemplate model = new ProtocolModelTemplate();
            model.Name = "constrained";
            model.ConstrainedModel = true;
            ProtocolSegmentTemplate segment = new ProtocolSegmentTemplate();
            ProtocolSliceTemplate slice = new ProtocolSliceTemplate();
            slice.Name = "Denature";
            slice.Temperature = 95;
            slice.Duration = 30;
            slice.WaitToReachTemp = true;
            slice.CompensationID = "C95";
            segment.Slices.Add(slice);
            model.Segments.Add(segment);

            ProtocolParser parser = ProtocolParser.GetSingleton();
            Assert.True(parser.ParseNewProtocol(model, 10, 8));

            // the shipped compensation file: overshoot +2.0 for 3 s at ramp 250, then hold +0.5 at ramp 150
            Slice[] slices = parser.Segments[0].SliceArray;
            Assert.Equal(2, slices.Length);
            Assert.Equal(97.0, slices[0].Target_Temperature, 6);
            Assert.Equal(3, slices[0].Holding_Time);
            Assert.Equal(250, slices[0].Ramp_Rate);
            Assert.False(slices[0].Wait_For_Reach_Target);
            Assert.Equal(95.5, slices[1].Target_Temperature, 6);
            // The hold slice keeps what is left of the 30 s after the 3 s overshoot: 30 - 3 = 27.
            Assert.Equal(27, slices[1].Holding_Time);
            Assert.Equal(150, slices[1].Ramp_Rate);
            Assert.True(slices[1].Wait_For_Reach_Target);
            Assert.Equal(8, parser.GetScriptsCount());

            // unrolling: repeats become slices, PCR cycles are numbered, melt steps expanded
            ProtocolModelTemplate unrolled = ProtocolModelTranslator.UnrollModel(DataModelProtocolTestSupport.ReadTemplate());
            ProtocolSegmentTemplate pcr = (ProtocolSegmentTemplate)unrolled.Segments[1];
            ProtocolSegmentTemplate melt = (ProtocolSegmentTemplate)unrolled.Segments[2];
            Assert.Single(((ProtocolSegmentTemplate)unrolled.Segments[0]).Slices);
            // 3 repeats of 2 slices give 6 slices, and each pair is tagged with the cycle it
            // belongs to.
            Assert.Equal(new[] { 0, 0, 1, 1, 2, 2 }, pcr.Slices.Cast<ProtocolSliceTemplate>().Select(s => s.PCRCycleIndex));
            // 60 to 65 in steps of 1 gives six slices, with both ends included.
            Assert.Equal(new[] { 60.0, 61, 62, 63, 64, 65 }, melt.Slices.Cast<ProtocolSliceTemplate>().Select(s => s.Temperature));
        }

        [Fact]
        public void SingletonCanBeTakenAgainAfterRelease()
        {
            // Releasing drops the shared instance, so the next GetSingleton must build a new one
            // rather than return null.
            ProtocolParser.ReleaseSingleton();
            Assert.NotNull(ProtocolParser.GetSingleton());
        }
    }
}
