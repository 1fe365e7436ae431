/*
 * These tests build ChipRun objects through DataModelChipRunSupport, either bare for an
 * application and probe types or annotated from sample and detector CSV files in a temp folder,
 * and then check annotation lookups, plate CSV import and export, SOAP-saved containers, dispense
 * mappings and the combining of saved runs. Loads that fail are expected to throw
 * PlateReaderException, and several tests then use Assert.Same to show that the run still holds
 * the very container objects it had before. The private helpers at the end build dispense
 * recordings and wells and serialize containers to files for the load tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Soap;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Xunit;

namespace Pelmemex.Tests.DataModelChipRun
{
    /// <summary>
    /// xUnit does not run test classes of one collection in parallel, which matters because the
    /// chip definitions and registry settings these tests touch are shared by the process.
    /// </summary>
    [Collection("DataModelChipRun")]
    public class DataModelChipRunAnnotationTests
    {
        // Sample and assay annotations per chamber (x = assay column, y = sample row) and per inlet.
        [Fact]
        public void AnnotationsPerChamberAndInlet()
        {
            // The two-argument lookups take 0-based chamber coordinates, while the one-argument
            // ones take a 1-based inlet: row 1 is the second sample, "S2", and inlet 3 is the
            // third, "NTC1".
            ChipRun run = DataModelChipRunSupport.NewAnnotatedRun(DataModelChipRunSupport.NewTempDir());
            Assert.Equal("S2", run.GetSampleName(1, 1));
            Assert.Equal("NTC1", run.GetSampleName(3));
            Assert.Equal("ID2", run.GetSampleID(0, 1));
            Assert.Equal("NTC", run.GetSampleTypeName(1, 2));
            Assert.Equal("Unknown", run.GetSampleTypeName(1));
            Assert.Equal(2.0, run.GetSampleRelativeConc(1, 1));
            // Column 0 is the first assay inlet, GAPDH, whatever the sample row; column 1 with row
            // 0 gives the second, ACTB.
            Assert.Equal("GAPDH", run.GetReagentName(0, 2, "FAM-MGB"));
            Assert.Equal("ACTB", run.GetReagentName(1, 0, "FAM-MGB"));
            // The names come back in assay inlet order.
            Assert.Equal(new List<string> { "GAPDH", "ACTB" }, run.GetReagentNames("FAM-MGB"));
            Assert.Equal("Test", run.GetReagentTypeName(1, 1, "FAM-MGB"));
            // Index 1 is written as 02: with 3 sample inlets the number takes two digits and gets
            // the R prefix, and assays take C.
            Assert.Equal("R02", run.GetSampleChipIndexName(1, true));
            Assert.Equal("C02", run.GetReagentChipIndexName(1, true));
            Assert.Equal("FAM-MGB", run.GetProbeTypeDyeName("FAM-MGB"));
        }

        // The run's standards are listed once per name and concentration, over its sample chambers.
        [Fact]
        public void StandardNamesAndConcentrationsListedOnce()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            // Rows read as inlet, name, concentration and type; inlets 1 and 3 repeat StdA at 10.
            Assert.True(run.LoadSampleContainerFromCSV(DataModelChipRunSupport.SampleCsv(dir, "1,StdA,10,Standard", "2,StdB,1,Standard", "3,StdA,10,Standard")));
            List<string> names;
            List<double> concentrations;
            // Three standard rows with one repeated pair give a count of 2, and both lists keep
            // the first-seen order, StdA before StdB.
            Assert.Equal(2, run.GetStandardSampleNamesAndConcentrations(out names, out concentrations));
            Assert.Equal(new List<string> { "StdA", "StdB" }, names);
            Assert.Equal(new List<double> { 10, 1 }, concentrations);
        }

        // Sample concentrations are compared over the defined wells; an empty well is skipped.
        [Fact]
        public void MultipleSampleConcentrationsSkipEmptyWells()
        {
            ChipRun run = DataModelChipRunSupport.NewAnnotatedRun(DataModelChipRunSupport.NewTempDir());
            // The annotated run holds more than one concentration, such as 2.0 at sample row 1.
            Assert.True(run.ContainMultipleSampleConcentration());
            run.sampleContainer.SampleArray[0] = null;
            // With the first well emptied, wells 1 and 2 still differ, so the answer stays true.
            Assert.True(run.ContainMultipleSampleConcentration());
            run.sampleContainer.SampleArray[1] = null;
            // Only the third well is left defined, and one concentration cannot differ from
            // another.
            Assert.False(run.ContainMultipleSampleConcentration());
        }

        // The chip-index name of an assay takes its width from the assay inlets, not the sample inlets.
        [Fact]
        public void AssayIndexNameWidthFollowsAssayInlets()
        {
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            // 192 sample wells need three digits, so the sample name widens to R002, while the 2
            // assay inlets keep C02.
            run.chipDefinition.sampleContainer.iNumberOfWells = 192;
            Assert.Equal("R002", run.GetSampleChipIndexName(1, true));
            Assert.Equal("C02", run.GetReagentChipIndexName(1, true));
        }

        // Replicates of an assay are found without first building the assay lookup.
        [Fact]
        public void AssayReplicatesFoundOnAFreshRun()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            Assert.True(run.LoadReagentContainerFromCSV(DataModelChipRunSupport.DetectorCsv(dir, "FAM-MGB", "1,GAPDH,Test", "2,GAPDH,Test")));
            List<Point> replicates = new List<Point>();
            // Both assay inlets hold GAPDH, so for chamber (0,1) the list gets the same sample row
            // 1 in each assay column, (0,1) and (1,1); the call fills the list passed in.
            run.GetRegentReplicateImageIndexes(0, 1, "FAM-MGB", replicates);
            Assert.Equal(new List<Point> { new Point(0, 1), new Point(1, 1) }, replicates);
        }

        // Plate annotations as CSV: sample and detector plates in, the digital-array plate out and in.
        [Fact]
        public void PlatesImportAndExportAsCsv()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewAnnotatedRun(dir);
            Assert.Equal("SP", run.sampleContainer.Name);
            Assert.Equal(eContainerType.FICC, run.sampleContainer.ContainerType);
            Assert.True(run.sampleContainer.IsContentDefined());
            Assert.True(run.reagentContainer.IsContentDefined());
            Assert.Equal("APB", run.reagentContainer.Barcode);

            CSVReaderWriter writer = new CSVReaderWriter();
            // The writer only collects the rows; nothing reaches the disk until WriteFile.
            Assert.True(run.ExportDAPlateToCSVWriter(writer, true, true));
            string file = Path.Combine(dir, "da.csv");
            Assert.True(writer.WriteFile(file));
            Assert.Contains("Digital Array Format V1.0", File.ReadAllText(file));

            ChipRun other = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            CSVReaderWriter reader = new CSVReaderWriter();
            Assert.True(reader.ReadFile(file));
            // Importing into a fresh run shows that the exported file carries the plate name and
            // both sides' annotations back.
            other.ImportDAPlateFromCSVReader(reader, true, true);
            Assert.Equal("SP", other.sampleContainer.Name);
            Assert.Equal("NTC1", other.GetSampleName(3));
            Assert.Equal("NTC", other.GetSampleTypeName(3));
            Assert.Equal("ACTB", other.GetReagentName(1, 0, "FAM-MGB"));

            // a detector plate for a probe type the run does not have is refused
            Assert.Throws<PlateReaderException>(() =>
                run.LoadReagentContainerFromCSV(DataModelChipRunSupport.DetectorCsv(dir, "VIC-MGB", "1,X,Test", "2,Y,Test")));

            // an immuno plate over the sample inlets
            Assert.True(other.LoadImmunoSampleContainerFromCSV(DataModelChipRunSupport.WriteFile(dir, "immuno.csv",
                "File Format,Immuno Format V1.0\nPlate Name,IP\nBarcode ID,IPB\nDescription,d\nPlate Type,Inlets\n\n" +
                "Well Location,Name,Comment\n1,Serum A,c1\n2,Serum B,c2\n3,Buffer,c3\n")));
            Assert.Equal("IP", other.ImmunoRowsContainer.Name);
            // The row name follows the sample row alone: row 1 is inlet 2, "Serum B", and row 2 is
            // inlet 3, "Buffer".
            Assert.Equal("Serum B", other.GetImmunoRowName(0, 1));
            Assert.Equal("Buffer", other.GetImmunoRowName(1, 2));
        }

        // A sample or detector plate CSV with a well off the chip is refused and the run keeps
        // the plates it had.
        [Fact]
        public void PlateCsvWithBadWellKeepsThePlates()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewAnnotatedRun(dir);
            SampleContainer samples = run.sampleContainer;
            ReagentContainer assays = run.reagentContainer;

            // The demo chip has 3 sample inlets, so inlet 4 is off the chip.
            Assert.Throws<PlateReaderException>(() =>
                run.LoadSampleContainerFromCSV(DataModelChipRunSupport.SampleCsv(dir, "1,X1,1,Unknown", "4,X4,1,Unknown")));
            // Assert.Same shows the container object itself was not replaced, not just that its
            // content looks the same.
            Assert.Same(samples, run.sampleContainer);
            Assert.Equal("S1", run.GetSampleName(1));
            Assert.Throws<PlateReaderException>(() =>
                run.LoadReagentContainerFromCSV(DataModelChipRunSupport.DetectorCsv(dir, "FAM-MGB", "1,TP53,Test", "3,MYC,Test")));
            Assert.Same(assays, run.reagentContainer);
            Assert.Equal("GAPDH", run.GetReagentName(0, 0, "FAM-MGB"));
        }

        // An immuno plate CSV with a well off the chip is refused and the run keeps the
        // immuno plates it had.
        [Fact]
        public void ImmunoCsvWithBadWellKeepsThePlates()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            // One header serves both sides; the rows after it give inlet, name and comment.
            string head = "File Format,Immuno Format V1.0\nPlate Name,IP\nBarcode ID,IPB\nDescription,d\nPlate Type,Inlets\n\nWell Location,Name,Comment\n";
            Assert.True(run.LoadImmunoSampleContainerFromCSV(DataModelChipRunSupport.WriteFile(dir, "is.csv", head + "1,Serum A,c1\n")));
            Assert.True(run.LoadImmunoReagentContainerFromCSV(DataModelChipRunSupport.WriteFile(dir, "ia.csv", head + "1,Anti-A,c1\n")));
            ImmunoRowsContainer rows = run.ImmunoRowsContainer;
            ImmunoColumnsContainer columns = run.ImmunoColumnsContainer;

            // Inlet 4 is past both the 3 sample inlets and the 2 assay inlets, so one file is bad
            // for either load.
            string bad = DataModelChipRunSupport.WriteFile(dir, "bad.csv", head + "1,X,c\n4,Y,c\n");
            Assert.Throws<PlateReaderException>(() => run.LoadImmunoSampleContainerFromCSV(bad));
            Assert.Same(rows, run.ImmunoRowsContainer);
            Assert.Throws<PlateReaderException>(() => run.LoadImmunoReagentContainerFromCSV(bad));
            Assert.Same(columns, run.ImmunoColumnsContainer);
        }

        // The genotyping assay plate, one assay and its two allele names per assay inlet;
        // a plate without the first allele's column is refused.
        [Fact]
        public void GenotypingAssayPlateImported()
        {
            // A genotyping run with two probe types, one for each allele.
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.SNP, "FAM-MGB", "VIC-MGB");
            GenoTypeAppData appData = new GenoTypeAppData();
            // The label setup pairs FAM-MGB and VIC-MGB in that order.
            appData.LabelSetup = new GenoTypeLabelingSetup("FAM-MGB", "VIC-MGB");
            run.ApplicationData = appData;
            string dir = DataModelChipRunSupport.NewTempDir();
            string head = "File Format,GenoType Format V1.0\nAssay Plate Name,GP\nBarcode ID,GPB\nDescription,d\nPlate Type,Inlets\n\n";

            CSVReaderWriter csv = new CSVReaderWriter();
            Assert.True(csv.ReadFile(DataModelChipRunSupport.WriteFile(dir, "gt.csv", head +
                "Well Location,Assay Name,Allele X Name,Allele Y Name\n1,rs1,A,G\n2,rs2,C,T\n")));
            Assert.True(run.ImportGenoTypingAssayPlateFromCSVReader(csv));
            Assert.Equal("GP", run.reagentContainer.Name);
            // rs2 sits at assay inlet 2, so column 1 finds it, whatever the sample row.
            Assert.Equal("rs2", run.GetReagentMixName(1, 0));
            // Allele X comes out under the first probe type of the label setup, FAM-MGB, and
            // allele Y under VIC-MGB.
            Assert.Equal("C", run.GetReagentName(1, 2, "FAM-MGB"));
            Assert.Equal("T", run.GetReagentName(1, 2, "VIC-MGB"));

            CSVReaderWriter partial = new CSVReaderWriter();
            Assert.True(partial.ReadFile(DataModelChipRunSupport.WriteFile(dir, "gt2.csv", head +
                "Well Location,Assay Name,Allele Y Name,Comment\n1,rs1,G,c\n2,rs2,T,c\n")));
            // The refused import leaves the plate loaded before, so rs2 is still found.
            Assert.Throws<PlateReaderException>(() => run.ImportGenoTypingAssayPlateFromCSVReader(partial));
            Assert.Equal("rs2", run.GetReagentMixName(1, 0));
        }

        // Load saved sample and reagent containers into a run, with the compatibility checks.
        [Fact]
        public void SavedContainersLoadIntoARun()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun source = DataModelChipRunSupport.NewAnnotatedRun(dir);
            // Save writes the SOAP form that LoadSampleContainer and LoadReagentContainer read
            // back.
            string samples = Save(dir, "samples.plt", source.sampleContainer);
            string assays = Save(dir, "assays.plt", source.reagentContainer);

            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            Assert.True(run.LoadSampleContainer(samples));
            Assert.True(run.LoadReagentContainer(assays));
            Assert.Equal("S1", run.GetSampleName(1));
            Assert.Equal("GAPDH", run.GetReagentName(0, 0, "FAM-MGB"));

            ChipRun otherReference = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            // A different passive reference dye makes the saved sample plate incompatible with
            // this run.
            otherReference.CreatePassiveReferenceDye("VIC");
            Assert.Throws<PlateReaderException>(() => otherReference.LoadSampleContainer(samples));
            // The saved assays carry FAM-MGB detectors, so a VIC-MGB run refuses them.
            ChipRun otherProbes = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "VIC-MGB");
            Assert.Throws<PlateReaderException>(() => otherProbes.LoadReagentContainer(assays));
            // A missing file also surfaces as PlateReaderException.
            Assert.Throws<PlateReaderException>(() => run.LoadSampleContainer(Path.Combine(dir, "missing.plt")));
        }

        // A saved reagent plate that holds no detectors is refused as not compatible with a
        // gene expression run.
        [Fact]
        public void ReagentPlateWithoutDetectorsRefused()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            // A default ReagentContainer holds no detectors.
            string file = Save(dir, "reagents.plt", new ReagentContainer());
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            PlateReaderException e = Assert.Throws<PlateReaderException>(() => run.LoadReagentContainer(file));
            // The exact message is checked, so changing its wording breaks this test.
            Assert.Equal("Reagent Plate file is not compatible with this run.", e.Message);
        }

        // An immuno assay plate over the chip's assay inlets is checked against those inlets and
        // marks the assays, not the samples, as changed.
        [Fact]
        public void ImmunoAssayPlateCheckedAgainstAssayInlets()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            // The application type is changed after the run is built, so the immuno load sees
            // ImmunoMatrix.
            run.ApplicationType = VelnoRiaApplications.ImmunoMatrix;
            DataModelChipRunSupport.AddImages(run, 1);
            // The plate is built over the chip definition's assay inlets.
            ImmunoColumnsContainer plate = new ImmunoColumnsContainer(eContainerType.FICC, eContainerFormat.SBS96, run.chipDefinition.reagentContainer);
            string file = Save(dir, "immuno.plt", plate);

            Assert.True(run.LoadImmunoReagentContainer(file));
            // Comparing the Type objects with Assert.Same needs the exact class, not a subclass.
            Assert.Same(run.ImmunoColumnsContainer.GetType(), typeof(ImmunoColumnsContainer));
            Assert.True(run.IsReagentContentModifiedForAnalysis);
            // Loading on the assay side leaves the sample flag untouched.
            Assert.False(run.IsSampleContentModifiedForAnalysis);
        }

        // An immuno assay plate over the chip's assay inlets; its inlets are checked against
        // the assay inlets, so a chip with fewer sample inlets takes every assay inlet.
        [Fact]
        public void ImmunoAssayPlateImportedOverAssayInlets()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            // With only 1 sample inlet, a check against the sample inlets would refuse inlet 2, so
            // the success below shows the check uses the 2 assay inlets.
            run.chipDefinition.sampleContainer.iNumberOfWells = 1;
            string head = "File Format,Immuno Format V1.0\nPlate Name,IA\nBarcode ID,IAB\nDescription,d\nPlate Type,Inlets\n\nWell Location,Name,Comment\n";
            Assert.True(run.LoadImmunoReagentContainerFromCSV(DataModelChipRunSupport.WriteFile(dir, "ia.csv", head + "1,Anti-A,c1\n2,Anti-B,c2\n")));
            Assert.Equal("IA", run.ImmunoColumnsContainer.Name);
            // The column name follows the assay column alone: column 1 is inlet 2, "Anti-B", and
            // column 0 is "Anti-A" in any row.
            Assert.Equal("Anti-B", run.GetImmunoColumnName(1, 0, "FAM-MGB", ""));
            Assert.Equal("Anti-A", run.GetImmunoColumnName(0, 2, "FAM-MGB", ""));
            // Inlet 3 is past the 2 assay inlets.
            Assert.Throws<PlateReaderException>(() =>
                run.LoadImmunoReagentContainerFromCSV(DataModelChipRunSupport.WriteFile(dir, "ia3.csv", head + "3,Anti-C,c3\n")));
        }

        // Record a dispense mapping, save and open it, load it into a run from one file
        // and from a combined index file.
        [Fact]
        public void DispenseMappingRecordedAndLoaded()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewAnnotatedRun(dir);
            DataModelChipRunSupport.AddImages(run, 1);
            // The chip's rendering definition is the target plate of each recording.
            ChipUIRenderingDefinition chip = run.chipDefinition.GenerateRenderingDefinition();

            DispenseRecording samples = NewRecording(DispenseRecording.DispensingType.Samples, chip, run.sampleContainer.ContainerFormat);
            // The second well passed is the source: in the recorded steps its label, row letter
            // and column, comes back as SourceWell.
            samples.RecordStep(new ContainerWell("A", 1), new ContainerWell("B", 3), false);
            samples.RecordStep(new ContainerWell("A", 2), new ContainerWell("B", 4), false);
            // Deleting the A2 from B4 step leaves 2 steps once the next one is recorded.
            samples.DeleteLastStep();
            samples.RecordStep(new ContainerWell("A", 3), new ContainerWell("C", 1), false);
            // The first well is the target, row 1, column 1, index 1, and the second the source,
            // numeric row 2, column 3, index 15.
            samples.WellMaps.Add(new WellMap(Well("A", 1, 1, 1), Well("B", 3, 2, 15)));
            string sampleFile = Path.Combine(dir, "samples.dsp");
            Assert.True(samples.SaveToFile(sampleFile));

            DispenseRecording read = DispenseRecording.ReadFromFile(sampleFile);
            Assert.NotNull(read);
            Assert.Equal(2, read.Steps.Count);
            Assert.Equal("C1", ((DispenseStep)read.Steps[1]).SourceWell.Label);
            int sourceRow = 0, sourceColumn = 0;
            // Target (1,1) gives back its source row 2 and column 3.
            Assert.True(read.WellMapLookup(1, 1, ref sourceRow, ref sourceColumn));
            Assert.Equal(2, sourceRow);
            Assert.Equal(3, sourceColumn);
            int target = 0;
            // Source index 15 leads back to target index 1.
            Assert.True(read.GetTargetFromSourceWellMapLookup(15, ref target));
            Assert.Equal(1, target);

            // Clearing the flag first lets the assert after the load show that the load set it.
            run.IsSampleContentModifiedForAnalysis = false;
            Assert.True(run.LoadSampleDispenseMapping(sampleFile));
            Assert.Equal(2, run.sampleContainer.ToChipContainerMapping.Steps.Count);
            Assert.True(run.IsSampleContentModifiedForAnalysis);

            DispenseRecording assays = NewRecording(DispenseRecording.DispensingType.Reagents, chip, run.reagentContainer.ContainerFormat);
            assays.RecordStep(new ContainerWell("A", 1), new ContainerWell("A", 5), false);
            assays.SaveToFile(Path.Combine(dir, "assays1.dsp"));
            string index = DataModelChipRunSupport.WriteFile(dir, "assays.cdsp",
                "Combined Dispense Mapping File Format v1\nSBS96 Plate #1,assays1.dsp\n");
            // Both flags are cleared so the asserts can tell which side the reagent load marked.
            run.IsSampleContentModifiedForAnalysis = false;
            run.IsReagentContentModifiedForAnalysis = false;
            Assert.True(run.LoadReagentDispenseMapping(index));
            Assert.Equal("A5", ((DispenseStep)run.reagentContainer.ToChipContainerMapping.Steps[0]).SourceWell.Label);
            Assert.True(run.IsReagentContentModifiedForAnalysis);
            Assert.False(run.IsSampleContentModifiedForAnalysis);
            // the mapping files are closed again once read
            foreach (string file in new[] { sampleFile, index })
                using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }

            // a sample mapping is no reagent mapping
            Assert.Throws<PlateReaderException>(() => run.LoadReagentDispenseMapping(sampleFile));
        }

        // Combine runs of the same chip and probes that share their samples into one run.
        [Fact]
        public void RunsCombineBySamples()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            string[] files = new string[2];
            string[] assays = { "GAPDH,ACTB", "TP53,MYC" };
            // Both runs share SystemID, chip, probes and sample names, and differ only in their
            // assays.
            for (int i = 0; i < 2; i++)
            {
                string runDir = Path.Combine(dir, "run" + i);
                Directory.CreateDirectory(runDir);
                ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
                run.SystemID = "SYS1";
                Assert.True(run.LoadSampleContainerFromCSV(DataModelChipRunSupport.SampleCsv(runDir, "1,S1,1,Unknown", "2,S2,1,Unknown", "3,S3,1,NTC")));
                string[] names = assays[i].Split(',');
                Assert.True(run.LoadReagentContainerFromCSV(DataModelChipRunSupport.DetectorCsv(runDir, "FAM-MGB", "1," + names[0] + ",Test", "2," + names[1] + ",Test")));
                DataModelChipRunSupport.AddImages(run, 1);
                files[i] = Path.Combine(runDir, "ChipRun.bml");
                // Each run is saved in its own folder and closed before the combine opens the
                // files.
                Assert.True(ChipRun.SaveAs(run, files[i]));
                run.CloseFile();
            }

            string error;
            ChipRun combined = ChipRun.CreateCombinedChipRun(files, out error);
            Assert.True(combined != null, error);
            Assert.True(combined.IsCombinedChipRun());
            // The combined assay list follows file order: run 0's two assays, then run 1's.
            Assert.Equal(new List<string> { "GAPDH", "ACTB", "TP53", "MYC" }, combined.GetReagentNames("FAM-MGB"));
            // Inlet 3 keeps the shared sample name.
            Assert.Equal("S3", combined.GetSampleName(3));
        }

        // Every run is checked against the first: runs with the same assays combine by their
        // assays, and a third run whose assay mix is named otherwise and whose samples differ
        // is refused, though the second run matches.
        [Fact]
        public void ThirdRunMatchingNeitherSideDoesNotCombine()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            string[] files = new string[3];
            for (int i = 0; i < 3; i++)
            {
                string runDir = Path.Combine(dir, "run" + i);
                Directory.CreateDirectory(runDir);
                ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
                run.SystemID = "SYS1";
                // Sample names carry the run number, so no two runs share a sample name.
                Assert.True(run.LoadSampleContainerFromCSV(DataModelChipRunSupport.SampleCsv(runDir, "1,S" + i + "a,1,Unknown", "2,S" + i + "b,1,Unknown", "3,S" + i + "c,1,Unknown")));
                Assert.True(run.LoadReagentContainerFromCSV(DataModelChipRunSupport.DetectorCsv(runDir, "FAM-MGB", "1,GAPDH,Test", "2,ACTB,Test")));
                // Runs 0 and 1 name the mix at inlet 1 "Mix A" and run 2 "Mix B".
                run.GetReagentMixByInlet(1).Name = i == 2 ? "Mix B" : "Mix A";
                DataModelChipRunSupport.AddImages(run, 1);
                files[i] = Path.Combine(runDir, "ChipRun.bml");
                Assert.True(ChipRun.SaveAs(run, files[i]));
                run.CloseFile();
            }

            string error;
            Assert.Null(ChipRun.CreateCombinedChipRun(files, out error));
            // Run 2 fails both checks against run 0, and the error joins the mix-name reason and
            // the sample reason in that order.
            Assert.Equal("Inconsistant Reagent Mix Names. Inconsistant Sample Annotation.", error);
        }

        // Every run must be annotated on the side the combination uses: a run with only its samples
        // named and another with only its assays named cannot be combined.
        [Fact]
        public void RunsAnnotatedOnDifferentSidesDoNotCombine()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            string[] files = new string[2];
            for (int i = 0; i < 2; i++)
            {
                string runDir = Path.Combine(dir, "run" + i);
                Directory.CreateDirectory(runDir);
                ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
                run.SystemID = "SYS1";
                // run 0 names its samples only, run 1 its assays only
                string s = i == 0 ? "S" : "";
                string a = i == 1 ? "A" : "";
                Assert.True(run.LoadSampleContainerFromCSV(DataModelChipRunSupport.SampleCsv(runDir, "1," + s + ",1,Unknown", "2," + s + ",1,Unknown", "3," + s + ",1,Unknown")));
                Assert.True(run.LoadReagentContainerFromCSV(DataModelChipRunSupport.DetectorCsv(runDir, "FAM-MGB", "1," + a + ",Test", "2," + a + ",Test")));
                DataModelChipRunSupport.AddImages(run, 1);
                files[i] = Path.Combine(runDir, "ChipRun.bml");
                Assert.True(ChipRun.SaveAs(run, files[i]));
                run.CloseFile();
            }

            string error;
            Assert.Null(ChipRun.CreateCombinedChipRun(files, out error));
            // Run 0 has no assay names and run 1 no sample names, so neither side is annotated in
            // every run.
            Assert.Equal("Either Sample Annotation or Reagent Annotation is required.", error);
        }

        /// <summary>
        /// Builds an empty recording with its mapping type, target plate and source plate format
        /// set, ready for RecordStep.
        /// </summary>
        private static DispenseRecording NewRecording(DispenseRecording.DispensingType type, ChipUIRenderingDefinition chip, eContainerFormat sourceFormat)
        {
            DispenseRecording recording = new DispenseRecording();
            recording.MappingType = type;
            recording.TargetPlateDefinition = chip;
            recording.SourcePlateContainerFormat = sourceFormat;
            return recording;
        }

        /// <summary>
        /// Builds a well with its numeric row and index set too, which the well-map lookups above
        /// compare.
        /// </summary>
        private static ContainerWell Well(string row, int column, int numericRow, int index)
        {
            ContainerWell well = new ContainerWell(row, column);
            well.RowNumericIndex = numericRow;
            well.Index = index;
            return well;
        }

        /// <summary>
        /// Serializes the object to a new file in SOAP form and returns the path; the using block
        /// closes the file before any load opens it.
        /// </summary>
        private static string Save(string dir, string name, object container)
        {
            string path = Path.Combine(dir, name);
            using (FileStream s = File.Create(path))
            {
                new SoapFormatter().Serialize(s, container);
            }
            return path;
        }
    }
}
