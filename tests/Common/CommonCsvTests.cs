/*
 * Tests of CSVReaderWriter cover several cases: blank-line-separated blocks read from a file,
 * items looked up by header name or by row and column index under the row or column layout, files
 * written back and read again, and tab-separated clipboard text parsed into blocks the same way.
 * Each test writes its input through a CommonTempDir that its using block disposes at the end.
 */
using System.IO;
using System.Windows.Forms;
using Pelmemex.VelnoRia.Common;
using Xunit;

namespace Pelmemex.Tests.Common
{
    /// <summary>
    /// xUnit never runs two tests of one collection at the same time, so the process-wide clipboard
    /// used below is not touched by another test of this collection while it runs.
    /// </summary>
    [Collection("Common.Sequential")]
    public class CommonCsvTests
    {
        /// <summary>
        /// The blank line splits this text into two blocks: key,value header lines, then a table
        /// whose second data row quotes "S2, x" so the comma stays inside one cell.
        /// </summary>
        const string BlockCsv = "File Format,Digital Array Format V1.0\nDA Plate Name,P1\nBarcode ID,123\nDescription,d\nPlate Type,SBS96\n\n" +
                                "Well Location,Sample Name,Sample Concentration,Sample Type\n1,S1,1.0,Unknown\n2,\"S2, x\",2.0,NTC\n";

        [Fact]
        public void CommonCsv_ReadsWritesBlocksAndReadsClipboard()
        {
            using (var tmp = new CommonTempDir())
            {
                var csv = new CSVReaderWriter();
                Assert.True(csv.ReadFile(tmp.File("block.csv", BlockCsv)));
                Assert.Equal(2, csv.Blocks.Length);
                Assert.Equal(1, csv.GetBlockHeaderCount(0, CSVReaderWriter.Layout.eColumns, new[] { "File Format", "Plate Type" }));
                var block = csv.Blocks[1];
                // With row layout and one header row, "Sample Name" is found in the header line
                // and data rows count from 0 below it, so row 1 is the "2,\"S2, x\",2.0,NTC" line
                // and the item is the unquoted "S2, x".
                block.DataLayout = CSVReaderWriter.Layout.eRows;
                block.NumberOfHeaders = 1;
                string item;
                Assert.True(block.GetDataItem("Sample Name", 1, out item));
                Assert.Equal("S2, x", item);

                string written = tmp.File("out.csv");
                Assert.True(csv.WriteFile(written));
                var again = new CSVReaderWriter();
                // Getting "S2, x" back whole after the round trip shows that WriteFile quoted the
                // cell again. The return of this ReadFile is not asserted.
                again.ReadFile(written, true);
                Assert.Equal(2, again.Blocks.Length);
                again.Blocks[1].NumberOfHeaders = 1;
                Assert.True(again.Blocks[1].GetDataItem("Sample Name", 1, out item));
                Assert.Equal("S2, x", item);

                // Tabs split the cells and the blank line splits the blocks. With the block's
                // default header count, index (1, 1) of the second block is the "4" in the "3\t4"
                // line.
                Clipboard.SetText("A\tB\n1\t2\n\nC\tD\n3\t4\n");
                var clip = new CSVReaderWriter();
                Assert.True(clip.ReadClipboard());
                Assert.Equal(2, clip.Blocks.Length);
                Assert.True(clip.Blocks[1].GetDataItem(1, 1, out item));
                Assert.Equal("4", item);
            }
        }

        // A block written back keeps a row's empty first cell, in the row layout and, behind a
        // header column, in the column layout.
        [Fact]
        public void CommonCsv_EmptyFirstCellsKeepTheirColumns()
        {
            using (var tmp = new CommonTempDir())
            {
                // The grid has an empty corner cell and an empty cell in the r2 row. Each layout
                // must write the grid back unchanged, compared after trailing newlines are reduced
                // to one.
                const string grid = ",c1,c2\nr1,1,2\nr2,,4\n";
                foreach (var layout in new[] { CSVReaderWriter.Layout.eRows, CSVReaderWriter.Layout.eColumns })
                {
                    var csv = new CSVReaderWriter();
                    csv.ReadFile(tmp.File("grid.csv", grid), true);
                    csv.Blocks[0].DataLayout = layout;
                    csv.Blocks[0].NumberOfHeaders = 1;
                    Assert.True(csv.WriteFile(tmp.File("out.csv")));
                    Assert.Equal(grid, File.ReadAllText(tmp.File("out.csv")).TrimEnd('\n') + "\n");
                }
            }
        }

        [Fact]
        public void CommonCsv_QuotedCellsRaggedRowsAndColumnLayoutWrite()
        {
            using (var tmp = new CommonTempDir())
            {
                // each quoted cell is protected on its own; short rows read as empty cells
                var csv = new CSVReaderWriter();
                // The row "\"a\",b,\"c\"" gives (0, 2) as c with its quotes removed. The one-cell
                // row "Short" reads (2, 1) as an empty string. Once one header row is set, a name
                // not in it makes GetDataItem return false.
                csv.ReadFile(tmp.File("q.csv", "\"a\",b,\"c\"\nName,x,y,z\nShort\n"), true);
                var block = csv.Blocks[0];
                string item;
                block.GetDataItem(0, 2, out item);
                Assert.Equal("c", item);
                block.GetDataItem(2, 1, out item);
                Assert.Equal("", item);
                block.NumberOfHeaders = 1;
                Assert.False(block.GetDataItem("Missing", 0, out item));

                // the column layout quotes a cell holding the delimiter
                var kv = new CSVReaderWriter();
                // The Description value holds the delimiter. Reading "d, e" back after a
                // column-layout write shows the writer quoted it.
                kv.ReadFile(tmp.File("kv.csv", "Description,\"d, e\"\nPlate Type,SBS96\n"), true);
                kv.Blocks[0].DataLayout = CSVReaderWriter.Layout.eColumns;
                kv.Blocks[0].NumberOfHeaders = 1;
                kv.WriteFile(tmp.File("kv2.csv"));
                var back = new CSVReaderWriter();
                back.ReadFile(Path.Combine(tmp.Path, "kv2.csv"), true);
                back.Blocks[0].DataLayout = CSVReaderWriter.Layout.eColumns;
                back.Blocks[0].NumberOfHeaders = 1;
                Assert.True(back.Blocks[0].GetDataItem("Description", 0, out item));
                Assert.Equal("d, e", item);
            }
        }
    }
}
