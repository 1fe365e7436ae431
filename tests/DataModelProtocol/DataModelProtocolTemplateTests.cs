/*
 * Exercises the protocol template model on the shared sample template. It covers reading, saving
 * and copying the template, classifying it as real-time PCR with a melt, counting image sets,
 * estimating run time, editing segments and slices, and checking ramp rates against the system
 * configuration. It also reads the factory template library and a hand-written library file. It
 * splits a run's image list into its PCR and melt parts using the template, and round-trips a
 * workload through JSON and XML. Each test that writes files uses its own temporary folder.
 */
using System;
using System.Collections;
using System.IO;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Xunit;

namespace Pelmemex.Tests.DataModelProtocol
{
    public class DataModelProtocolTemplateTests
    {
        [Fact]
        public void TemplateLoadsSavesCopiesAndClassifies()
        {
            string file = Path.Combine(DataModelProtocolTestSupport.NewTempDir(), "template.xml");
            File.WriteAllText(file, DataModelProtocolTestSupport.TemplateXml);
            ProtocolModelTemplate read = ProtocolModelTemplate.ReadFromFile(file);
            // Saving over the file just read, then reading it again, checks that the written form
            // reads back; the copy constructor is then applied to that second read.
            Assert.True(read.SaveToFile(file));
            ProtocolModelTemplate model = new ProtocolModelTemplate(ProtocolModelTemplate.ReadFromFile(file));

            Assert.Equal("Tiny qPCR + melt", model.Name);
            Assert.Equal(3, model.Segments.Count);
            Assert.True(model.IsMeltingProtocol());
            Assert.True(model.IsForRealTimeQPCR());
            Assert.True(model.IsValidPCRAndMCAProtocol());
            Assert.False(model.IsEndPointRead());
            double max = 0, min = 0, inc = 0;
            Assert.True(model.GetMeltingTemperatureRange(ref max, ref min, ref inc));
            // The melt slice runs from 60 to its end slice at 65 in steps of 1.
            Assert.Equal(new[] { 65.0, 60, 1 }, new[] { max, min, inc });
            // 3 PCR cycles with one capture each, plus 6 melt steps from 60 to 65, give 3 + 6 = 9.
            Assert.Equal(9, model.GetNumberOfImageSets());
            Assert.Equal(276.0, model.GetEstimatedProtocolTime(), 6);
            // from the last PCR cycle's anneal on: that slice (20 s + 10 s capture) and the melt (3 s + 10 s)
            Assert.Equal(43.0, model.GetEstimatedProtocolTime(1, 2, 1), 6);
            // 2 PCR cycles left at 40 s, then the melt after the anneal: 13 s
            Assert.Equal(93.0, model.GetEstimatedProtocolRemainingTime(1, TimeSpan.FromSeconds(40)), 6);
        }

        [Fact]
        public void TemplateEditsAndRampRatesAgainstTheSystemConfiguration()
        {
            ProtocolModelTemplate model = DataModelProtocolTestSupport.ReadTemplate();
            ProtocolSegmentTemplate pcr = (ProtocolSegmentTemplate)model.Segments[1];
            // The new segment goes right after the PCR segment, at index 2, and its first slice
            // takes the given name followed by 1.
            Assert.True(model.AddSegment(pcr, ProtocolModelTemplate.AddSegmentType.After, "Extension"));
            ProtocolSegmentTemplate added = (ProtocolSegmentTemplate)model.Segments[2];
            Assert.Equal("Extension1", ((ProtocolSliceTemplate)added.Slices[0]).Name);
            // A segment will not give up its last slice; the call is expected to throw a plain
            // Exception, which is the exact type Assert.Throws requires.
            Assert.Throws<Exception>(() => added.DeleteSlice((ProtocolSliceTemplate)added.Slices[0]));
            Assert.True(model.DeleteSegment(added));
            // Deleting through the model removes Denature and leaves Anneal as the only PCR slice.
            Assert.True(model.DeleteSlice((ProtocolSliceTemplate)pcr.Slices[0]));
            Assert.Equal(3, model.Segments.Count);
            Assert.Single(pcr.Slices);

            ProtocolSliceTemplate anneal = (ProtocolSliceTemplate)pcr.Slices[0];
            float rate = 0;
            Assert.True(model.CalculateRampRate(anneal, ref rate));
            // The stored rate of 10 matches the template's RampRate1 entry, whose slope is 2.5.
            Assert.Equal(2.5f, rate);

            // the shipped ramp-rate file stores 150 (Slow) to 250 (Fast): a stored rate of 10 lies below it
            Assert.NotNull(model.SystemConfiguration);
            Assert.False(model.AllRampRatesInRange());
            // Clipping lifts the rate of 10 up to the lowest allowed rate, 150, which the
            // configuration names Slow.
            model.ClipRampRatesToRange();
            Assert.True(model.AllRampRatesInRange());
            Assert.Equal(150, anneal.RampRate);
            Assert.Equal("Slow", model.ProtocolRampRateType);
        }

