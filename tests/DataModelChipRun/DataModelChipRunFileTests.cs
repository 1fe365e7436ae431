/*
 * Round-trips chip runs through their .bml files and the helpers around them. The tests cover save
 * and open, lock files, templates, older or refused file contents, end-point conversion and runs
 * rebuilt from image files. They also cover 16-bit TIFF load, save and crop, dose-meter
 * normalisation, and the comment keys and heat-map order kept with a run. Most tests build a run
 * through DataModelChipRunSupport in a new temporary folder, save it, close it and reopen the file
 * to check what survived. WriteTiff16 and Entry write a minimal TIFF by hand, so image loading is
 * checked against known pixel values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Images;
using Xunit;

namespace Pelmemex.Tests.DataModelChipRun
{
    /// <summary>
    /// Shares the DataModelChipRun collection, so xUnit does not run these tests in parallel with
    /// the other classes in that collection.
    /// </summary>
    [Collection("DataModelChipRun")]
    public class DataModelChipRunFileTests
    {
        // Create a run through ChipRunControl, save it, open it again with its lock file,
        // save it as a new template.
        [Fact]
        public void CreateSaveOpenLockAndTemplate()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            run.SystemID = "SYS1";
            // One cycle gives two images, ROX then FAM-MGB.
            DataModelChipRunSupport.AddImages(run, 1);
            Assert.Equal(VelnoRiaApplications.GeneExpression, run.ApplicationType);
            Assert.True(ChipRunControl.GetSingleton().IsApplicationTypeAllowed(VelnoRiaApplications.SNP));
            Assert.False(ChipRunControl.GetSingleton().IsApplicationTypeAllowed(VelnoRiaApplications.DID));

            string file = Path.Combine(dir, "ChipRun.bml");
            Assert.True(ChipRun.CanSaveNewChipRunTo(file));
            // Saved through the control singleton rather than ChipRun.SaveAs; the checks after
            // reopening show this run is what it wrote.
            Assert.True(ChipRunControl.GetSingleton().WriteSerialization(file));
            // Closed first, so the checks below come from the file and not from this object.
            run.CloseFile();

            ChipRun opened = ChipRun.Open(file);
            Assert.NotNull(opened);
            Assert.False(opened.IsReadOnly);
            Assert.Equal(run.Barcode, opened.Barcode);
            Assert.Equal("Demo3x2", opened.chipDefinition.Type);
            Assert.Equal("ROX", opened.PassiveReferenceDye.Name);
            Assert.Equal("FAM-MGB", opened.probeTypeArray[0].Name);
            // Reading the file back gives both images, with file names of the form dye_cycle.tif.
            Assert.Equal(2, opened.iNumOfImageData);
            Assert.Equal("FAM-MGB_0.tif", ((BMImage)opened.ImageDataArrayList[1]).FileName);

            // The lock file is the run's path plus ".lock", and RemoveChipRunLockFile deletes it
            // again.
            Assert.True(opened.CreateChipRunLockFile());
            Assert.True(File.Exists(file + ".lock"));
            opened.RemoveChipRunLockFile();
            Assert.False(File.Exists(file + ".lock"));

            string template = Path.Combine(dir, "Template.bml");
            // The template keeps the dyes but drops images and the system ID; the run it came from
            // still holds its two images after closing.
            Assert.True(ChipRun.SaveAsNewTemplate(opened, template));
            opened.CloseFile();
            Assert.Equal(2, opened.iNumOfImageData);
            ChipRun fromTemplate = ChipRun.Open(template);
            Assert.NotNull(fromTemplate);
            fromTemplate.CloseFile();
            Assert.Equal(0, fromTemplate.iNumOfImageData);
            Assert.Equal("", fromTemplate.SystemID);
            Assert.Equal("FAM-MGB", fromTemplate.probeTypeArray[0].Name);
            Assert.True(ChipRun.IsNewChipRun(fromTemplate));
        }

        // SaveAsNewTemplate leaves the run on its own file: a later save of the run
        // must not write the run's images into the template.
        [Fact]
        public void SaveAsNewTemplateKeepsRunOnItsOwnFile()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            run.SystemID = "SYS1";
            DataModelChipRunSupport.AddImages(run, 1);
            string file = Path.Combine(dir, "ChipRun.bml");
            Assert.True(ChipRun.SaveAs(run, file));

            string template = Path.Combine(dir, "Template.bml");
            // After the template save the run still names its own file. The next SaveAs therefore
            // rewrites ChipRun.bml, and the template reopened below still has no images and no
            // system ID.
            Assert.True(ChipRun.SaveAsNewTemplate(run, template));
            Assert.Equal(file, run.Filename);
            Assert.True(ChipRun.SaveAs(run, run.Filename));
            run.CloseFile();

            ChipRun fromTemplate = ChipRun.Open(template);
            Assert.NotNull(fromTemplate);
            fromTemplate.CloseFile();
            Assert.Equal(0, fromTemplate.iNumOfImageData);
            Assert.Equal("", fromTemplate.SystemID);
        }

        // A run holding a composite written before ChipRunNames existed still opens.
        [Fact]
        public void RunWithOldCompositeOpens()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            // Only ChipRunFileNames is set, as in a composite written without ChipRunNames; after
            // opening, the count of sample runs matches the two file names.
            RealTimeAppData app = new RealTimeAppData();
            app.CompositeChipRun = new CompositeChipRunData();
            app.CompositeChipRun.ChipRunFileNames = new[] { "a.bml", "b.bml" };
            run.ApplicationData = app;
            string file = Path.Combine(dir, "ChipRun.bml");
            Assert.True(ChipRun.SaveAs(run, file));
            run.CloseFile();

            ChipRun opened = ChipRun.Open(file);
            Assert.NotNull(opened);
            opened.CloseFile();
            Assert.Equal(2, ((RealTimeAppData)opened.ApplicationData).CompositeChipRun.nSampleChipRuns);
        }

        // A run file that holds a type which is not run data is refused, not built.
        [Fact]
        public void RunHoldingAForeignTypeIsRefused()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            run.Params = new ParameterCollection();
            // A StringCollection parameter puts a type that is not run data into the file: saving
            // succeeds, but Open returns null.
            run.Params.Add(new Parameter("names", new System.Collections.Specialized.StringCollection()));
            string file = Path.Combine(dir, "ChipRun.bml");
            Assert.True(ChipRun.SaveAs(run, file));
            run.CloseFile();

            Assert.Null(ChipRun.Open(file));
        }

        // ReleaseSingleton must leave a working lock: the next GetSingleton gives a new control.
        [Fact]
        public void ReleasedSingletonCanBeRecreated()
        {
            ChipRunControl first = ChipRunControl.GetSingleton();
            ChipRunControl.ReleaseSingleton();
            ChipRunControl next = ChipRunControl.GetSingleton();
            Assert.NotNull(next);
            // A different instance shows that the release cleared the old control and GetSingleton
            // built a new one.
            Assert.NotSame(first, next);
        }

        // Keep one cycle of a run in a new folder (ChipRun.bml and Data/ beside it).
        [Fact]
        public void ConvertToEndPointKeepsOneCycle()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            // Three cycles give six images, ROX_0 to ROX_2 and FAM-MGB_0 to FAM-MGB_2.
            DataModelChipRunSupport.AddImages(run, 3);
            // Data/ beside ChipRun.bml gets one small file per image, so the conversion has image
            // files to copy.
            Directory.CreateDirectory(Path.Combine(dir, "Data"));
            foreach (BMImage image in run.ImageDataArrayList)
            {
                File.WriteAllText(Path.Combine(dir, "Data", image.FileName), image.FileName);
            }
            Assert.True(ChipRun.SaveAs(run, Path.Combine(dir, "ChipRun.bml")));
            Assert.False(run.IsEndPointRun);

            string outDir = Path.Combine(dir, "EndPoint");
            string error = "";
            // With 2, the images kept are the _1 files (cycle index 1, the second of three); no _0
            // file reaches the output.
            Assert.True(run.ConvertToEndPoint(outDir, ref error, 2), error);
            run.CloseFile();

            // The run itself now holds only the kept cycle's two images and is marked end-point,
            // as is the run reopened from the new folder.
            Assert.Equal(2, run.iNumOfImageData);
            Assert.True(run.IsEndPointRun);
            Assert.True(File.Exists(Path.Combine(outDir, "Data", "ROX_1.tif")));
            Assert.True(File.Exists(Path.Combine(outDir, "Data", "FAM-MGB_1.tif")));
            Assert.False(File.Exists(Path.Combine(outDir, "Data", "ROX_0.tif")));
            ChipRun endPoint = ChipRun.Open(Path.Combine(outDir, "ChipRun.bml"));
            Assert.NotNull(endPoint);
            endPoint.CloseFile();
            Assert.True(endPoint.IsEndPointRun);
            Assert.Equal("FAM-MGB_1.tif", ((BMImage)endPoint.ImageDataArrayList[1]).FileName);
        }

        // A conversion refused at once (the output folder already holds a run) leaves that
        // folder's run file and images as they were.
        [Fact]
        public void ConvertToEndPointRefusedLeavesOutputFolder()
        {
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            DataModelChipRunSupport.AddImages(run, 2);
            string outDir = DataModelChipRunSupport.NewTempDir();
            // The output folder already holds a ChipRun.bml and a Data/ROX_0.tif, which the
            // conversion would otherwise write.
            string existing = DataModelChipRunSupport.WriteFile(outDir, "ChipRun.bml", "run");
            Directory.CreateDirectory(Path.Combine(outDir, "Data"));
            string image = DataModelChipRunSupport.WriteFile(Path.Combine(outDir, "Data"), "ROX_0.tif", "image");

            string error = "";
            // Called without a cycle; the refusal must come before anything in the folder is
            // replaced.
            Assert.False(run.ConvertToEndPoint(outDir, ref error));
            Assert.Contains("already exists", error);
            Assert.True(File.Exists(existing));
            Assert.True(File.Exists(image));
        }

        // A run rebuilt from image files keeps the images in acquisition order,
        // cycle by cycle (index = cycle * dyes + dye), as the rest of ChipRun reads them.
        [Fact]
        public void RunFromImagesIsOrderedCycleByCycle()
        {
            ChipRun template = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            // Four names given dye by dye (both ROX cycles, then both FAM cycles) for 2 dyes and 2
            // cycles.
            ChipRun run = ChipRun.CreatedNewChipRunFromImages(template, new[] { "ROX", "FAM" }, 2,
                new[] { "rox0.tif", "rox1.tif", "fam0.tif", "fam1.tif" });
            Assert.NotNull(run);
            Assert.Equal(4, run.iNumOfImageData);
            // Stored cycle by cycle at cycle * 2 + dye, so rox1 moves from 1 to 2 and fam0 from 2
            // to 1; DataIndex is the cycle, i / 2.
            string[] expected = { "rox0.tif", "fam0.tif", "rox1.tif", "fam1.tif" };
            for (int i = 0; i < expected.Length; i++)
            {
                BMImage image = (BMImage)run.ImageDataArrayList[i];
                Assert.Equal(expected[i], image.FileName);
                Assert.Equal(i / 2, image.DataIndex);
            }
            Assert.Equal(2, run.GetNumOfImageSets());
        }

        // Save a 16-bit TIFF, load it back, crop it through crop.txt, find the run's image set.
        [Fact]
        public void ImagesLoadSaveCropAndImageSets()
        {
            string dir = DataModelChipRunSupport.NewTempDir();
            string dataDir = Path.Combine(dir, "Data");
            Directory.CreateDirectory(dataDir);
            // 4 x 3 pixels, value 100 * row + column: rows rise monotonically, so the EP1 median
            // filter applied to small images leaves them unchanged.
            ushort[] pixels = new ushort[12];
            for (int i = 0; i < pixels.Length; i++)
            {
                // For example, i = 6 is row 1, column 2, value 1102.
                pixels[i] = (ushort)(1000 + 100 * (i / 4) + i % 4);
            }
            string first = Path.Combine(dir, "first.tif");
            WriteTiff16(first, 4, 3, pixels);

            BMImage image = new BMImage();
            // On failure, the last load error becomes the message.
            Assert.True(image.LoadFromFile(first), ImageBase.GetLastLoadFileError());
            Assert.Equal(4, image.size.Width);
            Assert.Equal(3, image.size.Height);
            Assert.Equal(pixels, (ushort[])image.PixelData);

            string copy = Path.Combine(dataDir, "ROX_0.tif");
            // Written into Data/ as ROX_0.tif, the first image name a one-cycle run expects there.
            Assert.True(image.SaveAs(copy));
            BMImage reloaded = new BMImage();
            Assert.True(reloaded.LoadFromFile(copy));
            Assert.Equal(pixels, (ushort[])reloaded.PixelData);

            // a crop that ends exactly at the right and bottom edges
            File.WriteAllText(Path.Combine(dataDir, "crop.txt"), string.Join(Utilities.CSVDelimitor(), new[] { "1", "1", "3", "2" }));
            // crop.txt beside the image holds four numbers joined by the CSV delimiter. With 1, 1,
            // 3, 2 the load keeps a 3 x 2 window starting at column 1, row 1, which reaches the
            // last column and row.
            BMImage cropped = new BMImage();
            Assert.True(cropped.LoadFromFile(copy));
            Assert.Equal(3, cropped.size.Width);
            Assert.Equal(2, cropped.size.Height);
            ushort[] croppedPixels = (ushort[])cropped.PixelData;
            // Only the first six values are compared: the window read row by row, 1101 to 1103 and
            // 1201 to 1203.
            Assert.Equal(new ushort[] { 1101, 1102, 1103, 1201, 1202, 1203 }, new List<ushort>(croppedPixels).GetRange(0, 6).ToArray());
            // Deleted before the run's images are written into the same folder.
            File.Delete(Path.Combine(dataDir, "crop.txt"));

            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            DataModelChipRunSupport.AddImages(run, 1);
            // The run's one cycle needs ROX_0.tif and FAM-MGB_0.tif in Data/ beside the saved run,
            // which is where GetImageSet finds them.
            Assert.True(image.SaveAs(Path.Combine(dataDir, "FAM-MGB_0.tif")));
            Assert.True(ChipRun.SaveAs(run, Path.Combine(dir, "ChipRun.bml")));
            run.CloseFile();
            Assert.Equal(1, run.GetNumOfImageSets());
            string[] set = run.GetImageSet(0);
            Assert.NotNull(set);
            Assert.Equal(Path.Combine(dataDir, "ROX_0.tif"), set[0]);
            Assert.Equal(Path.Combine(dataDir, "FAM-MGB_0.tif"), set[1]);
        }

        // Each image's dose-meter reading is divided by the average reading of its dye.
        [Fact]
        public void DoseMeterReadingsNormalisedPerDye()
        {
            ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
            DataModelChipRunSupport.AddImages(run, 2);
            // Image order is ROX c0, FAM c0, ROX c1, FAM c1. The ROX average (1 + 3) / 2 = 2 gives
            // 0.5 and 1.5, and the FAM average (4 + 12) / 2 = 8 also gives 0.5 and 1.5.
            double[] readings = { 1.0, 4.0, 3.0, 12.0 };
            for (int i = 0; i < readings.Length; i++)
            {
                ((BMImage)run.ImageDataArrayList[i]).DoseMeterReading = readings[i];
            }
            run.CalculateNormalizedDoseMeterValues();
            double[] expected = { 0.5, 0.5, 1.5, 1.5 };
            for (int i = 0; i < expected.Length; i++)
            {
                // Compared to 12 decimal places.
                Assert.Equal(expected[i], ((BMImage)run.ImageDataArrayList[i]).NormalizedDoseMeterReading, 12);
            }
        }

        // Per-chamber comments, the heat-map order and the default accelerator keys
        // travel with the run file; the defaults file sits in its defaults folder.
        [Fact]
        public void CommentsKeysAndHeatMapLayoutTravelWithTheRun()
        {
            // The defaults file sits in a shared defaults folder, so the finally block deletes it
            // whatever the outcome.
            string defaults = Path.Combine(DATA_FILE_PATH.DefaultChipRunCommentsAcceleratorKeysDirector, "DefaultChipRunCommentsAcceleratorKeys.dft");
            try
            {
                // Ten key strings with one used flag each: key 1 is "bubble" and key 2 is "dust",
                // and key 2 is flagged unused.
                string[] keys = { "", "bubble", "dust", "", "", "", "", "", "", "" };
                bool[] used = { false, true, false, true, true, true, true, true, true, true };
                Assert.True(ChipRunCommentsAcceleratorKeys.SaveAsDefault(new ChipRunCommentsAcceleratorKeys(keys, used)));
                Assert.True(File.Exists(defaults));
                Assert.Equal("dust", ChipRunCommentsAcceleratorKeys.GetDefault().AcceleratorKeyStrings[2]);

                string dir = DataModelChipRunSupport.NewTempDir();
                ChipRun run = DataModelChipRunSupport.NewRun(VelnoRiaApplications.GeneExpression, "FAM-MGB");
                CustomHeatMapLayout layout = new CustomHeatMapLayout();
                // Row and column orders are permutations of the chip's rows and columns, and they
                // must come back from the file unchanged.
                layout.SetRowOrder(new List<int> { 2, 0, 1 });
                layout.SetColumnOrder(new List<int> { 1, 0 });
                run.CustomHeatMapLayout = layout;
                string file = Path.Combine(dir, "ChipRun.bml");
                Assert.True(ChipRun.SaveAs(run, file));
                run.CloseFile();

                ChipRun opened = ChipRun.Open(file);
                opened.CloseFile();
                Assert.Equal(new List<int> { 2, 0, 1 }, opened.CustomHeatMapLayout.GetRowOrder());
                Assert.Equal(new List<int> { 1, 0 }, opened.CustomHeatMapLayout.GetColumnOrder());
                // The reopened run's comments carry the keys saved as defaults before the run was
                // made.
                ChipRunComments comments = opened.ChipRunComments;
                Assert.Equal("bubble", comments.AcceleratorKeyStrings[1]);
                Assert.False(comments.AcceleratorUsedFlags[2]);
                // The indexer takes [column, row]; a column equal to NumberOfChamberColumns is one
                // past the end and throws.
                comments[1, 2] = "bubble";
                Assert.Equal("bubble", comments[1, 2]);
                Assert.Throws<Exception>(() => comments[comments.NumberOfChamberColumns, 0]);

                string saved = Path.Combine(dir, "keys.dft");
                // Saving the run's keys to their own file and opening it again gives back the same
                // ten strings.
                Assert.True(ChipRunCommentsAcceleratorKeys.SaveAs(comments.ChipRunCommentsAcceleratorKeys, saved));
                Assert.Equal(keys, ChipRunCommentsAcceleratorKeys.Open(saved).AcceleratorKeyStrings);
            }
            finally
            {
                // Runs even when an assert fails, so no defaults file is left for other tests.
                File.Delete(defaults);
            }
        }

        // An uncompressed little-endian grayscale TIFF, one strip.
        private static void WriteTiff16(string path, int width, int height, ushort[] pixels)
        {
            // Layout: an 8-byte header, one IFD at offset 8, then the pixel strip.
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                const int entries = 9;
                // 8 + 2 + 9 * 12 + 4 = 122 (header, entry count, nine 12-byte entries, next-IFD
                // offset), so the pixel data starts at byte 122.
                int dataOffset = 8 + 2 + entries * 12 + 4;
                // "II" marks little-endian, 42 is the TIFF magic number, and 8 is the offset of
                // the first IFD.
                w.Write((byte)'I'); w.Write((byte)'I'); w.Write((ushort)42); w.Write((uint)8);
                w.Write((ushort)entries);
                // Tags in ascending order: width, height, 16 bits per sample, no compression,
                // black-is-zero grayscale, strip offset, one sample per pixel, every row in one
                // strip, and strip byte count width * height * 2.
                Entry(w, 256, 3, (uint)width);
                Entry(w, 257, 3, (uint)height);
                Entry(w, 258, 3, 16);
                Entry(w, 259, 3, 1);
                Entry(w, 262, 3, 1);
                Entry(w, 273, 4, (uint)dataOffset);
                Entry(w, 277, 3, 1);
                Entry(w, 278, 3, (uint)height);
                Entry(w, 279, 4, (uint)(width * height * 2));
                // A next-IFD offset of 0 ends the chain after this one image.
                w.Write((uint)0);
                // BinaryWriter writes each ushort little-endian, row by row, matching the "II"
                // header.
                foreach (ushort p in pixels)
                {
                    w.Write(p);
                }
            }
        }

        /// <summary>
        /// Writes one 12-byte IFD entry with a count of 1. A SHORT value (type 3) takes the first
        /// two bytes of the 4-byte value field, padded with zero; a LONG value (type 4) fills the
        /// field.
        /// </summary>
        private static void Entry(BinaryWriter w, ushort tag, ushort type, uint value)
        {
            w.Write(tag); w.Write(type); w.Write((uint)1);
            if (type == 3)
            {
                w.Write((ushort)value); w.Write((ushort)0);
            }
            else
            {
                w.Write(value);
            }
        }
    }
}
