using System;
using System.IO;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.DataModel.Images;
using Xunit;

namespace Pelmemex.Tests.DataModelChipRun
{
    // The chip-run jobs share process-wide state (the ChipRunControl singleton, the loaded chip
    // definitions, the PlateReader and the chemistry registry), so their tests run one at a time.
    [CollectionDefinition("DataModelChipRun")]
    public class DataModelChipRunCollection
    {
    }

    internal static class DataModelChipRunSupport
    {
        public const string DemoChipType = "Demo3x2";

        public static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "dmchiprun-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // A fresh copy of the shipped chip definition (3 sample rows x 2 assay columns, one block).
        public static ChipDefinition LoadDemoChip()
        {
            ChipDefinition def = null;
            string file = Path.Combine(DATA_FILE_PATH.ChipDefinitionDirectory, DemoChipType + ".xml");
            Assert.True(VelnoRiaChip.LoadChipDefinition(file, ref def), "cannot load " + file);
            return def;
        }

        // A new run created the way acquisition creates it, through the ChipRunControl singleton.
        public static ChipRun NewRun(VelnoRiaApplications app, params string[] probeTypes)
        {
            ChipRunControl control = ChipRunControl.GetSingleton();
            control.CreateChipRun();
            control.chipDefinition = LoadDemoChip();
            control.CCDCamera = new CameraBase();
            control.ApplicationType = app;
            Assert.True(control.InitChipRunApplicationType());
            control.Barcode = "DEMO-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            control.Name = "run";
            ChipRun run = control.GetCurrentChipRun();
            Assert.True(run.CreatePassiveReferenceDye("ROX"));
            Assert.True(run.CreateProbeTypes(probeTypes.Length > 0 ? probeTypes : new[] { "FAM-MGB" }));
            return run;
        }

        // Adds one image per dye (passive reference first) for each cycle, in acquisition order.
        public static void AddImages(ChipRun run, int cycles)
        {
            ChipRunControl control = ChipRunControl.GetSingleton();
            Assert.Same(run, control.GetCurrentChipRun());
            for (int c = 0; c < cycles; c++)
            {
                for (int d = 0; d <= run.probeTypeArray.Length; d++)
                {
                    Dye dye = d == 0 ? run.PassiveReferenceDye : run.probeTypeArray[d - 1].ReporterDye;
                    BMImage image = new BMImage();
                    image.DyeUsed = dye;
                    image.DataIndex = c;
                    image.ImageType = ImageBase.eImageType.Data;
                    image.FileName = dye.Name + "_" + c + ".tif";
                    control.Insert(image);
                }
            }
        }

        public static string WriteFile(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, text.Replace("\r\n", "\n"));
            return path;
        }

        // Sample plate CSV over the chip inlets: one line "inlet,name,concentration,type,id" each.
        public static string SampleCsv(string dir, params string[] wells)
        {
            return WriteFile(dir, "samples.csv",
                "File Format,Sample Format V1.0\nPlate Name,SP\nBarcode ID,SPB\nDescription,d\nPlate Type,Inlets\n\n" +
                "Well Location,Sample Name,Sample Concentration,Sample Type,Sample ID\n" + string.Join("\n", wells) + "\n");
        }

        // Detector (assay) plate CSV over the chip inlets for one probe type: "inlet,name,type" each.
        public static string DetectorCsv(string dir, string probeType, params string[] wells)
        {
            return WriteFile(dir, "assays.csv",
                "File Format,Detector Format V1.0\nPlate Name,AP\nBarcode ID,APB\nDescription,d\nPlate Type,Inlets\n\n" +
                "Probe Type," + probeType + "\nWell Location,Detector Name,Detector Type\n" + string.Join("\n", wells) + "\n");
        }

        // A gene-expression run on the demo chip with its 3 samples and 2 assays annotated.
        public static ChipRun NewAnnotatedRun(string dir)
        {
            ChipRun run = NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            Assert.True(run.LoadSampleContainerFromCSV(SampleCsv(dir, "1,S1,1,Unknown,ID1", "2,S2,2,Unknown,ID2", "3,NTC1,1,NTC,ID3")));
            Assert.True(run.LoadReagentContainerFromCSV(DetectorCsv(dir, "FAM-MGB", "1,GAPDH,Test", "2,ACTB,Test")));
            return run;
        }
    }
}
