/*
 * Covers the registry helpers and the grid copy-paste handler. The registry test swaps
 * RegistryAccess.ApplicationKey for a unique name, then stores, reads and deletes values under it
 * and remembers a file dialog folder. It removes the whole key afterwards. The clipboard tests
 * fill a 2 by 2 handler, copy all or part of it, and paste into a fresh handler. One pasted block
 * has a label that needs the item-selection dialog, and another has two items alternating row by
 * row. Both tests touch process-wide state (the application key and the clipboard), hence the
 * sequential collection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Pelmemex.VelnoRia.Common;
using Pelmemex.VelnoRia.Common.CopyPasteManager;
using Xunit;

namespace Pelmemex.Tests.Common
{
    [Collection("Common.Sequential")]
    public class CommonRegistryAndClipboardTests
    {
        [Fact]
        public void CommonRegistry_KeepsSettingsAndRememberedFolders()
        {
            string savedKey = RegistryAccess.ApplicationKey;
            // A fresh GUID-based key keeps this run from reading or overwriting the real
            // application's settings or those of an earlier run.
            RegistryAccess.ApplicationKey = "Test" + Guid.NewGuid().ToString("N");
            try
            {
                Assert.True(RegistryAccess.SetValue(RegistryAccess.LastProjectPath, "/data/run1"));
                string value;
                Assert.True(RegistryAccess.GetValue(RegistryAccess.LastProjectPath, out value));
                Assert.Equal("/data/run1", value);
                RegistryAccess.SetValue(RegistryAccess.SaveCalImages, "True");
                Assert.True(RegistryAccess.IsValueTrue(RegistryAccess.SaveCalImages));
                // A value written straight into the Cal subkey is read back through the overload
                // that takes a value name and a subkey name.
                using (RegistryKey sub = RegistryAccess.GetSubKey(RegistryAccess.ApplicationKey + @"\Cal"))
                    sub.SetValue("Gain", 7);
                int gain;
                Assert.True(RegistryAccess.GetValue("Gain", "Cal", out gain));
                Assert.Equal(7, gain);
                RegistryAccess.DeleteValue(RegistryAccess.LastProjectPath);
                Assert.False(RegistryAccess.GetValue(RegistryAccess.LastProjectPath, out value));

                // Saving under /tmp/plates/p1.csv records its folder, which the open dialog later
                // takes as InitialDirectory in place of the /tmp fallback.
                using (var dialog = new SaveFileDialog { FileName = "/tmp/plates/p1.csv" })
                    Utilities.SaveFileDialogPath(dialog, RegistryAccess.LastSamplePlatePath);
                using (var dialog = new OpenFileDialog())
                {
                    Utilities.InitFileDialogPath(dialog, RegistryAccess.LastSamplePlatePath, "/tmp");
                    Assert.Equal("/tmp/plates", dialog.InitialDirectory);
                }
            }
            finally
            {
                // false keeps the delete from throwing if the key was never created.
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Pelmemex\VelnoRia\" + RegistryAccess.ApplicationKey, false);
                RegistryAccess.ApplicationKey = savedKey;
            }
        }

        static CopyPasteHandler NewHandler()
        {
            // Each handler holds two items on a 2 by 2 grid with Silent set; Conc is typed double,
            // so pasted text becomes numbers.
            var handler = new CopyPasteHandler { MaxDataGridSize = new Size(2, 2), Silent = true };
            handler.AddDataItem("Sample");
            handler.AddDataItem("Conc").DataItemType = typeof(double);
            return handler;
        }

        [Fact]
        public void CommonCopyPaste_CopiesAndPastesGridBlocksWithItemDialog()
        {
            var all = new List<Point> { new Point(0, 0), new Point(1, 0), new Point(0, 1), new Point(1, 1) };
            CopyPasteHandler source = NewHandler();
            source.GetDataItem("Sample").DataArray[0, 0] = "S1"; source.GetDataItem("Sample").DataArray[0, 1] = "S2";
            source.GetDataItem("Sample").DataArray[1, 0] = "S3"; source.GetDataItem("Sample").DataArray[1, 1] = "S4";
            source.CopyDataItemsToClipboard(all);
            // The copied text starts with the item label on a line of its own.
            Assert.Equal("Sample", Clipboard.GetText().Split('\n')[0].Trim());

            CopyPasteHandler target = NewHandler();
            Assert.Equal(PasteHandlerResult.eSuccess, target.ProcessClipboard());
            // The assertions read DataArray as [row, column]: S4 was set at [1,1] in the source.
            Assert.Equal("S4", target.GetDataItem("Sample").DataArray[1, 1]);

            // a masked selection: only the diagonal is pasted
            var diagonal = new List<Point> { new Point(0, 0), new Point(1, 1) };
            source.CopyDataItemsToClipboard(diagonal);
            Assert.Equal(PasteHandlerResult.eSuccess, target.ProcessClipboard());
            Assert.Equal("S1", target.GetDataItem("Sample").DataArray[0, 0]);
            // The earlier full paste had put S2 at [0,1]; after the masked paste that cell is
            // null, so cells outside the selection are not carried over.
            Assert.Null(target.GetDataItem("Sample").DataArray[0, 1]);

            // a block of unknown label: the dialog names it Conc and drops one header row
            Clipboard.SetText("Concentration\n1\t2\n3\t4\n\n");
            // The dialog opens modally inside ProcessClipboard; a Windows Forms timer still ticks
            // on the dialog's message loop and can answer it.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    var dlg = f as PasteHandlerSelectDataItemDlg;
                    if (dlg == null) continue;
                    // Stopping first keeps later ticks from handling the dialog a second time.
                    timer.Stop();
                    ListBox list = null;
                    NumericUpDown rows = null;
                    foreach (Control c in dlg.Controls) { list = list ?? c as ListBox; rows = rows ?? c as NumericUpDown; }
                    list.SelectedIndex = list.Items.IndexOf(target.GetDataItem("Conc"));
                    // Dropping one header row leaves the Concentration line out, so the grid rows
                    // are 1 2 and 3 4.
                    rows.Value = 1;
                    dlg.DialogResult = DialogResult.OK;
                    return;
                }
            };
            timer.Start();
            Assert.Equal(PasteHandlerResult.eSuccess, target.ProcessClipboard());
            timer.Dispose();
            // Row 1, column 1 of that grid is 4, stored as a double.
            Assert.Equal(4.0, target.GetDataItem("Conc").DataArray[1, 1]);
        }

        [Fact]
        public void CommonCopyPaste_PastesInterleavedBlockWithOddRowCount()
        {
            CopyPasteHandler target = NewHandler();
            // With two labels the rows alternate Sample, Conc, Sample, and the row that would be
            // Conc's second row is missing.
            Clipboard.SetText("Sample\nConc\nS1\tS2\n1\t2\nS3\tS4\n\n");
            Assert.Equal(PasteHandlerResult.eSuccess, target.ProcessClipboard());
            Assert.Equal("S3", target.GetDataItem("Sample").DataArray[1, 0]);
            // Conc's first row, 1 2, gives 2.0 at [0,1], and Sample's second row, S3 S4, gives S3
            // at [1,0].
            Assert.Equal(2.0, target.GetDataItem("Conc").DataArray[0, 1]);
        }
    }
}
