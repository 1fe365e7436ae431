/*
 * Tests the analysis side of the data model. This covers the genotyping assay reference library in
 * XML and binary form, binary serialization of analysis data containers, application templates,
 * genotype and copy-number labelling setups, melting-curve analysis defaults and immuno reagent
 * mixes. Files go to fresh temp directories from DataModelProtocolTestSupport. The two tests that
 * write shared default files delete them in a finally block. The library test builds a minimal
 * chip run by hand, just enough for AssayClassifiers to match reagent mixes against library
 * assays.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AnalysisDataType;
using Pelmemex.VelnoRia.ErrorHandle;
using Xunit;

namespace Pelmemex.Tests.DataModelProtocol
{
    public class DataModelProtocolAnalysisTests
    {
        [Fact]
        public void AssayReferenceLibraryInXmlFormOpens()
        {
            string file = Path.Combine(DataModelProtocolTestSupport.NewTempDir(), "library.xml");
            File.WriteAllText(file, "<?xml version=\"1.0\"?><GenotypingAssayDatabase><PanelName>Panel A</PanelName></GenotypingAssayDatabase>");
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.ReadWrite))
            {
                // The third argument is true here, where the file is XML, and false in the binary
                // read further down. The open stream is passed along with the path.
                GenotypingAssayDatabase db = GenotypingAssayDatabase.ReadDatabase(file, fs, true, null, null);
                Assert.NotNull(db);
                Assert.Equal("Panel A", db.PanelName);
            }
        }

        [Fact]
        public void AnalysisDataContainerWritesAndReadsBack()
        {
            string file = Path.Combine(DataModelProtocolTestSupport.NewTempDir(), "data.bin");
            C2DDouble data = new C2DDouble(new ArrayList { 2, 3 });
            // The container is sized by the ArrayList of dimensions (2 x 3), and Init must
            // allocate m_data before a cell can be written.
            Assert.Equal(eAnalysisERROR.eER_OK, data.Init());
            data.m_data[1, 2] = 4.5;
            data.MeasureName = "Ct";

            // With append false the file holds just this one record.
            Assert.Equal(eAnalysisERROR.NONE, FldmDataSrialization.Write(file, data, false));
            C2DDouble back = null;
            Assert.Equal(eAnalysisERROR.NONE, FldmDataSrialization.Read(file, ref back));

            Assert.Equal("Ct", back.MeasureName);
            // The 2 x 3 shape survives the round trip, as well as the one written cell.
            Assert.Equal(new[] { 2, 3 }, new[] { back.m_data.GetLength(0), back.m_data.GetLength(1) });
            Assert.Equal(4.5, back.m_data[1, 2]);
        }

        [Fact]
        public void AnalysisDataAppendedToOneFileReadsBackFromOneStream()
        {
            string file = Path.Combine(DataModelProtocolTestSupport.NewTempDir(), "data.bin");
            C2DDouble first = new C2DDouble(new ArrayList { 1, 1 });
            first.MeasureName = "Ct";
            C2DDouble second = new C2DDouble(new ArrayList { 1, 1 });
            second.MeasureName = "N0";
            Assert.Equal(eAnalysisERROR.NONE, FldmDataSrialization.Write(file, first, false));
            // The second write appends, so the file holds the Ct record followed by the N0 record.
            Assert.Equal(eAnalysisERROR.NONE, FldmDataSrialization.Write(file, second, true));

            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                C2DDouble back = null;
                // Each ReadFromStream call moves the stream past the record it read, so two calls
                // on one stream return the records in the order written.
                Assert.Equal(eAnalysisERROR.NONE, FldmDataSrialization.ReadFromStream(fs, ref back));
                Assert.Equal("Ct", back.MeasureName);
                Assert.Equal(eAnalysisERROR.NONE, FldmDataSrialization.ReadFromStream(fs, ref back));
                Assert.Equal("N0", back.MeasureName);
            }
        }

        [Fact]
        public void ApplicationTemplateRoundTripsAndChecksARun()
        {
            ApplicationTemplate template = new ApplicationTemplate();
            template.Name = "T1";
            template.ProbeTypes.Add("FAM");
            template.ProbeTypes.Add("VIC");
            ApplicationTemplate.ProbeTypeGroup group = new ApplicationTemplate.ProbeTypeGroup();
            group.GroupName = "ratio";
            group.ProbeTypes.Add("FAM");
            group.ProbeTypes.Add("VIC");
            group.Opererations.Add(ApplicationTemplate.ProbeTypeGroup.ProbeTypeGroupOperation.EstRatio);
            template.Groups.Add(group);
            string file = Path.Combine(DataModelProtocolTestSupport.NewTempDir(), "app.xml");

            Assert.True(template.SaveToFile(file));
            ApplicationTemplate back = ApplicationTemplate.ReadFromFile(file);

            // IsTheSame compares the saved template with the one read back, including probe types
            // and groups.
            Assert.True(ApplicationTemplate.IsTheSame(template, back));
            // The signature joins the probe types with commas, in the order they were added.
            Assert.Equal("FAM,VIC", back.GetProbeTypeSignature());
            ChipRun run = new ChipRun();
            run.CreateProbeTypes(new[] { "vic", "fam" });
            // The run lists "vic" and "fam" in lower case and reversed, yet the check passes, so
            // both case and order are ignored.
            Assert.True(back.ProbeTypeCheck(run));
            run.CreateProbeTypes(new[] { "FAM" });
            // A run with only FAM lacks VIC and fails the check.
            Assert.False(back.ProbeTypeCheck(run));
        }

        [Fact]
        public void GenotypeAndCopyNumberLabellingSetup()
        {
            GenoTypeLabelingSetup setup = new GenoTypeLabelingSetup();
            setup.Allele1ProbeType = "FAM";
            setup.Allele2ProbeType = "VIC";
            setup.Allele1Symbol = 'A';
            setup.Allele2Symbol = 'G';
            setup.SetCallColor(SNPCallDefinition.Allele11, Color.Purple);
            // Allele symbols A and G combine into call labels: Allele12 is "AG", and "GG" maps
            // back to Allele22.
            Assert.Equal("AG", setup.GetCallLabel(SNPCallDefinition.Allele12));
            Assert.Equal(SNPCallDefinition.Allele22, setup.GetCallDefinition("GG"));
            Assert.Equal(16, setup.GetAutoBitmap(SNPCallDefinition.NTC).Width);

            string file = Path.Combine(DataModelProtocolTestSupport.NewTempDir(), "labels.dft");
            Assert.True(GenoTypeLabelingSetup.SaveAs(setup, file));
            GenoTypeLabelingSetup back = GenoTypeLabelingSetup.Open(file);
            Assert.True(GenoTypeLabelingSetup.IsTheSame(setup, back));
            // Swapping the two probe types also swaps the allele definitions, so the purple set on
            // Allele11 is then found on Allele22.
            back.ReverseProbeTypeDefinition();
            Assert.Equal("VIC", back.Allele1ProbeType);
            Assert.Equal(Color.Purple.ToArgb(), back.GetCallColor(SNPCallDefinition.Allele22).ToArgb());

            // the default file seeds a new setup for the same probe pair, swapped when the pair is reversed
            string defaultFile = Path.Combine(DATA_FILE_PATH.DefaultGenoTypeLabelDirectory, "DefaultLabelSetup.dft");
            try
            {
                Assert.True(GenoTypeLabelingSetup.SaveAsDefault(setup));
                Assert.True(File.Exists(defaultFile));
                // A new setup for FAM/VIC takes its labels from the default file. For VIC/FAM the
                // alleles are swapped, so Allele11 reads "GG".
                Assert.Equal("AA", new GenoTypeLabelingSetup("FAM", "VIC").GetCallLabel(SNPCallDefinition.Allele11));
                Assert.Equal("GG", new GenoTypeLabelingSetup("VIC", "FAM").GetCallLabel(SNPCallDefinition.Allele11));
            }
            finally
            {
                // The default file sits in a shared directory and is removed even when an
                // assertion fails.
                File.Delete(defaultFile);
            }

            CNVRealTimeLabelingSetup cnv = new CNVRealTimeLabelingSetup();
            cnv.SetCallColor(2, Color.Black);
            Assert.Equal(Color.Black, cnv.GetCallColor(2));
            // Without a colour being set, NoCall is gray.
            Assert.Equal(Color.Gray, cnv.GetCallColor((int)CNVCallDefinition.NoCall));
            Assert.NotNull(cnv.GetManualBitmapWithCall(2));
            // Resolve has no auto bitmap, so null comes back rather than an image.
            Assert.Null(cnv.GetAutoBitmap((int)CNVCallDefinition.Resolve));
        }

        [Fact]
        public void AssayReferenceLibraryAccumulatesPersistsAndBuildsClassifiers()
        {
            string file = Path.Combine(DataModelProtocolTestSupport.NewTempDir(), "library.bin");
            using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.ReadWrite))
            {
                // False selects the binary form, over a stream that starts empty.
                GenotypingAssayDatabase db = new GenotypingAssayDatabase(fs, false);
                db.GenotypeLabel = new GenoTypeLabelingSetup();
                db.GenotypeLabel.Allele1ProbeType = "FAM";
                db.GenotypeLabel.Allele2ProbeType = "VIC";
                AssayChipRunInfo info = new AssayChipRunInfo();
                info.szBarcode = "B1";
                info.szSystemID = "S1";
                info.szChipTypeID = "C1";
                int assay = -1, chip = -1;
                // Both indices start at -1 and come back filled for the assay "rs1" under this
                // chip run.
                db.FindOrAddChipRun(info, "rs1", ref assay, ref chip);
                db.AddPoint(1.0, 0.1, SNPCallDefinition.Allele11, assay, chip);
                db.AddPoint(0.9, 0.2, SNPCallDefinition.Allele11, assay, chip);
                db.AddPoint(0.1, 1.0, SNPCallDefinition.Allele22, assay, chip);
                // The points only count for S1/C1 after this update: two Allele11 points and one
                // Allele22.
                db.UpdateBySystemIDAndChipTypeID("S1", "C1");

                Assert.Equal(2, db.GetAssayAccmulatedCluster("S1", "C1", "rs1", null).A1A1.numPoints);
                // An unknown system ID gives an empty cluster with zero points, not null.
                Assert.Equal(0, db.GetAssayAccmulatedCluster("S2", "C1", "rs1", null).A1A1.numPoints);
                Assert.Equal(new[] { "S1" }, db.GetSystemIDs());

                Assert.True(db.WriteDatabase(file));
                // The write leaves the stream at its end, so it is rewound before reading from the
                // same stream.
                fs.Position = 0;
                GenotypingAssayDatabase back = GenotypingAssayDatabase.ReadDatabase(file, fs, false, null, null);
                Assert.Equal("rs1", back.entireAssayList[0].AssayName);
                Assert.Equal("VIC", back.GenotypeLabel.Allele2ProbeType);
                // The length after the first write is kept, so the second write can be shown not
                // to grow the file.
                long length = fs.Length;
                Assert.True(back.WriteDatabase(file)); // writing after a read replaces the content
                Assert.Equal(length, fs.Length);

                // A minimal run: two probe types, a chip with 2 reagent wells and an FICC reagent
                // container whose mixes are named rs1 and rs2.
                ChipRun run = new ChipRun();
                run.CreateProbeTypes(new[] { "FAM", "VIC" });
                run.chipDefinition = new ChipDefinition();
                run.chipDefinition.reagentContainer = new ReagentContainer();
                run.chipDefinition.reagentContainer.iNumberOfWells = 2;
                run.reagentContainer = new ReagentContainer();
                run.reagentContainer.ContainerType = eContainerType.FICC;
                run.reagentContainer.iNumberOfWells = 2;
                run.reagentContainer.ReagentMixArray = new[] { new ReagentMix(), new ReagentMix() };
                run.reagentContainer.ReagentMixArray[0].Name = "rs1";
                run.reagentContainer.ReagentMixArray[1].Name = "rs2";

                // Accumulates library data across all systems for chip type C1 before the
                // classifiers are built from it.
                db.UpdateEntireAccumulatedInfoForSystem("all", "C1");
                AssayClassifiers classifiers = AssayClassifiers.CreateAssayClassifiers(run, db, file);

                // Classifier 1 maps to the library assay rs1. Index 2 gives null because rs2 has
                // no entry in the library.
                Assert.Equal("rs1", classifiers.GetAssayClusterInfor(1).assayName);
                Assert.Null(classifiers.GetAssayClusterInfor(2));
                Assert.True(classifiers.IsClassifierUsedForAnalysis());
                // The classifiers keep only the file name of the library, without its directory.
                Assert.Equal("library.bin", classifiers.DatabaseName);
                // Creating the classifiers also stores them on the run's genotype application
                // data.
                Assert.Same(classifiers, ((GenoTypeAppData)run.ApplicationData).ChipRunAssayClassifiers);
            }
        }

        [Fact]
        public void MeltingCurveSettingsAndTheirDefaultFile()
        {
            MeltingCurveAppData appData = new MeltingCurveAppData();
            MeltingCurveAnalysis tm = appData.GetAnalysisObject(MeltingCurveAnalysisType.TmAnalysis);
            Assert.IsType<MeltingCurveTMAnalysis>(tm);
            // With no argument, the analysis object is diploid genotyping, while TmAnalysis gives
            // the Tm analysis.
            Assert.IsType<MeltingCurveGenotypingDiploidAnalysis>(appData.GetAnalysisObject());
            Assert.Equal("Pass", tm.CallSetup.GetCallLabel(MeltingCurveCallDefinition.Type1));
            Assert.Equal(MeltingCurveCallDefinition.Type2, tm.CallSetup.GetCallDefinition("Fail"));

            tm.CallSetup.SetCallLabel(MeltingCurveCallDefinition.Type1, "Good");
            string defaultFile = Path.Combine(DATA_FILE_PATH.DefaultMeltingCurveAnalysisDirectory, "DefaultMeltingCurveTMAnalysis.dft");
            try
            {
                // The changed label is saved to the shared default file, and GetDefault below must
                // return it.
                Assert.True(MeltingCurveTMAnalysis.SaveAsDefault(tm));
                Assert.True(File.Exists(defaultFile));
                MeltingCurveAnalysis back = MeltingCurveTMAnalysis.GetDefault();
                Assert.Equal(MeltingCurveAnalysisType.TmAnalysis, back.AnalysisType);
                Assert.Equal("Good", back.CallSetup.GetCallLabel(MeltingCurveCallDefinition.Type1));
            }
            finally
            {
                File.Delete(defaultFile);
            }
        }

        [Fact]
        public void ImmunoReagentMixEditing()
        {
            ImmunoComponentSolutionMix mix = new ImmunoComponentSolutionMix();
            mix.SolutionMixName = "M1";
            ImmunoComponentSolution solution = new ImmunoComponentSolution();
            solution.Concentration = 2.0;
            mix.Solutions.Add(solution);
            mix.ImmunoSolutionMixType = eImmunoComponentType.Capture;
            var changed = new System.Collections.Generic.List<string>();
            mix.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            mix.BeginEdit();
            mix.SolutionMixName = "M2";
            mix.ImmunoSolutionMixType = eImmunoComponentType.Detection;
            // Cancelling restores the name and type held at BeginEdit. Events raised during the
            // edit are not undone.
            mix.CancelEdit();
            Assert.Equal("M1", mix.SolutionMixName);
            Assert.Equal("Capture", mix.GetTypeName());
            Assert.Contains("SolutionMixName", changed);

            ImmunoComponentSolutionMix copy = new ImmunoComponentSolutionMix(mix);
            // The copy keeps the Guid but holds its own solution objects.
            Assert.Equal(mix.Guid, copy.Guid);
            Assert.NotSame(mix.Solutions[0], copy.Solutions[0]);
            ImmunoComponentSolutionMixCollection mixes = new ImmunoComponentSolutionMixCollection();
            mixes.Add(mix);
            // The collection holds the original mix, whose name matches the copy's.
            Assert.True(mixes.SameNameExists(copy));
            copy.Clear();
            // Clear resets the type, which then reads "Blank".
            Assert.Equal("Blank", copy.GetTypeName());

            ImmunoRowsContainer plate = new ImmunoRowsContainer(eContainerType.Plate, eContainerFormat.SBS96, null);
            Assert.False(plate.IsPlateAssociatedToChip());
            plate[0].Solutions.Add(solution);
            // A single solution with a concentration in row 0 is enough for the plate to report
            // one.
            Assert.True(plate.IsThereSolutionAnnotatedWithConcentration());
        }

        [Fact]
        public void NamedImmunoMixWithConcentrationCounts()
        {
            ImmunoRowsContainer plate = new ImmunoRowsContainer(eContainerType.Plate, eContainerFormat.SBS96, null);
            plate[0].SolutionMixName = "Sample 1";
            ImmunoComponentSolution solution = new ImmunoComponentSolution();
            solution.Concentration = 2.0;
            plate[0].Solutions.Add(solution);

            // A row that also has a mix name still counts, as long as a solution carries a
            // concentration.
            Assert.True(plate.IsThereSolutionAnnotatedWithConcentration());
        }
    }
}
