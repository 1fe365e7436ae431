/*
 * These tests load the chip definitions from the data folder and check the demo chip's inlets,
 * geometry and rendering definition, the reading of stripe regions, the mapping of image chambers
 * to chip positions, blocks and inlets under camera rotation, and chip usage tracking.
 * VelnoRiaChip keeps its definitions and current selection in static state, so the test that
 * reloads from other folders puts the default folder back in finally. The usage test points a
 * registry value at a temporary database and restores or deletes that value afterwards.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Xunit;

namespace Pelmemex.Tests.DataModelChipRun
{
    [Collection("DataModelChipRun")]
    public class DataModelChipRunChipTests
    {
        // Load the chip definitions from their folder, query the geometry, generate the
        // UI rendering definition and save it.
        [Fact]
        public void ChipDefinitionsLoadAndRender()
        {
            // RetrieveChipDefinitions fills the static list that NumOfChips and GetChipDef read.
            VelnoRiaChip chips = new VelnoRiaChip();
            Assert.True(chips.RetrieveChipDefinitions());
            Assert.True(VelnoRiaChip.NumOfChips >= 1);
            ChipDefinition def = VelnoRiaChip.GetChipDef(DataModelChipRunSupport.DemoChipType);
            Assert.NotNull(def);
            Assert.Contains(def, chips.GetCompatibleChipDefinitionsForNewChipRuns(VelnoRiaApplications.GeneExpression).ToArray());
            Assert.DoesNotContain(def, chips.GetCompatibleChipDefinitionsForNewChipRuns(VelnoRiaApplications.DID).ToArray());

            // The demo chip has 3 sample inlets and 2 assay inlets, which later tests rely on.
            Assert.Equal(3, def.sampleContainer.iNumberOfWells);
            Assert.Equal(2, def.reagentContainer.iNumberOfWells);
            Assert.Equal(30, def.ExpirationDays);
            Assert.True(def.IsMyManufactureID("DEMO-0001"));
            Assert.False(def.IsMyManufactureID("X-DEMO"));
            Assert.False(def.IsSampleReplicated());
            Assert.False(def.IsAsymmetricalChip());
            // Inlets are 1-based and chamber indexes 0-based: sample inlet 3 is index 2, and assay
            // inlet 2 is index 1 and back.
            Assert.Equal(2, def.GetChamberIndexFromSampleInlet(3));
            Assert.Equal(1, def.GetChamberIndexFromReagentInlet(2));
            Assert.Equal(2, def.GetReagentInletFromChamberIndex(1));

            int x = 0, y = 0, w = 0, h = 0;
            // 10 micron pixels: a block of 2 x 500 by 3 x 500 microns is 100 x 150 pixels, centred
            Assert.True(def.CamberInformation.GetBlockLocation(0, false, 0, 1000, 1000, 0, 10, 10, ref x, ref y, ref w, ref h));
            // Centring in a 1000 by 1000 image: x is (1000 - 100) / 2 = 450 and y is (1000 - 150)
            // / 2 = 425.
            Assert.Equal(new Rectangle(450, 425, 100, 150), new Rectangle(x, y, w, h));

            ChipUIRenderingDefinition rendering = def.GenerateRenderingDefinition();
            Assert.NotNull(rendering);
            Assert.Equal(DataModelChipRunSupport.DemoChipType, rendering.Name);
            // The count of 5 equals the demo chip's 3 sample and 2 assay inlets.
            Assert.Equal(5, rendering.Wells.Count);
            string file = Path.Combine(DataModelChipRunSupport.NewTempDir(), "rendering.xml");
            Assert.True(rendering.SaveToFile(file));
            using (FileStream s = File.OpenRead(file))
            {
                // Reading the file back with XmlSerializer shows it keeps the link to its chip
                // definition's GUID.
                ChipUIRenderingDefinition read = (ChipUIRenderingDefinition)new XmlSerializer(typeof(ChipUIRenderingDefinition)).Deserialize(s);
                Assert.Equal(def.GUID, read.ChipDefGUID);
                Assert.Equal(5, read.Wells.Count);
            }
        }

        // The image and stripe regions of a chip file are read as left, top, right, bottom.
        [Fact]
        public void StripeRegionsReadAsEdges()
        {
            string demo = File.ReadAllText(Path.Combine(DATA_FILE_PATH.ChipDefinitionDirectory, DataModelChipRunSupport.DemoChipType + ".xml"));
            string file = Path.Combine(DataModelChipRunSupport.NewTempDir(), "stripes.xml");
            // A StripeInformation element is added just before the closing tag of the demo chip's
            // XML.
            File.WriteAllText(file, demo.Replace("</ChipDefinition_XML>",
                "  <StripeInformation NumberOfStripes=\"2\" ImageRoi=\"(10,20,110,220)\" StripeRois=\"(10,20,60,220);(60,20,110,220)\" />\n</ChipDefinition_XML>"));
            ChipDefinition def = null;
            Assert.True(VelnoRiaChip.LoadChipDefinition(file, ref def));
            // (10,20,110,220) read as edges gives width 110 - 10 = 100 and height 220 - 20 = 200.
            Assert.Equal(new Rectangle(10, 20, 100, 200), def.stripeInformation.ImageRoi);
            // The second stripe, (60,20,110,220), becomes x 60 and width 50.
            Assert.Equal(new[] { new Rectangle(10, 20, 50, 200), new Rectangle(60, 20, 50, 200) }, def.stripeInformation.StripeRois);
        }

        // Image chambers to chip positions, blocks and inlets, with a rotated camera.
        [Fact]
        public void ChambersMapToBlocksAndInlets()
        {
            ChipDefinition def = DataModelChipRunSupport.LoadDemoChip();
            // At 180 degrees the first image chamber is the far corner of the chamber grid.
            ChamberLocator locator = new ChamberLocator(def, 180);
            // Image (0,0) lands on chip (1,2), the last of 2 assay columns and 3 sample rows.
            Assert.Equal(Tuple.Create(1, 2), locator.ImageToChip(0, 0));
            Assert.Equal(Tuple.Create(0, 0, 1, 2), locator.ImageToBlock(0, 0));
            // (reagent inlet, sample inlet), 0-based
            Assert.Equal(Tuple.Create(1, 2), locator.ImageToInlet(0, 0));
            Assert.Equal(Tuple.Create(0, 1), locator.ChipToInlet(0, 1));
            Assert.Equal(Tuple.Create(0, 0, 1, 2), locator.BlockIndexToImageBoundingBox(0));
            // The assay and sample locators give each half of the inlet pair above: assay inlet 1
            // and sample inlet 2.
            Assert.Equal(1, new AssayLocator(def, 180).ImageToInlet(0));
            Assert.Equal(2, new SampleLocator(def, 180).ImageToInlet(0));

            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            Assert.Equal(ChipDefinition.ChamberInfo.eMappingMethod.MatrixColumn, run.GetReagentMappingMethod());
            ChipAssaysIterator assays = run.ChipAssaysIterator;
            Assert.Equal(2, assays.NumberOfAssays);
            Assert.Equal(3, assays.NumberOfSamplesPerAssay);
            // Assay 1's third chamber and sample 2's second chamber are the same point, (1,2),
            // reached assay-first and sample-first.
            Assert.Equal(new Point(1, 2), assays[1][2]);
            ChipSamplesIterator samples = run.ChipSamplesIterator;
            Assert.Equal(3, samples.NumberOfSamples);
            Assert.Equal(new Point(1, 2), samples[2][1]);

            // With 2 and 3, the model has one block of 2 x 3 = 6 chambers.
            DADataModel da = new DADataModel(run, 2, 3);
            Assert.Single(da.ChipBlocks);
            Assert.Equal(6, da.ChipBlocks[0].Chambers.Count);
            Assert.Single(da.ChipPanels);
        }

        // Three blocks along the assay columns and two block rows, camera at 180 degrees: every
        // assay image index falls in a block of the chip.
        [Fact]
        public void AssayLocatorFindsEveryBlockAlongTheAssays()
        {
            ChipDefinition def = DataModelChipRunSupport.LoadDemoChip();
            ChipDefinition.ChamberInfo info = def.CamberInformation;
            // A 3 by 2 grid of blocks needs six entries, all the same block info object.
            info.NumOfBlocks.X = 3;
            info.NumOfBlocks.Y = 2;
            ChipDefinition.ChamberInfo.BlockInfo block = info.BlockInfoArray[0];
            info.BlockInfoArray = new[] { block, block, block, block, block, block };
            AssayLocator locator = new AssayLocator(def, 180);
            for (int i = 0; i < 6; i++)
            {
                // Only 2 assay inlets exist, so each result must be 0 or 1.
                Assert.InRange(locator.ImageToInlet(i), 0, 1);
            }
        }

        // Reloading from a folder with fewer chip definitions keeps a usable current chip.
        [Fact]
        public void CurrentChipSurvivesReloadWithFewerDefinitions()
        {
            string demo = Path.Combine(DATA_FILE_PATH.ChipDefinitionDirectory, DataModelChipRunSupport.DemoChipType + ".xml");
            string two = DataModelChipRunSupport.NewTempDir();
            File.Copy(demo, Path.Combine(two, "a.xml"));
            File.Copy(demo, Path.Combine(two, "b.xml"));
            string one = DataModelChipRunSupport.NewTempDir();
            File.Copy(demo, Path.Combine(one, "a.xml"));
            VelnoRiaChip chips = new VelnoRiaChip();
            try
            {
                chips.ChipDefinitionPath = two;
                Assert.True(chips.RetrieveChipDefinitions());
                // Index 1 is valid only while the two-definition folder is loaded; the reload
                // below leaves a single definition.
                VelnoRiaChip.CurrentSelectedChipIndex = 1;
                chips.ChipDefinitionPath = one;
                Assert.True(chips.RetrieveChipDefinitions());
                Assert.Equal(DataModelChipRunSupport.DemoChipType, VelnoRiaChip.CurrestSelectedChip.Type);
            }
            finally
            {
                // The static definition list is shared by other tests, so the default folder is
                // loaded again even when an assert fails.
                chips.ChipDefinitionPath = DATA_FILE_PATH.ChipDefinitionDirectory;
                chips.RetrieveChipDefinitions();
            }
        }

        // A block index that is not on the chip has no inlets.
        [Fact]
        public void BlockOffTheChipHasNoInlets()
        {
            ChipDefinition def = DataModelChipRunSupport.LoadDemoChip();
            ChamberLocator locator = new ChamberLocator(def, 0);
            // Block index 1 is past the demo chip's blocks, so there are no inlets to return.
            Assert.Null(locator.BlockToInlet(1, 0, 0, 0));
        }

        // Blocks used per barcode and the chip's remaining days, from the usage database
        // whose path the registry gives. An expired chip has no days left.
        [Fact]
        public void ChipUsageIsTrackedAndExpires()
        {
            string db = Path.Combine(DataModelChipRunSupport.NewTempDir(), "usage.db");
            string oldValue;
            // hadValue records whether a value existed, so finally can either restore it or remove
            // it.
            bool hadValue = RegistryAccess.GetValue(RegistryAccess.FlexArrayUsageTrackingFileName, out oldValue);
            try
            {
                Assert.True(RegistryAccess.SetValue(RegistryAccess.FlexArrayUsageTrackingFileName, db));
                // The database file does not exist yet, so it is not accessible and an update
                // fails.
                Assert.False(ChipUsageDB.ChipUsageDBAccessable());
                Assert.False(ChipUsageDB.UpdateChipUsage("CHIP1", new[] { true }, new[] { "B1" }, DateTime.Now, 30));
                // Saving an empty database creates the file at the registry path.
                Assert.True(new ChipUsageDB().SaveAs(db));
                Assert.True(ChipUsageDB.ChipUsageDBAccessable());

                string[] names = { "B1", "B2", "B3" };
                Assert.True(ChipUsageDB.UpdateChipUsage("CHIP1", new[] { true, false, false }, names, DateTime.Now.AddDays(-10), 30));
                Assert.True(ChipUsageDB.UpdateChipUsage("CHIP1", new[] { false, false, true }, names, DateTime.Now.AddDays(-2), 30));
                // Marks add up across updates: true, false, false then false, false, true give
                // true, false, true.
                Assert.Equal(new[] { true, false, true }, ChipUsageDB.GetChipUsage("CHIP1"));
                Assert.Null(ChipUsageDB.GetChipUsage("CHIP2"));
                int days = ChipUsageDB.GetChipRemainingUseDays("CHIP1", 30);
                // First use 10 days ago with a 30-day life leaves about 20 days, not the 28 the
                // latest use would give, so the count runs from the first use; 19 allows for
                // rounding.
                Assert.InRange(days, 19, 20);

                Assert.True(ChipUsageDB.UpdateChipUsage("OLD", new[] { true }, new[] { "B1" }, DateTime.Now.AddDays(-40), 30));
                // First use 40 days ago with a 30-day life gives a negative count.
                Assert.True(ChipUsageDB.GetChipRemainingUseDays("OLD", 30) < 0);

                ChipUsageDB opened = ChipUsageDB.Open(db);
                string[] row = opened.GetDisplayList(true).Find(r => r[0] == "CHIP1");
                // In the display row the never-marked block B2 sits in column 1 and the marked
                // blocks, joined with a comma and space, in column 2.
                Assert.Equal("B2", row[1]);
                Assert.Equal("B1, B3", row[2]);
            }
            finally
            {
                if (hadValue)
                {
                    RegistryAccess.SetValue(RegistryAccess.FlexArrayUsageTrackingFileName, oldValue);
                }
                else
                {
                    // The value did not exist before, so it is removed; key?. skips a missing key
                    // and false keeps DeleteValue from throwing on a missing value.
                    using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Pelmemex\VelnoRia", true))
                    {
                        key?.DeleteValue(RegistryAccess.FlexArrayUsageTrackingFileName, false);
                    }
                }
            }
        }
    }
}
