/*
 * Builds new chip runs from saved or loaded ones and checks the result: several saved runs
 * combined into one, a tagged run re-laid with one sample per tag, one run read as SNP and as gene
 * expression, and a gain/bias pixel correction. SaveRun writes each input run to its own folder
 * under a fresh temporary directory, saves and closes it, and returns the ChipRun.bml path.
 * CreateCombinedChipRun then reads those files. The tests read results back through the run's
 * sample and assay names, its image matrix size and its dose-meter averages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.DataModel.Protocol;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Xunit;

namespace Pelmemex.Tests.DataModelChipRun
{
    /// <summary>
    /// Tests in the DataModelChipRun collection are kept by xUnit from running in parallel with the
    /// other classes in that collection.
    /// </summary>
    [Collection("DataModelChipRun")]
    public class DataModelChipRunDeriveTests
    {
        // Runs that share their assays combine into one run holding every run's samples.
        [Fact]
        public void RunsCombineByAssays()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            // Both runs list the same two assays, so combining stacks their samples: three from
            // each gives six.
            string[] files =
            {
                SaveRun(dir, "run0", "S1,S2,S3", "GAPDH,ACTB"),
                SaveRun(dir, "run1", "S4,S5,S6", "GAPDH,ACTB"),
            };
            string error;
            // error serves only as the failure message when the combined run comes back null.
            ChipRun combined = ChipRun.CreateCombinedChipRun(files, out error);
            Assert.True(combined != null, error);
            Assert.True(combined.IsCombinedChipRun());
            Assert.Equal(new List<string> { "S1", "S2", "S3", "S4", "S5", "S6" }, combined.GetSampleNames());
            // Assay names are read per dye, and SaveRun annotates FAM-MGB only.
            Assert.Equal(new List<string> { "GAPDH", "ACTB" }, combined.GetReagentNames("FAM-MGB"));
        }

        // Four runs on a 2 x 2 lattice (two sample sets by two assay sets) combine into one
        // run of every sample against every assay.
        [Fact]
        public void RunsCombineOnA2DGrid()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            // run0 and run1 share samples but differ in assays; run0 and run2 share assays but
            // differ in samples; so the four runs fill a 2 x 2 grid.
            string[] files =
            {
                SaveRun(dir, "run0", "S1,S2,S3", "GAPDH,ACTB"),
                SaveRun(dir, "run1", "S1,S2,S3", "TP53,MYC"),
                SaveRun(dir, "run2", "S4,S5,S6", "GAPDH,ACTB"),
                SaveRun(dir, "run3", "S4,S5,S6", "TP53,MYC"),
            };
            string error;
            ChipRun combined = ChipRun.CreateCombinedChipRun(files, out error);
            Assert.True(combined != null, error);
            Assert.True(combined.IsCombinedChipRun());
            Assert.Equal(new List<string> { "S1", "S2", "S3", "S4", "S5", "S6" }, combined.GetSampleNames());
            Assert.Equal(new List<string> { "GAPDH", "ACTB", "TP53", "MYC" }, combined.GetReagentNames("FAM-MGB"));
            int columns, rows;
            // Four assays by six samples gives a matrix of 4 columns (assays) and 6 rows
            // (samples).
            combined.GetImageMatrixSize(out columns, out rows);
            Assert.Equal(4, columns);
            Assert.Equal(6, rows);
            // Positions are (column, row): row 4 is the fifth sample, S5, and column 3 is the
            // fourth assay, MYC.
            Assert.Equal("S5", combined.GetSampleName(2, 4));
            Assert.Equal("MYC", combined.GetReagentName(3, 4, "FAM-MGB"));
        }

        // A combined run combined again with one more run, on raw intensities: the description
        // lists the three original runs, and each keeps the dose-meter readings it brought (ROX 1, FAM 2).
        [Fact]
        public void CombinedRunCombinesAgainOnRawIntensities()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            string error;
            // Every input is saved with endPoint set, so each has one capture and dose-meter
            // readings; the trailing true asks for the raw-intensity combine.
            ChipRun first = ChipRun.CreateCombinedChipRun(new[]
            {
                SaveRun(dir, "run0", "S1,S2,S3", "GAPDH,ACTB", true),
                SaveRun(dir, "run1", "S1,S2,S3", "TP53,MYC", true),
            }, out error, true);
            Assert.True(first != null, error);
            // The first combination is saved in its own folder so it can go back in as a file,
            // like any other run.
            Directory.CreateDirectory(Path.Combine(dir, "combined"));
            string firstFile = Path.Combine(dir, "combined", "ChipRun.bml");
            Assert.True(ChipRun.SaveAs(first, firstFile));
            // Closed before its file is opened again as an input of the second combine.
            first.CloseFile();

            ChipRun combined = ChipRun.CreateCombinedChipRun(new[] { firstFile, SaveRun(dir, "run2", "S1,S2,S3", "TP53,MYC", true) }, out error, true);
            Assert.True(combined != null, error);
            // The description names three DEMO runs, the two inside the first combination plus
            // run2, so nesting lists the original runs rather than the combined file.
            Assert.Matches(@"runs: DEMO-\w+, DEMO-\w+, DEMO-\w+\.$", combined.Description);
            // Per dye in image order: SaveRun sets reading 1 on the ROX image and 2 on the FAM-MGB
            // image of every run, so the combined averages stay at 1 and 2.
            Assert.Equal(new[] { 1.0, 2.0 }, combined.GetCombinedChipRunAverageDoseMeterReading());
        }

        // A run whose assays carry tags (GAPDH<T1>, GAPDH<T2>) and whose samples pool one
        // sample per tag (A<T1>;B<T2>) is re-laid as a "-CMS" run of one sample per tag and one assay.
        // The camera sees the chip turned by 90 degrees, so the chip's sample rows run backwards along the image.
        [Fact]
        public void MoreSampleLayoutRelaysTaggedRun()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            // This rotation puts the chip's sample rows backwards along the image, which is why
            // the re-laid columns below read from NTC to A.
            run.CCDCamera.ImageRotationRelatedToChipDefinition = 90;
            // Sample 1 pools A on tag T1 and B on T2, and sample 2 pools C and D; the NTC sample
            // carries no tag.
            Assert.True(run.LoadSampleContainerFromCSV(DataModelChipRunSupport.SampleCsv(dir, "1,A<T1>;B<T2>,1,Unknown", "2,C<T1>;D<T2>,1,Unknown", "3,NTC,1,NTC")));
            Assert.True(run.LoadReagentContainerFromCSV(DataModelChipRunSupport.DetectorCsv(dir, "FAM-MGB", "1,GAPDH<T1>,Test", "2,GAPDH<T2>,Test")));
            int numTags = 0;
            int[] layout = null;
            string[] assayTags = null, tags = null;
            // Two tags are found, with one layout entry per tag (both 0), and both the tag list on
            // the assays and the one on the samples read T1, T2.
            Assert.True(run.GetMoreSampleLayout(ref numTags, ref layout, ref assayTags, ref tags));
            Assert.Equal(2, numTags);
            Assert.Equal(new[] { 0, 0 }, layout);
            Assert.Equal(new[] { "T1", "T2" }, assayTags);
            Assert.Equal(new[] { "T1", "T2" }, tags);

            // The run is saved, copied through its file and closed; the copy is re-laid with the
            // original passed in, and only the copy reports being converted.
            Assert.True(ChipRun.SaveAs(run, Path.Combine(dir, "ChipRun.bml")));
            ChipRun copy = ChipRun.CopyByFile(run);
            run.CloseFile();
            Assert.True(copy.FormatMoreSampleAndReagentContainer(numTags, layout, tags, run));
            Assert.True(copy.IsConvertedMoreSampleChipRun());
            Assert.False(run.IsConvertedMoreSampleChipRun());
            int columns, rows;
            // Three samples times two tags give six single-sample columns, and the two tagged
            // GAPDH assays collapse into one row.
            copy.GetImageMatrixSize(out columns, out rows);
            Assert.Equal(6, columns);
            Assert.Equal(1, rows);
            string[] names = { "NTC", "NTC", "D", "C", "B", "A" };
            for (int x = 0; x < columns; x++)
            {
                Assert.Equal(names[x], copy.GetSampleName(x, 0));
            }
            // The NTC sample keeps its NTC type in its new column.
            Assert.Equal("NTC", copy.GetSampleTypeName(0, 0));
            // GAPDH<T1> and GAPDH<T2> both become plain GAPDH, checked here at the last column.
            Assert.Equal("GAPDH", copy.GetReagentName(5, 0, "FAM-MGB"));
        }

        // An SNP run read as gene expression names each allele's detector after its assay;
        // the way back drops the run's analysis parameters.
        [Fact]
        public void SnpAndGeneExpressionConversions()
        {
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.SNP, "FAM-MGB", "VIC-MGB");
            GenoTypeAppData appData = new GenoTypeAppData();
            appData.LabelSetup = new GenoTypeLabelingSetup("FAM-MGB", "VIC-MGB");
            run.ApplicationData = appData;
            CSVReaderWriter csv = new CSVReaderWriter();
            // A genotyping plate: assay rs1 at inlet 1 with only allele X (A), and rs2 at inlet 2
            // with alleles C and T.
            Assert.True(csv.ReadFile(DataModelChipRunSupport.WriteFile(DataModelChipRunSupport.NewTempDir(), "gt.csv",
                "File Format,GenoType Format V1.0\nAssay Plate Name,GP\nBarcode ID,GPB\nDescription,d\nPlate Type,Inlets\n\n" +
                "Well Location,Assay Name,Allele X Name,Allele Y Name\n1,rs1,A,\n2,rs2,C,T\n")));
            Assert.True(run.ImportGenoTypingAssayPlateFromCSVReader(csv));

            // FAM-MGB's detector becomes "assay : allele X" and VIC-MGB's "assay : allele Y"; rs1
            // has no Y allele, so its VIC-MGB name is the bare assay. rs2 sits at (1, 2).
            run.ConvertSNPToGeneExpression();
            Assert.Equal("rs1 : A", run.GetReagentName(0, 0, "FAM-MGB"));
            Assert.Equal("rs1", run.GetReagentName(0, 0, "VIC-MGB"));
            Assert.Equal("rs2 : T", run.GetReagentName(1, 2, "VIC-MGB"));

            // A ComponentQuantity parameter is set only so the test can see the way back remove
            // it.
            ParameterCollection parameters = new ParameterCollection();
            parameters.Add(new Parameter(BaseParameters.ComponentQuantity.ToString()));
            run.Params = parameters;
            run.ConvertGeneExpressionToSNP();
            Assert.Null(run.Params[BaseParameters.ComponentQuantity]);
        }

        // Gain/bias correction of a 16-bit image: a pixel below the bias becomes 0, one that the
        // gain lifts past the 16-bit range becomes 65535.
        [Fact]
        public void GainBiasCorrectionKeepsPixelsInRange()
        {
            // Bias 10, gain 0.5. Pixel 5 is below the bias and clamps to 0. Pixel 65535, less the
            // bias and scaled by the gain, goes past 65535 and clamps to 65535.
            CorrectedImage image = new CorrectedImage(new ushort[] { 5, 65535 }, 10, 0.5);
            Assert.True(image.Correct());
            Assert.Equal(new ushort[] { 0, 65535 }, (ushort[])image.PixelData);
        }

        /// <summary>
        /// Subclass that reaches ImageBase's protected size, amplifier parameters and
        /// PerformGainBiasCorrection.
        /// </summary>
        private class CorrectedImage : ImageBase
        {
            public CorrectedImage(ushort[] pixels, double bias, double gain)
            {
                // One row, as wide as the pixel array.
                m_size = new System.Drawing.Size(pixels.Length, 1);
                // Amplifier 0's offset holds the bias and its gain holds the gain.
                m_AmplifierParamsArray[0].dOffset = bias;
                m_AmplifierParamsArray[0].dGain = gain;
                PixelData = pixels;
            }

            public bool Correct()
            {
                return PerformGainBiasCorrection();
            }
        }

        // A saved, annotated gene-expression run with one cycle of images in <dir>/<name>/ChipRun.bml.
        // endPoint: a one-capture protocol, and dose-meter readings 1, 2, ... over the images.
        private static string SaveRun(string dir, string name, string samples, string assays, bool endPoint = false)
        {
            string runDir = Path.Combine(dir, name);
            Directory.CreateDirectory(runDir);
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            run.SystemID = "SYS1";
            // Only the first three samples and the first two assays are used, so callers must pass
            // at least that many comma-separated names.
            string[] s = samples.Split(',');
            string[] a = assays.Split(',');
            Assert.True(run.LoadSampleContainerFromCSV(DataModelChipRunSupport.SampleCsv(runDir, "1," + s[0] + ",1,Unknown", "2," + s[1] + ",1,Unknown", "3," + s[2] + ",1,Unknown")));
            Assert.True(run.LoadReagentContainerFromCSV(DataModelChipRunSupport.DetectorCsv(runDir, "FAM-MGB", "1," + a[0] + ",Test", "2," + a[1] + ",Test")));
            // One cycle gives two images: ROX at index 0, then FAM-MGB at index 1.
            DataModelChipRunSupport.AddImages(run, 1);
            if (endPoint)
            {
                // One segment holding a single expert-time capture slice makes the one-capture
                // protocol.
                ProtocolSliceTemplate capture = new ProtocolSliceTemplate();
                capture.ImageCaptureMode = eCaptureMode.EXPERT_TIME;
                ProtocolSegmentTemplate segment = new ProtocolSegmentTemplate();
                segment.Slices.Add(capture);
                run.ModelProtocol = new ProtocolModelTemplate();
                run.ModelProtocol.Segments.Add(segment);
                // Readings follow image order: 1 on ROX and 2 on FAM-MGB for the single cycle.
                for (int i = 0; i < run.iNumOfImageData; i++)
                {
                    ((BMImage)run.ImageDataArrayList[i]).DoseMeterReading = i + 1;
                }
            }
            string file = Path.Combine(runDir, "ChipRun.bml");
            // Saved and closed so the combine tests read the run only from its file.
            Assert.True(ChipRun.SaveAs(run, file));
            run.CloseFile();
            return file;
        }
    }
}
