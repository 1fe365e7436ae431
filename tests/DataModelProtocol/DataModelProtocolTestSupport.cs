/*
 * Supplies the shared inputs for the protocol tests. NewTempDir gives a new temporary folder on
 * each call. LegacyProtocolXml holds a one-slice hold and a three-cycle, two-slice segment, and
 * TemplateXml is an XML-serialised template with a hot start, three PCR cycles and a melt.
 * ReadTemplate parses that template from memory on every call, so each test gets its own object
 * and can edit it freely. Expected numbers in the test classes, such as segment counts, image sets
 * and unrolled temperatures, come from these two strings, so editing them changes those
 * expectations.
 */
using System;
using System.IO;
using System.Text;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

namespace Pelmemex.Tests.DataModelProtocol
{
    /// <summary>Hand-made inputs and a fresh temporary folder per test.</summary>
    internal static class DataModelProtocolTestSupport
    {
        public static string NewTempDir()
        {
            // The N format gives 32 hex digits without hyphens, so each call creates a new folder;
            // nothing here deletes it.
            string dir = Path.Combine(Path.GetTempPath(), "dmprotocol-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Each segment and each slice is its own flat element, named by position as Segment{n} and
        /// Segment{n}_Slice{m}, with the counts given as attributes on the parent entries.
        /// </summary>
        public const string LegacyProtocolXml =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<Protocol_XML>
  <Info Doc_Name=""tiny"" Version=""1.0""/>
  <Run_Protocol Name=""Tiny PCR"" Number_Of_Segments=""2""/>
  <Segment1 Number_Of_Repeats=""1"" Number_Of_Slices=""1""/>
  <Segment1_Slice1 Type=""HOLD_TARGET"" Holding_Time=""60"" Wait_For_Reach_Target=""true""
                   Target_Temperature=""95.0"" Slope_For_Target_Temperature=""10"" Image_Capture_Mode=""NONE""/>
  <Segment2 Number_Of_Repeats=""3"" Number_Of_Slices=""2""/>
  <Segment2_Slice1 Type=""HOLD_TARGET"" Holding_Time=""5"" Target_Temperature=""95""
                   Slope_For_Target_Temperature=""10"" Image_Capture_Mode=""NONE""/>
  <Segment2_Slice2 Type=""CAPTURE_IMAGE"" Holding_Time=""20"" Wait_For_Reach_Target=""false"" Target_Temperature=""60""
                   Slope_For_Target_Temperature=""10"" Image_Capture_Mode=""EXPERT_TIME""/>
</Protocol_XML>";

        /// <summary>Hot start, 3 PCR cycles with a capture at the end of the anneal, a melt from 60 to 65 by 1.</summary>
        public const string TemplateXml =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<ProtocolModelTemplate xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:xsd=""http://www.w3.org/2001/XMLSchema"">
  <Name>Tiny qPCR + melt</Name><ProtocolType>PCR</ProtocolType>
  <ConstrainedModel>false</ConstrainedModel><ModelNeedsCompensation>false</ModelNeedsCompensation>
  <Segments>
    <ProtocolSegmentTemplate><Name>Hot Start</Name><Repeat>1</Repeat><SegmentType>HotStart</SegmentType>
      <Slices><ProtocolSliceTemplate><Name>Hot Start1</Name><Temperature>95</Temperature><WaitToReachTemp>true</WaitToReachTemp>
        <Duration>60</Duration><RampRate>10</RampRate></ProtocolSliceTemplate></Slices>
    </ProtocolSegmentTemplate>
    <ProtocolSegmentTemplate><Name>PCR</Name><Repeat>3</Repeat><PCRCycle>true</PCRCycle><SegmentType>PCR</SegmentType>
      <Slices>
        <ProtocolSliceTemplate><Name>Denature</Name><Temperature>95</Temperature><Duration>5</Duration><RampRate>10</RampRate></ProtocolSliceTemplate>
        <ProtocolSliceTemplate><Name>Anneal</Name><Temperature>60</Temperature><Duration>20</Duration><RampRate>10</RampRate>
          <CaptureImage>true</CaptureImage><CaptureImageType>EndOfSlice</CaptureImageType><ImageCaptureMode>EXPERT_TIME</ImageCaptureMode></ProtocolSliceTemplate>
      </Slices>
    </ProtocolSegmentTemplate>
    <ProtocolSegmentTemplate><Name>Melt</Name><Repeat>1</Repeat><SegmentType>MeltingCurve</SegmentType>
      <Slices><ProtocolSliceTemplate><Name>Melt1</Name><Temperature>60</Temperature><Duration>3</Duration><RampRate>10</RampRate>
        <CaptureImage>true</CaptureImage><ImageCaptureMode>EXPERT_TIME</ImageCaptureMode><TemperatureIncrement>1</TemperatureIncrement>
        <TempIncrementEndSlice><Name>MeltEnd</Name><Temperature>65</Temperature><Duration>3</Duration></TempIncrementEndSlice>
      </ProtocolSliceTemplate></Slices>
    </ProtocolSegmentTemplate>
  </Segments>
  <RampRates><ProtocolModelRampRate><Name>RampRate1</Name><Rate>10</Rate><Slope>2.5</Slope></ProtocolModelRampRate></RampRates>
</ProtocolModelTemplate>";

        public static ProtocolModelTemplate ReadTemplate()
        {
            // A new stream on each call gives a new template object; the stream is disposed only
            // after ReadFromStream has returned.
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(TemplateXml)))
            {
                return ProtocolModelTemplate.ReadFromStream(ms);
            }
        }
    }
}
