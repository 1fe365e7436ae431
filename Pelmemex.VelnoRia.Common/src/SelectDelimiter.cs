/*
 * Shows pasted lines in a preview list and lets the user pick comma or tab as the separator. The
 * caller sets PasteText, and optionally SelectedDelimiter, before showing the dialog, then reads
 * SelectedDelimiter after OK. Comma is chosen until something else is set.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Pelmemex.VelnoRia.Common
{
	/// <summary>
	/// Asks the user whether pasted text is comma or tab separated, showing the text.
	/// </summary>
	public class SelectDelimiter : Form
	{
		public enum Delimiter
		{
			comma,
			tab
		}

		private RadioButton radioComma;
		private RadioButton radioTab;
		private ListBox listPreview;

		public SelectDelimiter()
		{
			this.Text = "Select Delimiter";
			this.ClientSize = new Size(400, 260);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.MinimizeBox = false;
			this.MaximizeBox = false;

			listPreview = new ListBox() { Location = new Point(10, 10), Size = new Size(380, 170), HorizontalScrollbar = true };
			radioComma = new RadioButton() { Text = "Comma", Location = new Point(10, 190), AutoSize = true, Checked = true };
			radioTab = new RadioButton() { Text = "Tab", Location = new Point(110, 190), AutoSize = true };
			Button buttonOK = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(230, 225) };
			Button buttonCancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(315, 225) };

			this.Controls.AddRange(new Control[] { listPreview, radioComma, radioTab, buttonOK, buttonCancel });
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;
		}

		public Delimiter SelectedDelimiter
		{
			// Only the comma button is tested, so any state in which comma is unchecked reads as
			// tab.
			get { return radioComma.Checked ? Delimiter.comma : Delimiter.tab; }
			set
			{
				// Setting both buttons keeps exactly one of them checked for either enum value.
				radioComma.Checked = (value == Delimiter.comma);
				radioTab.Checked = (value == Delimiter.tab);
			}
		}

		/// <summary>
		/// Lines of the text to preview.
		/// </summary>
		public List<string> PasteText
		{
			set
			{
				// Each assignment replaces the previous preview instead of appending to it.
				listPreview.Items.Clear();
				foreach (string line in value)
				{
					// Null lines are dropped from the preview, but an empty string still adds a
					// blank row.
					if (line != null)
						listPreview.Items.Add(line);
				}
			}
		}
	}
}
