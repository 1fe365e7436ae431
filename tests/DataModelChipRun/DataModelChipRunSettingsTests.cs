/*
 * Tests settings-side parts of the chip-run data model: the app-data XML of dyes, quenchers and
 * probe types, the GXD element tree and its tree view, the static chemistry registry,
 * reagent-plate parameters, colour lookup schemes, icons, finite-element node numbering and
 * genotype cluster statistics. Most tests build their objects in memory or in a fresh temp
 * directory. Two tests change shared state: the shipped app-data file and the static ChemistryData
 * arrays. Each saves that state first and puts it back in a finally block, so later tests see it
 * unchanged even after a failed assertion.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.DataModel.AppDataXMLWrapper;
using Xunit;

namespace Pelmemex.Tests.DataModelChipRun
{
    /// <summary>
    /// Joins the collection declared by DataModelChipRunCollection, so these tests do not run
    /// alongside other tests in that collection.
    /// </summary>
    [Collection("DataModelChipRun")]
    public class DataModelChipRunSettingsTests
    {
        // The shipped app-data XML of dyes, quenchers and probe types, read, written back and
        // read again; the system filters; the GXD element tree.
        [Fact]
        public void AppDataXmlReadAndWritten()
        {
            // Each Load call fills one list (dyes, quenchers, probes) from the shipped file, and
            // the assertions below read all three.
            AppDataXMLWrapper appData = new AppDataXMLWrapper();
            appData.LoadDyeDefinitions();
            appData.LoadQuencherDefinitions();
            appData.LoadProbeDefinitions();
            // The shipped file must hold exactly these three dyes, in this order.
            Assert.Equal(new[] { "FAM", "VIC", "ROX" }, Array.ConvertAll(appData.Dyes, d => d.Name));
            Assert.True(appData.GetDyeByName("ROX").CanBeUsedAsPassiveReference);
            Assert.Equal(494.0, appData.GetDyeByName("FAM").ExcitationWaveLength);
            Assert.Equal("NFQ-MGB", appData.Quenchers[0].Name);
            Assert.Equal(2, appData.Probes.Length);
            Assert.Equal("VIC", appData.Probes[1].DyeName);
            Assert.Equal(15.0, appData.Probes[1].Exposure.dTargetInitialDesiredIntensity);
            Assert.Equal(2.0, appData.AutoExposure.dDefaultExposureTime);

            // The whole text is kept so the finally block can write the shared file back exactly
            // as it was.
            string file = XML_FILE_PATH.strAppDataXmlfile;
            string original = File.ReadAllText(file);
            try
            {
                DyeDefinition cy5 = new DyeDefinition();
                cy5.Name = "CY5";
                appData.AddDye(cy5);
                // Saving first copies the previous content to a ".bak" file beside it, which the
                // next two assertions check against the kept text.
                Assert.True(appData.SaveXMLFile());
                Assert.True(File.Exists(file + ".bak"));
                Assert.Equal(original, File.ReadAllText(file + ".bak"));

                AppDataXMLWrapper reread = new AppDataXMLWrapper();
                reread.LoadDyeDefinitions();
                reread.LoadProbeDefinitions();
                // Four dyes: the three shipped ones plus CY5. A fresh wrapper is used so the count
                // comes from the file on disk, not from memory.
                Assert.Equal(4, reread.Dyes.Length);
                Assert.NotNull(reread.GetDyeByName("CY5"));
                Assert.Equal("FAM", reread.Probes[0].DyeName);

                GXDFile gxd = new GXDFile();
                gxd.ReadFile(file);
                GXDElement root = gxd.GetElement("AppData_XML", false);
                // The dye count is also written as an attribute on the Dyes element, so it reads 4
                // after the save.
                Assert.Equal(4, root.GetElement("Dyes", false).GetAttributeValueAsInt("iNumOfDyes"));
                Assert.Equal("Example Labs Ltd", root.GetElement("Info", false).GetAttributeValueAsString("Company"));
            }
            finally
            {
                // Runs even when an assertion fails, so the shipped file and the backup never
                // outlive the test.
                File.WriteAllText(file, original);
                File.Delete(file + ".bak");
            }

            // Filters are loaded only after the file is restored. Only non-empty lists are
            // checked, not their contents.
            appData.LoadFilterDefinitions();
            Assert.NotEmpty(appData.EmissionFilters);
            Assert.NotEmpty(appData.ExcitationFilters);
        }

        // A GXD element tree with attributes, a comment and element text is written, read
        // back and shown in a tree view.
        [Fact]
        public void GxdTreeWrittenReadAndShown()
        {
            GXDFile gxd = new GXDFile();
            // A true second argument is used while building to add the element. On the read-back
            // file, false is used to look up an element that already exists.
            GXDElement root = gxd.GetElement("System_XML", true);
            root.SetAttribute("Version", "2", true);
            root.AddComment(new Comment("filters"));
            GXDElement filter = root.GetElement("Filter1", true);
            filter.SetAttribute("Name", "FAM", true);
            filter.Data = "blue";
            string file = Path.Combine(DataModelChipRunSupport.NewTempDir(), "system.xml");
            gxd.WriteFile(file);

            GXDFile read = new GXDFile();
            read.ReadFile(file);
            GXDElement readRoot = read.GetElement("System_XML", false);
            // The version was set as the string "2" and is read back as the integer 2.
            Assert.Equal(2, readRoot.GetAttributeValueAsInt("Version"));
            Assert.Equal("filters", readRoot.Comments[0].Value);
            Assert.Equal("FAM", readRoot.GetElement("Filter1", false).GetAttributeValueAsString("Name"));
            Assert.Equal("blue", readRoot.GetElement("Filter1", false).Data);

            using (TreeView tree = new TreeView())
            {
                read.BuildTree(tree);
                TreeNode node = tree.Nodes[0];
                Assert.Equal("System_XML", node.Text);
                // BuildTree gives attributes the text "A : name = value", comments "C : text" and
                // child elements "name = data". They appear in the order they were added:
                // attribute, comment, child.
                Assert.Equal(new[] { "A : Version = 2", "C : filters", "Filter1 = blue" },
                    new[] { node.Nodes[0].Text, node.Nodes[1].Text, node.Nodes[2].Text });
                // Attributes of a child element become the first nodes under that child's node.
                Assert.Equal("A : Name = FAM", node.Nodes[2].Nodes[0].Text);
            }
        }

        // The process-wide chemistry registry; a dye of the same name but another setup is
        // added under a new name.
        [Fact]
        public void ChemistryRegistryFindsAndAdds()
        {
            // The registry arrays are static and shared across the process, so the originals are
            // held for the finally block.
            Dye[] dyes = ChemistryData.DyeArray;
            Quencher[] quenchers = ChemistryData.QuencherArray;
            ProbeType[] probes = ChemistryData.ProbeTypeArray;
            try
            {
                Dye fam = new Dye();
                fam.Name = "FAM";
                fam.dEmissionFilterWaveLength = 525;
                // The registry is narrowed to a single FAM dye with emission filter 525, and no
                // quenchers or probe types.
                ChemistryData.DyeArray = new[] { fam };
                ChemistryData.QuencherArray = new Quencher[0];
                ChemistryData.ProbeTypeArray = new ProbeType[0];

                ProbeType same = new ProbeType("FAM-MGB", "FAM");
                same.ReporterDye.dEmissionFilterWaveLength = 525;
                same.quencher = new Quencher();
                same.quencher.Name = "NFQ-MGB";
                // The reporter dye matches the registered FAM by name and by emission wavelength
                // (525). AddProbeType therefore swaps in the registered instance and registers the
                // new quencher.
                ChemistryData.AddProbeType(same);
                Assert.Same(fam, same.ReporterDye);
                // Probe-type lookup ignores case: "fam-mgb" finds "FAM-MGB".
                Assert.Same(same, ChemistryData.FindProbeType("fam-mgb"));
                Assert.NotNull(ChemistryData.FindQuencher("NFQ-MGB"));

                ProbeType other = new ProbeType("FAM-520", "FAM");
                other.ReporterDye.dEmissionFilterWaveLength = 520;
                other.quencher = same.quencher;
                // Same dye name but wavelength 520 instead of 525. The dye is registered as a new
                // entry, renamed "FAM-1", so the registry grows to two dyes.
                ChemistryData.AddProbeType(other);
                Assert.Equal("FAM-1", other.ReporterDye.Name);
                Assert.Equal(2, ChemistryData.DyeArray.Length);
                Assert.Same(other.ReporterDye, ChemistryData.FindDye("fam-1"));
                // The second probe type reuses the same quencher instance, so the quencher array
                // still holds one entry.
                Assert.Single(ChemistryData.QuencherArray);
                Assert.Null(ChemistryData.FindProbeType("VIC-MGB"));
            }
            finally
            {
                // Restores the three arrays even if an assertion above failed.
                ChemistryData.DyeArray = dyes;
                ChemistryData.QuencherArray = quenchers;
                ChemistryData.ProbeTypeArray = probes;
            }
        }

        // The run takes the component quantities of its reagent plate; the plate's
        // parameters are saved to and read from a file.
        [Fact]
        public void RunParametersCopiedFromReagentPlate()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewAnnotatedRun(dir);
            ParameterCollection plateParams = new ParameterCollection();
            // The parameter is named by the enum value's string, which is how the collection is
            // later indexed with the enum itself.
            Parameter quantity = new Parameter(BaseParameters.ComponentQuantity.ToString());
            quantity.SelectionValues = new ArrayList { 2, 3 };
            plateParams.Add(quantity);
            run.reagentContainer.Params = plateParams;

            string file = Path.Combine(dir, "params.xml");
            run.reagentContainer.SaveParametersToFile(file);
            // Params is cleared so the assertion below can only pass if loading the file rebuilds
            // it.
            run.reagentContainer.Params = null;
            run.reagentContainer.LoadParametersFromFile(file);
            Assert.NotNull(run.reagentContainer.Params[BaseParameters.ComponentQuantity]);

            // The in-memory collection is set back before copying, so the run receives the
            // selection values 2 and 3 set above.
            run.reagentContainer.Params = plateParams;
            run.CopyParametersFromReagentPlateContainer();
            Assert.Equal(new ArrayList { 2, 3 }, run.Params[BaseParameters.ComponentQuantity].SelectionValues);
        }

        // A colour scheme with one- and two-variable lookup tables, saved and read back.
        [Fact]
        public void ColourSchemeSavedAndLoaded()
        {
            ColorLookupTable byType = new ColorLookupTable();
            byType.Name = "Sample Type";
            byType.SetLookupVar1("Type");
            byType.AddVar1Value("Unknown", Color.Red);
            byType.AddVar1Value("NTC", Color.Blue);
            // Colours are compared through ToArgb because Color.Equals also compares the name. A
            // named colour such as Color.Blue is therefore not equal to a colour rebuilt from the
            // same ARGB value.
            Assert.Equal(Color.Blue.ToArgb(), byType.GetLookupColor("NTC").ToArgb());
            byType.SetLookupColor("Unknown", Color.Green);
            Assert.Equal(Color.Green.ToArgb(), byType.GetLookupColor("Unknown").ToArgb());
            // Two first-variable values and no second variable give a size of 2 by 0.
            Assert.Equal(new Size(2, 0), byType.GetMatrixSize());

            ColorLookupTable byCall = new ColorLookupTable();
            byCall.Name = "Call";
            byCall.SetLookupVar1("Allele");
            byCall.SetLookupVar2("Quality");
            byCall.AddVar1Value("XX", Color.Red);
            byCall.AddVar1Value("YY", Color.Blue);
            byCall.AddVar2Value("Pass", Color.Empty);
            // Sets only the YY/Pass cell. XX/Pass is never set, and after reading back it gives
            // red, the colour XX was added with.
            byCall.SetLookupColor("YY", "Pass", Color.Orange);

            ColorLookupScheme scheme = new ColorLookupScheme();
            scheme.AddColorVariable("Background", Color.White);
            scheme.ColorLookupTables.Add(byType);
            scheme.ColorLookupTables.Add(byCall);
            string file = Path.Combine(DataModelChipRunSupport.NewTempDir(), "scheme.xml");
            Assert.True(scheme.SaveToFile(file));

            // The scheme is rebuilt from the file alone, so every assertion below checks what was
            // saved.
            ColorLookupScheme read = ColorLookupScheme.ReadFromFile(file);
            Assert.NotNull(read);
            Assert.Equal(Color.White.ToArgb(), read.GetVariableColor("Background").ToArgb());
            Assert.Equal(Color.Green.ToArgb(), read.GetLookupTable("Sample Type").GetLookupColor("Unknown").ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), read.GetLookupTable("Sample Type").GetLookupColor("NTC").ToArgb());
            Assert.Equal(Color.Orange.ToArgb(), read.GetLookupTable("Call").GetLookupColor("YY", "Pass").ToArgb());
            Assert.Equal(Color.Red.ToArgb(), read.GetLookupTable("Call").GetLookupColor("XX", "Pass").ToArgb());
        }

        // The icons of sample types, detector types and calls.
        [Fact]
        public void IconsForTypesAndCalls()
        {
            Image ntc = IconManager.GetSampleTypeImage("NTC", VelnoRiaApplications.GeneExpression);
            Assert.NotNull(ntc);
            Assert.Equal(new Size(16, 16), ntc.Size);
            // Lookup by name and lookup by enum return the very same Image instance for NTC.
            Assert.Same(ntc, IconManager.GetSampleTypeImage(eDNASampleType.NTC, VelnoRiaApplications.GeneExpression));
            Assert.NotSame(ntc, IconManager.GetSampleTypeImage(eDNASampleType.Unknown, VelnoRiaApplications.GeneExpression));
            // An unknown type name yields null rather than a default icon.
            Assert.Null(IconManager.GetSampleTypeImage("NoSuchType", VelnoRiaApplications.GeneExpression));
            Assert.NotNull(IconManager.GetDetectorTypeImage("Reference", VelnoRiaApplications.GeneExpression));

            Image flag = IconManager.GetClassificationImage(IconManager.eClassificationImages.eAutoCallFail, VelnoRiaApplications.DID);
            Assert.Equal("Flag", flag.Tag);
            int id = 0;
            // The sorting ID is found from the bitmap returned by the icon manager. For an
            // auto-call failure it is 3.
            Assert.True(IconManager.GetClassificationImageSortingID((Bitmap)flag, ref id));
            Assert.Equal(3, id);
            // A bitmap the manager did not hand out gives false and resets the ID to -1.
            Assert.False(IconManager.GetClassificationImageSortingID(new Bitmap(16, 16), ref id));
            Assert.Equal(-1, id);
        }

        // Node numbering of finite-element grids, 4- and 9-node, on a grid that is not square.
        [Fact]
        public void NodeMapNumbersNodes()
        {
            NodeMap four = new NodeMap(2, 3, 4);
            // A 2-row by 3-column element grid with 4-node elements has (2+1) x (3+1) = 12 nodes.
            Assert.Equal(12, four.NumberOfNodes);
            // element 4 (row 1, column 1) of a 2 x 3 grid: node rows are 4 nodes wide
            Assert.Equal(new[] { 5, 6, 10, 9 }, Row(four.LocalToGlobal, 4, 4));
            // Element 5 is row 1, column 2. Its corners run 6, 7 on the lower node row and 11, 10
            // on the upper one, going counter-clockwise.
            Assert.Equal(new[] { 6, 7, 11, 10 }, Row(four.LocalToGlobal, 5, 4));
            // Global node 10 is local index 2 of element 4. Node 0 lies outside that element, so
            // the lookup gives -1.
            Assert.Equal(2, four.GlobalNodeToLocalNodeIndex(4, 10));
            Assert.Equal(-1, four.GlobalNodeToLocalNodeIndex(4, 0));

            NodeMap nine = new NodeMap(2, 3, 9);
            // 9-node elements put a node between every pair, so the grid has (2*2+1) x (2*3+1) = 5
            // x 7 = 35 nodes, in rows 7 wide.
            Assert.Equal(35, nine.NumberOfNodes);
            // Element 4 starts at node 2*7+2 = 16. Its corners are 16, 18, 32 and 30, then the
            // edge midpoints 17, 25, 31 and 23, then the centre 3*7+3 = 24.
            Assert.Equal(new[] { 16, 18, 32, 30, 17, 25, 31, 23, 24 }, Row(nine.LocalToGlobal, 4, 9));
        }

        // Genotype cluster statistics: centre and covariance from the sums, points removed again.
        [Fact]
        public void ClusterStatisticsAccumulate()
        {
            IndvClusterInfo cluster = new IndvClusterInfo();
            cluster.Increment(1, 2);
            cluster.Increment(3, 4);
            cluster.Increment(5, 6);
            // The centre is read after Update, once the three points (1,2), (3,4) and (5,6) are
            // in.
            cluster.Update(false);
            Assert.Equal(new[] { 3.0, 4.0 }, cluster.AlleleBasedCenter);
            double[,] cov = cluster.GetPoolCovariance();
            // The x deviations from 3 are -2, 0 and 2. Their squares sum to 8, and dividing by the
            // 3 points gives 8/3. The xy products also sum to 8, so cov[0,1] is 8/3 too.
            Assert.Equal(8.0 / 3, cov[0, 0], 9);
            Assert.Equal(8.0 / 3, cov[0, 1], 9);

            IndvClusterInfo other = new IndvClusterInfo();
            other.Increment(7, 8);
            // Adding the cluster that holds (7,8) makes four points. The centre becomes (16/4,
            // 20/4) = (4, 5).
            cluster.Add(other);
            cluster.Update(false);
            Assert.Equal(new[] { 4.0, 5.0 }, cluster.AlleleBasedCenter);
            cluster.Subtract(other);
            // Removing (7,8) and then (5,6) leaves (1,2) and (3,4), with centre (2, 3).
            cluster.Decrement(5, 6);
            cluster.Update(false);
            Assert.Equal(new[] { 2.0, 3.0 }, cluster.AlleleBasedCenter);
            // The clone carries the remaining point count of 2.
            Assert.Equal(2, cluster.Clone().numPoints);
        }

        /// <summary>
        /// Copies one row of a 2-D table into a flat array, so it can be compared with an int[]
        /// literal. Width must not exceed the table's column count.
        /// </summary>
        private static int[] Row(int[,] table, int row, int width)
        {
            int[] r = new int[width];
            for (int i = 0; i < width; i++)
            {
                r[i] = table[row, i];
            }
            return r;
        }
    }
}