        [Fact]
        public void FactoryModelLibraryReads()
        {
            ProtocolModelTemplates library = new ProtocolModelTemplates();
            // Called without arguments, the library reads its default model file; the counts and
            // values below are those of that shipped file, not derived here.
            Assert.True(library.ReadProtocolModelFile());

            Assert.Equal(2, library.arModels.Count);
            Assert.Equal(2.5, library.arDefaultRampRates[1].Slope);
            Assert.Equal(99.0, library.rangeTemps.dMaxTemperature);
            ProtocolModelTemplate qpcr = (ProtocolModelTemplate)library.arModels[0];
            ProtocolModelTemplate melt = (ProtocolModelTemplate)library.arModels[1];
            Assert.Equal("qPCR", qpcr.Name);
            Assert.True(qpcr.IsForRealTimeQPCR());
            Assert.Equal(40, qpcr.GetNumberOfImageSets());
            Assert.Equal(2, qpcr.RampRates.Length);
            Assert.True(qpcr.AllRampRatesInRange()); // the library fits the shipped system configuration
            Assert.Equal(ProtocolModelTemplate.ProtocolTypeEnum.MeltingCurve, melt.ProtocolType);
            Assert.Equal(71, melt.GetNumberOfImageSets());
        }

        [Fact]
        public void ModelLibraryWithoutDefaultRampRatesStillReads()
        {
            string file = Path.Combine(DataModelProtocolTestSupport.NewTempDir(), "models.xml");
            File.WriteAllText(file,
@"<ThermoProtocolModel_XML><Models NumOfModels=""1"">
  <Model1 ModelName=""Hold"" bConstrainedModel=""false"" bNeedCompensation=""false"" NumberOfSegments=""1"">
    <Segment1 Name=""Hold"" nRepeat=""1"" nRepeatLower=""1"" nRepeatUpper=""1"" nNumberOfSlices=""1"">
      <Slice1 Name=""Hold"" dTemperature=""60"" bWaitToReachTargetTemperature=""true"" dUpperTemperature=""99"" dLowerTemperature=""4""
              nDuration=""30"" nUpperDuration=""100"" nLowerDuration=""1"" nRampRate=""10""/>
    </Segment1>
  </Model1>
</Models></ThermoProtocolModel_XML>");
            ProtocolModelTemplates library = new ProtocolModelTemplates();

            // The element name is given explicitly, and the file holds only the Models element,
            // with no default ramp rates or temperature range.
            Assert.True(library.ReadProtocolModelFile(file, "Models"));
            Assert.Equal("Hold", ((ProtocolModelTemplate)library.arModels[0]).Name);
        }

        [Fact]
        public void RunImagesSplitIntoPcrAndMeltParts()
        {
            ChipRun run = new ChipRun();
            run.CreateProbeTypes(new[] { "FAM" });
            run.ModelProtocol = DataModelProtocolTestSupport.ReadTemplate();
            run.ImageDataArrayList = new ArrayList();
            for (int i = 0; i < 18; i++)
            {
                // The 18 images are 9 shots of two images each: indexes 0 to 5 for the 3 PCR shots
                // and 6 to 17 for the 6 melt shots.
                run.ImageDataArrayList.Add("image" + i); // (3 PCR + 6 melt shots) x (1 probe + reference)
            }

            ProtocolSegmentExtractor extractor = new ProtocolSegmentExtractor();
            extractor.ExtractProtocolSegments(run);

            ProtocolSegmentExtractor.ExtractedProtocolSegment pcr = extractor.segments[0];
            ProtocolSegmentExtractor.ExtractedProtocolSegment melt = extractor.segments[1];
            // Shot indexes count images, so the PCR part spans images 0 to 5 for 3 shots, one per
            // repeat of the 3-cycle segment.
            Assert.Equal(new[] { 0, 5, 3, 3 }, new[] { pcr.FirstShotIndex, pcr.LastShotIndex, pcr.ShotCount, pcr.Repeats });
            Assert.Equal(new[] { 6, 17, 6 }, new[] { melt.FirstShotIndex, melt.LastShotIndex, melt.ShotCount });
            // The melt part starts right after the PCR images, so its first image is image6.
            Assert.Equal("image6", melt.ImageList[0]);
            Assert.True(melt.IsMeltingCurve);
            Assert.True(ProtocolSegmentExtractor.ContainsValidPCRMCAProtocol(run));
        }

        [Fact]
        public void WorkloadGoesToAndFromJsonAndXml()
        {
            ProtocolWorkload workload = ProtocolWorkload.FromJson(
                "{\"WorkloadVersion\":1,\"PresetID\":\"00000000-0000-0000-0000-000000000001\",\"Name\":\"t\",\"ProbeTypes\":[\"FAM\"]," +
                "\"ThermalProtocolFiles\":[{\"FileName\":\"p.xml\",\"ReadOnly\":true,\"Key\":\"k\"}]," +
                "\"Reports\":[{\"ReportName\":\"r\",\"OpenFile\":\"o\",\"Commands\":[\"c\"]}]}");
            Assert.Equal("p.xml", workload.ThermalProtocolFiles[0].FileName);
            Assert.Equal("c", workload.Reports[0].Commands[0]);
            // Serialising the parsed workload and parsing that JSON again checks that the preset
            // ID survives the round trip.
            ProtocolWorkload fromJson = ProtocolWorkload.FromJson(workload.ToJson());
            Assert.Equal(new Guid("00000000-0000-0000-0000-000000000001"), fromJson.PresetID);

            string file = Path.Combine(DataModelProtocolTestSupport.NewTempDir(), "workload.xml");
            // The writer is disposed before ReadFromFile, so its buffered output reaches the file
            // first.
            using (StreamWriter sw = new StreamWriter(file))
            {
                fromJson.SaveToFileStream(sw);
            }
            ProtocolWorkload fromXml = ProtocolWorkload.ReadFromFile(file);

            Assert.Equal("t", fromXml.Name);
            Assert.Equal("FAM", fromXml.ProbeTypes[0]);
            Assert.Equal("k", fromXml.ThermalProtocolFiles[0].Key);
            Assert.Equal("r", fromXml.Reports[0].ReportName);
        }
    }
}
