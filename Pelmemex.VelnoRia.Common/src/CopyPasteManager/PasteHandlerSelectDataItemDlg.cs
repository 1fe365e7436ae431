/*
 * Collects from the user a data item and a header-row count for one pasted block. The caller fills
 * DataItems and sets DataBlock before showing the dialog; the Load handler copies the items into
 * the list only at that point. After the dialog closes, the caller reads Selection and
 * NumberOfHeaderRows together with the DialogResult.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Common.CopyPasteManager
{
	/// <summary>
	/// Asks the user which data item a pasted block of unknown label holds and how many of
	/// its first rows are header rows. OK applies the selection, Cancel skips the block,
	/// Abort stops the paste.
	/// </summary>
	public class PasteHandlerSelectDataItemDlg : Form
	{
		/// <summary>
		/// This list is exposed through DataItems, and items added after the dialog has loaded do
		/// not appear in the list box.
		/// </summary>
		private List<DataItem> dataItems = new List<DataItem>();
		private TextBox textBlock;
		private ListBox listItems;
		private NumericUpDown numericHeaderRows;

		public PasteHandlerSelectDataItemDlg()
		{
			this.Text = "Select Data Item";
			this.ClientSize = new Size(420, 300);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.MinimizeBox = false;
			this.MaximizeBox = false;

			textBlock = new TextBox() { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Location = new Point(10, 10), Size = new Size(250, 240) };
			listItems = new ListBox() { Location = new Point(270, 10), Size = new Size(140, 200) };
			Label labelHeader = new Label() { Text = "Header rows", Location = new Point(270, 222), AutoSize = true };
			numericHeaderRows = new NumericUpDown() { Location = new Point(350, 220), Size = new Size(60, 20), Minimum = 0 };
			Button buttonOK = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(170, 265) };
			Button buttonSkip = new Button() { Text = "Skip", DialogResult = DialogResult.Cancel, Location = new Point(250, 265) };
			Button buttonAbort = new Button() { Text = "Abort", DialogResult = DialogResult.Abort, Location = new Point(330, 265) };

			this.Controls.AddRange(new Control[] { textBlock, listItems, labelHeader, numericHeaderRows, buttonOK, buttonSkip, buttonAbort });
			// Enter counts as OK and Escape as Skip; Abort is reached only by its own button.
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonSkip;
			this.Load += new EventHandler(PasteHandlerSelectDataItemDlg_Load);
		}

		private void PasteHandlerSelectDataItemDlg_Load(object sender, EventArgs e)
		{
			listItems.Items.Clear();
			foreach (DataItem item in dataItems)
			{
				listItems.Items.Add(item);
			}
		}

		public DataBlock DataBlock
		{
			set
			{
				textBlock.Text = (value != null && value.arData != null) ? value.ToString() : string.Empty;
				// Header rows can range from zero to the block's height, and a negative height is
				// treated as zero: a block of 5 rows allows 0 to 5. Lowering Maximum below the
				// current value pulls the value down with it.
				numericHeaderRows.Maximum = (value != null) ? Math.Max(0, value.nHeight) : 0;
			}
		}

		public List<DataItem> DataItems
		{
			get { return dataItems; }
		}

		/// <summary>
		/// The chosen data item, null when none is chosen.
		/// </summary>
		public DataItem Selection
		{
			get { return listItems.SelectedItem as DataItem; }
		}

		public int NumberOfHeaderRows
		{
			get { return (int)numericHeaderRows.Value; }
		}
	}
}
