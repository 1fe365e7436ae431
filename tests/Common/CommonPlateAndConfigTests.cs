/*
 * Drives the static PlateReader through sample, detector and immuno CSV layouts, and checks
 * ramp-rate lookups in the system configuration. PlateReader keeps its parsed plates and wells in
 * static lists, so each load is preceded by ClearPlateReader and the class runs in the sequential
 * collection. Without that, a leftover load would leak into the next assertion. The CSV text is
 * built in constants and written to a temporary folder before SetCSV or UpdateSampleDefinition
 * reads it.
 */
using Pelmemex.VelnoRia.Common;
using Xunit;

namespace Pelmemex.Tests.Common
{
    [Collection("Common.Sequential")]
    public class CommonPlateAndConfigTests
    {
        /// <summary>
        /// Two plates share one header block: the Plate Name, Barcode ID and Description rows carry
        /// one column per plate, and each Plate #n line opens that plate's well table.
        /// </summary>
        const string SamplePlate = "File Format,Sample Plate Format V1.0\nPlate Name,P1,P2\nBarcode ID,B1,B2\nDescription,d1,d2\nPlate Type,SBS96\n" +
            "Plate #1\nWell Location,Sample Name,Sample Concentration,Sample Type,Sample ID\nA1,S1,1,Unknown,ID1\nA2,S2,1,NTC,ID2\n" +
            "Plate #2\nWell Location,Sample Name,Sample Concentration,Sample Type,Sample ID\nA1,T1,1,Unknown,ID3\n";
        const string DetectorHead = "File Format,Detector Plate Format V1.0\nPlate Name,R1\nBarcode ID,RB1\nDescription,d\nPlate Type,SBS96\n";
        const string ImmunoPlate = "File Format,Immuno Plate Format V1.0\nPlate Name,I1\nBarcode ID,IB1\nDescription,d\nPlate Type,SBS96\n" +
            "Well Location,Name,Comment\nA1,IgG,c1\nA2,IgM,\n";

        [Fact]
        public void CommonPlateReader_ReadsSampleDetectorAndImmunoPlates()
        {
            using (var tmp = new CommonTempDir())
            {
                string sample = tmp.File("sample_plate.csv", SamplePlate);
                PlateReader.ClearPlateReader();
                PlateReader.SetCSV(sample, PlateReader.ePlateType.eSample);
                // After SetCSV the current plate is the first one, so P1 and its two wells are
                // reported.
                Assert.Equal(2, PlateReader.GetPlateCount());
                Assert.Equal("P1", PlateReader.GetPlateInfo().Name);
                Assert.Equal("SBS96", PlateReader.GetPlateInfo().PlateType);
                Assert.Equal(2, PlateReader.GetPlateWells().Count);
                Assert.Equal("ID2", PlateReader.GetPlateWells()[1].ID);
                PlateReader.ClearPlateReader();
                // Index 1 picks the second plate, so P2 and its single well T1 become current.
                PlateReader.UpdateSampleDefinition(sample, 1);
                Assert.Equal("P2", PlateReader.GetPlateInfo().Name);
                Assert.Equal("T1", Assert.Single(PlateReader.GetPlateWells()).Name);

                // A Probe Type row opens a probe section, and its wells follow the Well Location
                // header.
                string detector = tmp.File("detector_plate.csv", DetectorHead + "Probe Type,FAM-MGB\nWell Location,Assay Name,Assay Type\nA1,GAPDH,Test\nA2,ACTB,Test\n");
                PlateReader.ClearPlateReader();
                PlateReader.SetCSV(detector, PlateReader.ePlateType.eDetector);
                Assert.Equal(new[] { "FAM-MGB" }, PlateReader.GetProbeNames());
                Assert.Equal(2, PlateReader.GetProbe1Wells().Count);
                Assert.Equal("ACTB", PlateReader.GetProbe1Wells()[1].Name);
                // The parse call reads the file on its own and yields one plate holding the probe
                // type and both wells.
                var plate = Assert.Single(PlateReader.ParseDetectorPlateDefinitionFile(detector));
                Assert.Equal("FAM-MGB", plate.ProbeType);
                Assert.Equal(2, plate.ListWells.Count);

                PlateReader.ClearPlateReader();
                PlateReader.SetCSV(tmp.File("immuno_plate.csv", ImmunoPlate), PlateReader.ePlateType.eImmuno);
                Assert.Equal(2, PlateReader.GetImmunoWells().Count);
                Assert.Equal("c1", PlateReader.GetImmunoWells()[0].Comment);
                // The same immuno content saved under the name x.CSV is expected to be rejected
                // with PlateReaderException.
                Assert.Throws<PlateReaderException>(() => PlateReader.SetCSV(tmp.File("x.CSV", ImmunoPlate), PlateReader.ePlateType.eImmuno));
                PlateReader.ClearPlateReader();
            }
        }

        [Fact]
        public void CommonPlateReader_ThirdProbeWellsGoToProbe3()
        {
            using (var tmp = new CommonTempDir())
            {
                // Three Probe Type sections in file order feed probe 1, probe 2 and probe 3, one
                // well each.
                string detector = tmp.File("three.csv", DetectorHead +
                    "Probe Type,FAM\nWell Location,Assay Name,Assay Type\nA1,G1,Test\n" +
                    "Probe Type,VIC\nWell Location,Assay Name,Assay Type\nA1,G2,Test\n" +
                    "Probe Type,NED\nWell Location,Assay Name,Assay Type\nA1,G3,Test\n");
                PlateReader.ClearPlateReader();
                PlateReader.SetCSV(detector, PlateReader.ePlateType.eDetector);
                Assert.Equal("G2", Assert.Single(PlateReader.GetProbe2Wells()).Name);
                Assert.Equal("G3", Assert.Single(PlateReader.GetProbe3Wells()).Name);
                PlateReader.ClearPlateReader();
                // Clearing also empties the third probe's list.
                Assert.Empty(PlateReader.GetProbe3Wells());
            }
        }

        [Fact]
        public void CommonSystemConfiguration_LoadsShippedConfigAndRampRatesOnce()
        {
            var config = new ProtocolSystemConfiguration();
            config.LoadSystemConfiguration();
            // Loading a second time must not add the ramp rates again, so the count stays 2.
            config.LoadSystemConfiguration();
            Assert.Equal("VelnoRia", config.ModelName);
            Assert.Equal(99.9, config.TemperatureMax);
            Assert.True(config.SupportsCamera);
            Assert.Equal(2, config.RampRates.Count);
            Assert.Equal("Fast", config.GetRampRate(250).Name);
            // 900 is above the fastest rate, so the clipped lookup returns the 250 entry.
            Assert.Equal(250, config.GetClippedRampRate(900).StoredRampRate);
            Assert.True(config.IsRampRateInRange(200));
            // 200 is accepted and 300 rejected, so the allowed range ends somewhere between them.
            Assert.False(config.IsRampRateInRange(300));
        }
    }
}
