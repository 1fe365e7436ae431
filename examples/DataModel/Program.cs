/*
 * Drives the data model end to end in a fixed order: the run taken from the singleton controller
 * gets the chip and camera before its application type is initialised, then a reference dye, a
 * probe type and sample names from a CSV are added, the run is written, closed and reopened from
 * disk, and each chamber of a two-by-three grid is mapped back to its inlets and sample name.
 */
using System;
using System.IO;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.AcquisitionDataType;
using Pelmemex.VelnoRia.DataModel.Images;

// Loads the shipped chip definitions, creates a run on the demo chip through ChipRunControl,
// names its samples from a plate CSV, saves the run, opens it again and prints which sample
// and assay inlet feed each chamber.
class Program
{
    static int Main()
    {
        VelnoRiaChip chips = new VelnoRiaChip();
        // A false result ends the program with exit code 1 before GetChipDef looks up the demo
        // chip among the retrieved definitions.
        if (!chips.RetrieveChipDefinitions())
        {
            Console.WriteLine("no chip definitions in " + chips.ChipDefinitionPath);
            return 1;
        }
        ChipDefinition chip = VelnoRiaChip.GetChipDef("Demo3x2");
        Console.WriteLine("chip {0}: {1} sample inlets, {2} assay inlets", chip.Type,
            chip.sampleContainer.iNumberOfWells, chip.reagentContainer.iNumberOfWells);

        ChipRunControl control = ChipRunControl.GetSingleton();
        control.chipDefinition = chip;
        control.CCDCamera = new CameraBase();
        control.InitChipRunApplicationType();
        control.Barcode = "DEMO-0001";
        ChipRun run = control.GetCurrentChipRun();
        run.CreatePassiveReferenceDye("ROX");
        run.CreateProbeTypes(new[] { "FAM-MGB" });

        // A new GUID in the folder name gives each run its own temp folder.
        string dir = Path.Combine(Path.GetTempPath(), "datamodel-example-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string csv = Path.Combine(dir, "samples.csv");
        File.WriteAllText(csv, "File Format,Sample Format V1.0\nPlate Name,Plate 1\nBarcode ID,P1\nDescription,\nPlate Type,Inlets\n\n" +
            "Well Location,Sample Name,Sample Concentration,Sample Type\n1,Liver,1,Unknown\n2,Kidney,1,Unknown\n3,Water,1,NTC\n");
        run.LoadSampleContainerFromCSV(csv);

        string file = Path.Combine(dir, "ChipRun.bml");
        control.WriteSerialization(file);
        // The written run is closed, and the reopened copy is closed as well before its barcode,
        // application type and sample names are printed.
        run.CloseFile();
        ChipRun opened = ChipRun.Open(file);
        opened.CloseFile();
        Console.WriteLine("run {0} ({1}) saved and opened from {2}", opened.Barcode,
            ChipRun.GetApplicationTypeName(opened.ApplicationType), file);

        ChamberLocator locator = new ChamberLocator(opened.chipDefinition, 0);
        for (int y = 0; y < 3; y++)
        {
            for (int x = 0; x < 2; x++)
            {
                // Item1 is the assay inlet and Item2 the sample inlet, both zero-based; adding 1
                // prints them from 1, as the CSV numbers its well locations.
                Tuple<int, int> inlets = locator.ImageToInlet(x, y);
                Console.WriteLine("chamber ({0},{1}): assay inlet {2}, sample inlet {3} = {4}", x, y,
                    inlets.Item1 + 1, inlets.Item2 + 1, opened.GetSampleName(x, y));
            }
        }
        return 0;
    }
}
