/*
 * Shows a microplate or chip as a clickable map of wells in a top-most tool window and keeps a
 * selection of wells limited to one well group. MicroPlateWidgetDlg hosts a MicroplateWidget and
 * turns its click, key and context-menu events into changes to an ordered selection list. It
 * raises SelectionChanged after each change, and the last entry of that list is the anchor for
 * shift ranges, arrow moves and row or column picks. UIWell wraps a data-model well with its
 * drawing state and places itself in design units from an anchor and an offset, scaling to screen
 * only when drawn. WellContainer holds a group of UIWells and, once they have been drawn at the
 * current zoom, draws rounded outlines and a label around them.
 */
#region Using directives

using System;
using System.Collections.Generic;

using System.ComponentModel;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel;
using System.Drawing;
using Pelmemex.VelnoRia.DataModel.Dispensing;


#endregion

namespace Pelmemex.VelnoRia.UIControls
{
    /// <summary>
    /// Tool window that owns the selection state. Callers set the plate and the active group, then
    /// read the selection through GetCurrentSelection after each SelectionChanged.
    /// </summary>
    public class MicroPlateWidgetDlg : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        private Pelmemex.VelnoRia.UIControls.MicroplateWidget microplateWidget1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem selectColumnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem selectRowToolStripMenuItem;
        /// <summary>
        /// Active well group. Every public selection path checks membership here, and a null value
        /// blocks all mouse selection.
        /// </summary>
        private WellContainer wellcontainer;
        private Color selectedColor = Color.Yellow;
        /// <summary>
        /// Ordered list of the selected UIWells. A reselected well is moved to the end, so the last
        /// entry is always the most recently picked well, which the shift-click, arrow-key and row
        /// or column handlers use as their starting point.
        /// </summary>
        private System.Collections.ArrayList selection = new System.Collections.ArrayList();

        /// <summary>
        /// Picks which group SetWellContainer looks up: the groups named "Reagents" and "Samples",
        /// or every well on the plate for AllWells and any other value.
        /// </summary>
        public enum ContainerType
        {
            AllWells = 0,
            ReagentWells = 1,
            SampleWells = 2
        }

        public MicroPlateWidgetDlg()
        {
            InitializeComponent();

        }

        public System.Drawing.Color SelectedColor
        {
            get { return selectedColor; }
            set { selectedColor = value; }
        }

        /// <summary>
        /// Swapping groups always empties the selection, so no well outside the new group stays
        /// selected, and listeners are told of the change even when nothing was selected.
        /// </summary>
        public void SetWellContainer(ContainerType container)
        {
            if (container == ContainerType.ReagentWells)
            {
                wellcontainer = this.microplateWidget1.Plate.GetWellContainer("Reagents");
            }
            else if (container == ContainerType.SampleWells)
            {
                wellcontainer = this.microplateWidget1.Plate.GetWellContainer("Samples");
            }
            else
            {
                wellcontainer = this.microplateWidget1.Plate.AllWellsContainer;
            }
            ClearSelection();
            OnSelectionChanged();
        }




        /// <summary>
        /// Changing the format rebuilds the plate, so the group is reset to all wells, which also
        /// clears the old selection.
        /// </summary>
        public void SetPlateType(MicroplateFormatTypes type)
        {
            this.microplateWidget1.PlateFormat = type;
            SetWellContainer(ContainerType.AllWells);
        }

        /// <summary>
        /// Loads the layout from a chip definition, then resets to the all-wells group and repaints
        /// at once so the new wells appear without waiting for the next paint.
        /// </summary>
        public void SetPlateType(ChipUIRenderingDefinition def)
        {
            this.microplateWidget1.LoadPlateFromChipDefinition(def);
            SetWellContainer(ContainerType.AllWells);
            this.microplateWidget1.Refresh();
        }


        public delegate void SelectionChangedEventHandler(object sender);
        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>
        /// Listeners receive only the sender; they read the new selection through
        /// GetCurrentSelection.
        /// </summary>
        private void OnSelectionChanged()
        {
            if (SelectionChanged != null)
                SelectionChanged(this);
        }

        /// <summary>
        /// Invalidate followed by Update forces the widget to repaint synchronously before the form
        /// itself refreshes.
        /// </summary>
        public void RefreshMap()
        {
            this.microplateWidget1.Invalidate();
            this.microplateWidget1.Update();
            this.Refresh();
        }



        /// <summary>
        /// Routes a mouse click on a well into the selection: shift-click selects a rectangle, a
        /// plain click replaces the selection, and a Ctrl-click appends. A right click also opens
        /// the row and column menu at the cursor. Clicks on empty space or on wells outside the
        /// active group are ignored.
        /// </summary>
        private void microplateWidget1_WellClicked(object sender, WellClickedEventArgs e)
        {
            if (e.HitWell != null)
            {
                //Only process selections if the hit well is a valid container well
                if (wellcontainer == null)
                    return;
                if (!wellcontainer.Wells.Contains(e.HitWell))
                    return;

                // The test needs Shift alone; Shift together with Ctrl fails it and falls through
                // to the plain-click branch.
                if (Control.ModifierKeys == Keys.Shift)
                {
                    if (this.selection.Count > 0)
                    {
                        // The anchor of the range is the most recently selected well, read before
                        // any clearing.
                        UIWell startWell = (UIWell)this.selection[selection.Count - 1];
                        if (startWell != null)
                        {
                            // Here ModifierKeys equals Shift, so this test passes and the range
                            // replaces the earlier selection.
                            if (Control.ModifierKeys != Keys.Control)
                            {
                                ClearSelection();
                            }


                            // The range is the rectangle spanned by the two wells, whichever way
                            // round they are. For example, an anchor at row 4, column 2 and a
                            // click at row 1, column 5 give rows 1 to 4 and columns 2 to 5, which
                            // is 16 wells.
                            int minRow = Math.Min(startWell.RowNumericIndex, e.HitWell.RowNumericIndex);
                            int minCol = Math.Min(startWell.ColumnIndex, e.HitWell.ColumnIndex);
                            int maxRow = Math.Max(startWell.RowNumericIndex, e.HitWell.RowNumericIndex);
                            int maxCol = Math.Max(startWell.ColumnIndex, e.HitWell.ColumnIndex);


                            // Wells are looked up on the whole plate by row and column number.
                            // Grid positions the plate has no well for, and wells outside the
                            // active group, are skipped.
                            for (int i = minRow; i <= maxRow; i++)
                            {
                                for (int j = minCol; j <= maxCol; j++)
                                {
                                    // The private overload appends without invalidating, so one
                                    // Refresh after the loop repaints the whole range.
                                    UIWell inbetweenWell = microplateWidget1.Plate.GetWell(i, j);
                                    if (inbetweenWell != null && wellcontainer.Wells.Contains(inbetweenWell))
                                        SelectWell(inbetweenWell, true);
                                }
                            }
                        }
                        OnSelectionChanged();
                        this.microplateWidget1.Refresh();
                    }
                    else
                    {
                        // With Shift held but no anchor yet, the clicked well alone is selected;
                        // append is false here because Ctrl is not the only modifier.
                        SelectWell(e.HitWell, Control.ModifierKeys == Keys.Control);
                        OnSelectionChanged();

                        // The context menu is shown only after the clicked well is selected, so
                        // Select Row and Select Column act on that well.
                        if (e.mouseEvents.Button == System.Windows.Forms.MouseButtons.Right)
                        {
                            contextMenuStrip1.Show(System.Windows.Forms.Form.MousePosition);
                        }
                    }
                }
                else
                {
                    // A plain click replaces the selection, and Ctrl-click adds to it. Clicking a
                    // well that is already selected moves it to the end of the list.
                    SelectWell(e.HitWell, Control.ModifierKeys == Keys.Control);
                    OnSelectionChanged();

                    if (e.mouseEvents.Button == System.Windows.Forms.MouseButtons.Right)
                    {
                        contextMenuStrip1.Show(System.Windows.Forms.Form.MousePosition);
                    }
                }

            }
        }

        /// <summary>
        /// A double-click leaves the selection unchanged and only raises SelectionChanged again.
        /// </summary>
        private void microplateWidget1_WellDoubleClicked(object sender, WellDoubleClickedEventArgs e)
        {

            OnSelectionChanged();

        }

        private void microplateWidget1_WellHotTracked(
            object sender, WellHotTrackedEventArgs e)
        {
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes a caller makes to it change the
        /// dialog's selection directly.
        /// </summary>
        public System.Collections.ArrayList GetCurrentSelection()
        {
            return selection;
        }

        /// <summary>
        /// Turns off the highlight on every selected well before emptying the list; otherwise the
        /// wells would still draw in the highlight colour.
        /// </summary>
        public void ClearSelection()
        {
            for (int i = 0; i < selection.Count; i++)
            {
                UIWell well = (UIWell)selection[i];
                if (well != null)
                    well.Highlighted = false;
            }
            selection.Clear();
            this.microplateWidget1.Refresh();
        }

        public bool IsWellSelected(UIWell well)
        {
            if (well == null)
                return false;

            return selection.Contains(well);
        }

        /// <summary>
        /// Public entry that keeps the group rule: null wells and wells outside the active group
        /// return false and leave the selection unchanged. The well is appended, not made the only
        /// selection, and SelectionChanged is not raised.
        /// </summary>
        public bool SelectWell(UIWell well)
        {
            if (well == null)
                return false;
            if (wellcontainer == null)
                return false;
            if (!wellcontainer.Wells.Contains(well))
                return false;

            // Removing and re-adding moves an already selected well to the end, so it becomes the
            // anchor without appearing twice.
            if (IsWellSelected(well))
            {
                selection.Remove(well);
            }
            selection.Add(well);
            well.Highlighted = true;
            well.WellHighLightColor = selectedColor;
            // Only the well's own area, padded by 2 pixels, is repainted.
            this.microplateWidget1.Invalidate(well.InvalidateRect());
            return true;
        }

        /// <summary>
        /// Row and Column are the plate's numeric grid indices. A missing well returns false, and
        /// the group check is left to SelectWell.
        /// </summary>
        public bool SelectWell(int Row, int Column)
        {
            UIWell well = microplateWidget1.Plate.GetWell(Row, Column);
            if (well == null)
                return false;

            return SelectWell(well);
        }

        /// <summary>
        /// Row and Column here are counted from the named group's top-left well, not from the
        /// plate; see GetContainerWell. Note that the named group may differ from the active one,
        /// and SelectWell still rejects wells outside the active group.
        /// </summary>
        public bool SelectContainerWell(string szContainer, int Row, int Column)
        {
            WellContainer container = microplateWidget1.Plate.GetWellContainer(szContainer);
            if (container == null)
                return false;

            UIWell well = container.GetContainerWell(Row, Column);
            if (well == null)
                return false;

            return SelectWell(well);
        }

        /// <summary>
        /// Looks the well up by its combined row and column text, then applies the same group check
        /// as the other overloads.
        /// </summary>
        public bool SelectWell(string strRowCol)
        {
            UIWell well = microplateWidget1.Plate.GetWell(strRowCol);
            if (well == null)
                return false;

            return SelectWell(well);
        }

        public void SetWellColor(string strRowCol, System.Drawing.Color wellColor)
        {
            UIWell well = microplateWidget1.Plate.GetWell(strRowCol);
            if (well == null)
                return;
            else
                well.WellColor = wellColor;
        }

        public void SetWellColor(int Row, int Column, System.Drawing.Color wellColor)
        {
            UIWell well = microplateWidget1.Plate.GetWell(Row, Column);
            if (well == null)
                return;
            else
                well.WellColor = wellColor;
        }

        public WellContainer GetWellContainer(string szContainer)
        {
            return microplateWidget1.Plate.GetWellContainer(szContainer);
        }


        /// <summary>
        /// Like SetWellColor, but the row and column are relative to the named group. An unknown
        /// group or position is ignored silently, and no repaint is requested.
        /// </summary>
        public void SetContainerWellColor(string szContainer, 
            int Row, int Column, System.Drawing.Color wellColor)
        {
            WellContainer container = microplateWidget1.Plate.GetWellContainer(szContainer);
            if (container == null)
                return;

            UIWell well = container.GetContainerWell(Row, Column);
            if (well == null)
                return;
            else
                well.WellColor = wellColor;
        }



        /// <summary>
        /// Selects every well in the active group whose Index matches and returns true if at least
        /// one did. Wells are appended to the current selection.
        /// </summary>
        public bool SelectWell(int index)
        {
            if (wellcontainer == null)
                return false;
            bool found = false;
            for (int i = 0; i < wellcontainer.Wells.Count; i++)
            {
                UIWell well = (UIWell)wellcontainer.Wells[i];
                if (well != null)
                {
                    if (well.Index == index)
                    {
                        SelectWell(well);
                        found = true;
                    }
                }
            }
            return found;
        }

        public bool SelectWell(string strRow, int Column)
        {
            UIWell well = microplateWidget1.Plate.GetWell(strRow, Column);
            if (well == null)
                return false;

            return SelectWell(well);
        }

        /// <summary>
        /// Internal selection step used by the mouse, menu and keyboard handlers. It skips the
        /// group check and the repaint, so callers filter wells where needed and refresh
        /// afterwards. When append is false the selection is cleared first.
        /// </summary>
        private void SelectWell(UIWell well, bool append)
        {
            if (well == null)
                return;

            if (!append)
            {
                ClearSelection();
            }

            if (IsWellSelected(well))
            {
                selection.Remove(well);
            }
            selection.Add(well);
            well.Highlighted = true;
            well.WellHighLightColor = selectedColor;
        }

        /// <summary>
        /// Selects all wells in the active group that share the anchor well's column. The anchor is
        /// the last selected well, which after a right click is the well that was clicked.
        /// </summary>
        private void selectColumnToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (selection.Count == 0)
                return;
            if (wellcontainer == null)
                return;

            UIWell startWell = (UIWell)this.selection[selection.Count - 1];
            if (startWell == null)
                return;

            // Holding Ctrl when the menu item is chosen adds the column to the current selection
            // instead of replacing it.
            if (Control.ModifierKeys != Keys.Control)
            {
                ClearSelection();
            }

            for (int i = 0; i < wellcontainer.Wells.Count; i++)
            {
                UIWell well = (UIWell)wellcontainer.Wells[i];
                if (well != null)
                {
                    // Only wells in the active group are scanned, so the column stops at the
                    // group's edges.
                    if (startWell.ColumnIndex == well.ColumnIndex)
                    {
                        SelectWell(well, true);
                    }
                }
            }
            this.microplateWidget1.Refresh();
            OnSelectionChanged();
        }

        /// <summary>
        /// Same as the column case, but the match is on the row label text rather than the numeric
        /// row index.
        /// </summary>
        private void selectRowToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (selection.Count == 0)
                return;
            if (wellcontainer == null)
                return;

            UIWell startWell = (UIWell)this.selection[selection.Count - 1];
            if (startWell == null)
                return;

            if (Control.ModifierKeys != Keys.Control)
            {
                ClearSelection();
            }

            for (int i = 0; i < wellcontainer.Wells.Count; i++)
            {
                UIWell well = (UIWell)wellcontainer.Wells[i];
                if (well != null)
                {
                    if (startWell.RowIndex == well.RowIndex)
                    {
                        SelectWell(well, true);
                    }
                }
            }
            this.microplateWidget1.Refresh();
            OnSelectionChanged();
        }

        /// <summary>
        /// Moves the selection one well with the arrow keys or jumps to the plate's first well with Home,
        /// starting from the last selected well. With Ctrl held the target is added rather than
        /// replacing the selection.
        /// </summary>
        private void microplateWidget1_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Left ||
                e.KeyCode == System.Windows.Forms.Keys.Right ||
                e.KeyCode == System.Windows.Forms.Keys.End ||
                e.KeyCode == System.Windows.Forms.Keys.Home ||
                e.KeyCode == System.Windows.Forms.Keys.PageUp ||
                e.KeyCode == System.Windows.Forms.Keys.PageDown ||
                e.KeyCode == System.Windows.Forms.Keys.Up ||
                e.KeyCode == System.Windows.Forms.Keys.Down)
            {
                if (selection.Count == 0)
                    return;
                // With nothing selected there is no starting point, so the key is ignored.
                UIWell current = (UIWell)this.selection[selection.Count - 1];
                if (current == null)
                    return;

                UIWell prev = null;

                // Neighbours come from the plate grid. At the plate's edge, or outside the active
                // group, the selection stays as it is.
                if (e.KeyCode == System.Windows.Forms.Keys.Left)
                {
                    prev = microplateWidget1.Plate.GetWell(current.RowNumericIndex,
                        current.ColumnIndex - 1);
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Right)
                {
                    prev = microplateWidget1.Plate.GetWell(current.RowNumericIndex,
                        current.ColumnIndex + 1);
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Up)
                {
                    prev = microplateWidget1.Plate.GetWell(current.RowNumericIndex - 1,
                        current.ColumnIndex);
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Down)
                {
                    prev = microplateWidget1.Plate.GetWell(current.RowNumericIndex + 1,
                        current.ColumnIndex);
                }
                if (e.KeyCode == System.Windows.Forms.Keys.Home)
                {
                    prev = microplateWidget1.Plate.GetWell(1,
                        microplateWidget1.Plate.numColumnStart);
                }

                // The private overload skips the group check, so it is made here.
                if (prev != null && wellcontainer.Wells.Contains(prev))
                {
                    SelectWell(prev, Control.ModifierKeys == Keys.Control);

                }
                // The repaint and the event run for every handled key, even when no new well was
                // found.
                this.microplateWidget1.Refresh();
                OnSelectionChanged();

            }

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the context menu with Select Column and Select Row, fills the form with a
        /// zoom-to-fit plate widget, and wires the widget's click, double-click, hot-track and key
        /// events to the handlers above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(MicroPlateWidgetDlg));
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.selectColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.microplateWidget1 = new Pelmemex.VelnoRia.UIControls.MicroplateWidget();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(
                new System.Windows.Forms.ToolStripItem[] {
            this.selectColumnToolStripMenuItem,
            this.selectRowToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(142, 48);
            // 
            // selectColumnToolStripMenuItem
            // 
            this.selectColumnToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("selectColumnToolStripMenuItem.Image")));
            this.selectColumnToolStripMenuItem.Name = "selectColumnToolStripMenuItem";
            this.selectColumnToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.selectColumnToolStripMenuItem.Text = "Select Column";
            this.selectColumnToolStripMenuItem.Click += new System.EventHandler(this.selectColumnToolStripMenuItem_Click);
            // 
            // selectRowToolStripMenuItem
            // 
            this.selectRowToolStripMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("selectRowToolStripMenuItem.Image")));
            this.selectRowToolStripMenuItem.Name = "selectRowToolStripMenuItem";
            this.selectRowToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
            this.selectRowToolStripMenuItem.Text = "Select Row";
            this.selectRowToolStripMenuItem.Click += new System.EventHandler(this.selectRowToolStripMenuItem_Click);
            // 
            // microplateWidget1
            // 
            this.microplateWidget1.BackColor = System.Drawing.Color.Transparent;
            this.microplateWidget1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.microplateWidget1.HotTrackEnabled = false;
            this.microplateWidget1.Location = new System.Drawing.Point(0, 0);
            this.microplateWidget1.Name = "microplateWidget1";
            this.microplateWidget1.PlateFormat = MicroplateFormatTypes.Undefined;
            this.microplateWidget1.Size = new System.Drawing.Size(268, 179);
            this.microplateWidget1.TabIndex = 0;
            this.microplateWidget1.Zoom = 2.094547F;
            this.microplateWidget1.ZoomToFit = true;
            this.microplateWidget1.WellClicked += new Pelmemex.VelnoRia.UIControls.MicroplateWidget.WellClickedEventHandler(this.microplateWidget1_WellClicked);
            this.microplateWidget1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.microplateWidget1_KeyUp);
            this.microplateWidget1.WellDoubleClicked += new Pelmemex.VelnoRia.UIControls.MicroplateWidget.WellDoubleClickedEventHandler(this.microplateWidget1_WellDoubleClicked);
            this.microplateWidget1.WellHotTracked += new Pelmemex.VelnoRia.UIControls.MicroplateWidget.WellHotTrackedEventHandler(this.microplateWidget1_WellHotTracked);
            // 
            // MicroPlateWidgetDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(268, 179);
            this.Controls.Add(this.microplateWidget1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "MicroPlateWidgetDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Plate";
            this.TopMost = true;
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);


        }

    }

    ///
    /// Summary description for WellHotTrackedEventArgs.
    /// 
    public class WellHotTrackedEventArgs : System.EventArgs
    {
        public UIWell HitWell;
        public System.Windows.Forms.MouseEventArgs mouseEvents;
    }
    ///
    /// Summary description for WellClickedEventArgs.
    /// 
    public class WellClickedEventArgs : System.EventArgs
    {
        /// <summary>
        /// HitWell is null when the click missed every well; the dialog's click handler checks this
        /// first.
        /// </summary>
        public UIWell HitWell;
        public System.Windows.Forms.MouseEventArgs mouseEvents;
    }
    ///
    /// Summary description for WellDoubleClickedEventArgs.
    /// 
    public class WellDoubleClickedEventArgs : System.EventArgs
    {
        public UIWell HitWell;
        public System.Windows.Forms.MouseEventArgs mouseEvents;
    }

    ///
    /// Summary description for Well.
    /// 
    public class UIWell : IChipControlAnchor
    {
        /// <summary>
        /// Underlying data-model well. The row, column, index, type and label properties read and
        /// write through it, so it must not be null when they are used.
        /// </summary>
        private Pelmemex.VelnoRia.DataModel.Dispensing.ContainerWell well;
        private object tag;
        private bool bHighlighted;
        private bool bSelected;
        private bool bShowLabel;
        private bool bShowIndexAsLabel;
        private bool bShowTempLabel;
        private bool drawManualShape;
        private bool bIsAvailableForUse = true;
        private bool bVisible = true;
        private System.Drawing.Color color = Color.Transparent;
        private System.Drawing.Color callColor = Color.Empty;
        private System.Drawing.Color highlightColor = Color.Yellow;
        /// <summary>
        /// Text shown instead of the label when ShowTempLabel is set; it has priority over
        /// ShowIndexAsLabel.
        /// </summary>
        public string tempLabel = "";
        private System.Drawing.Color colorEllipse = Color.DimGray;
        private IChipControlAnchor anchor;
        /// <summary>
        /// Point on the anchor object that this well's centre is placed on, before the offset is
        /// added.
        /// </summary>
        private AnchorPosition.Point anchorTo = AnchorPosition.Point.Center;
        private System.Drawing.SizeF szOffset = new SizeF(0, 0);

        /// <summary>
        /// Centre, radius and frame are in unzoomed design units; rectDraw holds the zoomed screen
        /// rectangle from the last SetDrawRect.
        /// </summary>
        private System.Drawing.PointF ptCenterPoint;
        private float fRadius;
        private System.Drawing.RectangleF rectFrame;
        private System.Drawing.RectangleF rectDraw;

        public Pelmemex.VelnoRia.DataModel.Dispensing.ContainerWell Well
        {
            get { return well; }
            set { well = value; }
        }


        /// <summary>
        /// Creates a new data-model well for the given row label and column; position stays at the
        /// origin until an anchor or offset is set.
        /// </summary>
        public UIWell(string strRow, int nCol)
        {
            well = new Pelmemex.VelnoRia.DataModel.Dispensing.ContainerWell(strRow, nCol);
        }

        public object Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        public override string ToString()
        {
            if (well == null)
                return "Null well";

            return well.ToString();
        }

        /// <summary>
        /// Forwards to the data-model well, which holds the well type.
        /// </summary>
        public Pelmemex.VelnoRia.DataModel.Dispensing.ContainerWell.WellType Type
        {
            get { return well.Type; }
            set { well.Type = value; }
        }


        public bool IsAvailableForUse
        {
            get { return bIsAvailableForUse; }
            set { bIsAvailableForUse = value; }
        }

        public bool Visible
        {
            get { return bVisible; }
            set { bVisible = value; }
        }

        public bool Highlighted
        {
            get { return bHighlighted; }
            set { bHighlighted = value; }
        }

        public bool Selected
        {
            get { return bSelected; }
            set { bSelected = value; }
        }

        public bool ShowLabel
        {
            get { return bShowLabel; }
            set { bShowLabel = value; }
        }

        public bool ShowIndexAsLabel
        {
            get { return bShowIndexAsLabel; }
            set { bShowIndexAsLabel = value; }
        }

        public bool ShowTempLabel
        {
            get { return bShowTempLabel; }
            set { bShowTempLabel = value; }
        }

        public Color WellColor
        {
            get { return color; }
            set { color = value; }
        }

        public Color CallColor
        {
            get { return callColor; }
            set { callColor = value; }
        }

        public bool DrawManualShape
        {
            get { return drawManualShape; }
            set { drawManualShape = value; }
        }

        public Color WellHighLightColor
        {
            get
            {
                return highlightColor;
            }
            set
            {
                highlightColor = value;
            }
        }

        public Color WellEllipseColor
        {
            get { return colorEllipse; }
            set { colorEllipse = value; }
        }

        public string Label
        {
            get { return well.Label; }
            set { well.Label = value; }
        }

        public string TempLabel
        {
            get { return tempLabel; }
            set { tempLabel = value; }
        }

        public int ColumnIndex
        {
            get { return well.ColumnIndex; }
            set { well.ColumnIndex = value; }
        }

        public string RowIndex
        {
            get { return well.RowIndex; }
            set { well.RowIndex = value; }
        }

        public int RowNumericIndex
        {
            get { return well.RowNumericIndex; }
            set { well.RowNumericIndex = value; }
        }

        public int Index
        {
            get { return well.Index; }
            set { well.Index = value; }
        }

        /// <summary>
        /// Setting the anchor, anchor point or either offset recomputes the centre and frame
        /// immediately. Setting Radius does not, so the radius should be set before these for the
        /// frame to match it.
        /// </summary>
        public IChipControlAnchor Anchor
        {
            get { return anchor; }
            set
            {
                anchor = value;
                CalculatePosition();
            }
        }

        public AnchorPosition.Point AnchorTo
        {
            get { return anchorTo; }
            set
            {
                anchorTo = value;
                CalculatePosition();
            }
        }


        public System.Drawing.SizeF AnchorOffset
        {
            get { return szOffset; }
            set
            {
                szOffset = value;
                CalculatePosition();
            }
        }


        /// <summary>
        /// Changes one part of the offset in place, which keeps the other part, then repositions
        /// the well.
        /// </summary>
        public float AnchorOffsetX
        {
            get { return szOffset.Width; }
            set
            {
                szOffset.Width = value;
                CalculatePosition();
            }
        }

        public float AnchorOffsetY
        {
            get { return szOffset.Height; }
            set
            {
                szOffset.Height = value;
                CalculatePosition();
            }
        }

        /// <summary>
        /// Centre is the anchor object's chosen point plus the offset, or the offset alone without
        /// an anchor. The frame is a square of side twice the radius around it. For example, an
        /// anchor point (10, 20), offset (1, -2) and radius 3 give centre (11, 18) and frame (8,
        /// 15, 6, 6).
        /// </summary>
        void CalculatePosition()
        {
            if (anchor != null)
                ptCenterPoint = anchor.GetAnchorPoint(AnchorTo);
            else
                ptCenterPoint = new PointF(0, 0);
            ptCenterPoint.X += AnchorOffsetX;
            ptCenterPoint.Y += AnchorOffsetY;
            rectFrame = new RectangleF(ptCenterPoint.X - Radius, ptCenterPoint.Y - Radius,
                Radius * 2f, Radius * 2f);
        }


        public PointF CenterPoint
        {
            get { return ptCenterPoint; }
        }
        /// <summary>
        /// Design-unit radius. Both the hit test and SetDrawRect read it directly, but the frame
        /// keeps the radius from the last repositioning.
        /// </summary>
        public float Radius
        {
            get { return fRadius; }
            set { fRadius = value; }
        }

        RectangleF FrameRect
        {
            get { return rectFrame; }
        }

        public RectangleF DrawRect
        {
            get { return rectDraw; }
            set { rectDraw = value; }
        }

        /// <summary>
        /// Lets other items anchor to this well. It uses the frame from the last CalculatePosition,
        /// in design units.
        /// </summary>
        public PointF GetAnchorPoint(AnchorPosition.Point anchor)
        {
            return AnchorPosition.GetAnchorPointF(rectFrame, anchor);
        }

        /// <summary>
        /// Hit test in unzoomed design units against the bounding square, so clicks just outside
        /// the circle near its corners still count as a hit.
        /// </summary>
        public bool HitDesignPt(PointF pt)
        {
            RectangleF rectWell = new RectangleF(ptCenterPoint.X - Radius,
                ptCenterPoint.Y - Radius,
                Radius * 2f, Radius * 2f);

            if (rectWell.Contains(pt))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Screen area to repaint for this well: the draw rectangle grown by 2 pixels on every side
        /// after truncation to whole pixels. For example, (10.6, 20.2, 8, 8) becomes (8, 18, 12,
        /// 12).
        /// </summary>
        public Rectangle InvalidateRect()
        {
            return new Rectangle((int)DrawRect.Left - 2, (int)DrawRect.Top - 2,
                    (int)DrawRect.Width + 4, (int)DrawRect.Height + 4);
        }

        /// <summary>
        /// Scales the design square by zoom, corner and size alike. For example, centre (11, 18),
        /// radius 3 and zoom 2 give (16, 30, 12, 12).
        /// </summary>
        public void SetDrawRect(float zoom)
        {
            DrawRect = new RectangleF((ptCenterPoint.X - Radius) * zoom, (ptCenterPoint.Y - Radius) * zoom,
                Radius * 2f * zoom, Radius * 2f * zoom);
        }

        /// <summary>
        /// Paints the well at the given zoom: a filled circle with an outline, an optional call
        /// marker inside it and an optional centred label. The visibility argument is stored on the
        /// well, and the draw rectangle is refreshed first so that WellContainer.Draw and
        /// InvalidateRect use this zoom.
        /// </summary>
        public void Draw(Graphics gc, float zoom, bool bVisible, RectangleF clip)
        {
            this.Visible = bVisible;
            SetDrawRect(zoom);
            // Inflate grows each side by the full width and height, so the test area is three
            // times the clip size. For example, clip (0, 0, 100, 50) becomes (-100, -50, 300,
            // 150). A well not wholly inside it is skipped, and its outline, marker and label are
            // not drawn.
            clip.Inflate(clip.Width, clip.Height);
            if (!clip.Contains(DrawRect))
                return;
            // Selected wells get a red outline; otherwise the ellipse colour is used.
            Pen pen = new Pen(colorEllipse);
            if (Selected)
                pen.Color = Color.Red;

            if (Visible)
            {
                // Highlighted wells, which are the ones in the dialog's selection, fill with the
                // highlight colour instead of the well colour.
                SolidBrush br = new SolidBrush(this.Highlighted ? highlightColor : color);
                gc.FillEllipse(br, DrawRect);
                gc.DrawEllipse(pen, DrawRect);

                // Color.Empty means no call. Any other value draws a marker inset 3 pixels on each
                // side, whatever the zoom.
                if (callColor != System.Drawing.Color.Empty)
                {
                    SolidBrush callBrush = new SolidBrush(callColor);
                    System.Drawing.RectangleF rectCall = new System.Drawing.RectangleF(DrawRect.Location, DrawRect.Size);
                    rectCall.Inflate(new System.Drawing.SizeF(-3f, -3f));
                    if (!DrawManualShape)
                    {
                        gc.FillEllipse(callBrush, rectCall);
                    }
                    else
                    {                        
                        // Diamond through the midpoints of the top, left, bottom and right edges
                        // of the inset rectangle.
                        PointF[] points = new PointF[]{
                                          new PointF(rectCall.X+rectCall.Width/2f,rectCall.Y),
                                          new PointF(rectCall.X,rectCall.Y+rectCall.Height/2f),
                                          new PointF(rectCall.X+rectCall.Width/2f, rectCall.Y+rectCall.Height),
                                          new PointF(rectCall.X+rectCall.Width,rectCall.Y+rectCall.Height/2f)};

                        gc.FillPolygon(callBrush, points);
                    }
                    callBrush.Dispose();
                }
                br.Dispose();
            }

            if (Visible && ShowLabel)
            {
                StringFormat sF = new StringFormat();
                sF.Alignment = StringAlignment.Center;
                sF.LineAlignment = StringAlignment.Center;
                gc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                // Label priority is temp label, then the index number, then the data-model label.
                string txt = Label;
                if (bShowTempLabel)
                    txt = TempLabel;
                else if (bShowIndexAsLabel)
                    txt = this.Index.ToString();

                Font fnt = null;
                // When the zoomed radius is under 4 pixels, a size 2 font is used instead of size
                // 6 so the text better fits the well.
                if ((Radius * zoom) < 4f)
                {
                    fnt = new Font("Verdana", 2);
                }
                else
                {
                    fnt = new Font("Verdana", 6);
                }
                gc.DrawString(txt, fnt, Brushes.Black, DrawRect, sF);
                fnt.Dispose();
                sF.Dispose();
            }

            pen.Dispose();
        }
    }

    ///
    /// Summary description for WellContainer.
    /// 
    public class WellContainer : IChipControlAnchor
    {
        /// <summary>
        /// The group's wells in insertion order. Outlines, offsets and lookups all scan this list,
        /// and the dialog checks membership with Contains.
        /// </summary>
        public System.Collections.ArrayList Wells = new System.Collections.ArrayList();
        private string strName = "";
        private string strLabel = "";
        private Color labelcolor = Color.Black;
        private AnchorPosition.Point anchorLabel = AnchorPosition.Point.TopLeft;
        private AnchorPosition.Point anchorLabelTo = AnchorPosition.Point.TopLeft;
        /// <summary>
        /// Groups start hidden, so neither bounds nor label draw until Visible is set.
        /// </summary>
        private bool bIsVisible;
        private bool bShowLabel = true;
        private bool bDrawBounds;
        private System.Drawing.RectangleF rectDraw;
        /// <summary>
        /// Gap used both to join nearby wells into one outline and to pad the group's bounding
        /// rectangle.
        /// </summary>
        private System.Drawing.SizeF boundsPadding = new SizeF(1f, 1f);
        private System.Drawing.Color boundsColor = Color.Silver;

        public WellContainer(string name)
        {
            this.strName = name;
        }

        public override string ToString()
        {
            return this.strName;
        }

        public bool Visible
        {
            get { return bIsVisible; }
            set { bIsVisible = value; }
        }

        public string Name
        {
            get { return strName; }
            set { strName = value; }
        }

        public string Label
        {
            get { return strLabel; }
            set { strLabel = value; }
        }

        public bool ShowLabel
        {
            get { return bShowLabel; }
            set { bShowLabel = value; }
        }

        public Color LabelColor
        {
            get { return labelcolor; }
            set { labelcolor = value; }
        }

        public AnchorPosition.Point AnchorLabel
        {
            get { return anchorLabel; }
            set { anchorLabel = value; }
        }

        public AnchorPosition.Point AnchorLabelTo
        {
            get { return anchorLabelTo; }
            set { anchorLabelTo = value; }
        }

        public bool DrawBounds
        {
            get { return bDrawBounds; }
            set { bDrawBounds = value; }
        }

        public Color BoundsColor
        {
            get { return boundsColor; }
            set { boundsColor = value; }
        }

        /// <summary>
        /// Finds a well by position relative to the group's smallest row and column. For example,
        /// wells spanning rows 2 to 5 and columns 3 to 8 give offset (3, 2), so row 0, column 0
        /// finds row 2, column 3. Returns null when no well matches.
        /// </summary>
        public Pelmemex.VelnoRia.UIControls.UIWell GetContainerWell(int row, int col)
        {
            Point ptOffset = ContainerWellOffset();
            for (int i = 0; i < Wells.Count; i++)
            {
                UIWell w = (UIWell)Wells[i];
                if (w != null)
                {
                    if (w.RowNumericIndex == (row + ptOffset.Y) &&
                        w.ColumnIndex == (col + ptOffset.X))
                        return w;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the smallest column as X and the smallest row number as Y over the group's
        /// wells, or (0, 0) for an empty group. Both minima need not come from the same well.
        /// </summary>
        public Point ContainerWellOffset()
        {
            Point ptOffset = new Point(0, 0);

            // Calculate the offset of the wells
            for (int i = 0; i < Wells.Count; i++)
            {
                UIWell w = (UIWell)Wells[i];
                if (w != null)
                {
                    if (i == 0)
                    {
                        ptOffset.Y = w.RowNumericIndex;
                        ptOffset.X = w.ColumnIndex;
                    }
                    else
                    {
                        if (w.RowNumericIndex < ptOffset.Y)
                            ptOffset.Y = w.RowNumericIndex;
                        if (w.ColumnIndex < ptOffset.X)
                            ptOffset.X = w.ColumnIndex;
                    }
                }
            }

            return ptOffset;
        }

        public RectangleF DrawRect
        {
            get { return rectDraw; }
            set { rectDraw = value; }
        }

        /// <summary>
        /// Uses each well's DrawRect from its last Draw or SetDrawRect, so the wells must be drawn
        /// at this zoom before the group. It computes the group's bounding rectangle, which the
        /// label anchor and GetAnchorPoint use, then draws rounded outlines around clusters of
        /// adjacent wells and the group label.
        /// </summary>
        public virtual void Draw(Graphics gc, float zoom)
        {
            float top = 0;
            float bottom = 0;
            float left = 0;
            float right = 0;

            List<RectangleF> rects = new List<RectangleF>();

            // One pass builds both the overall bounds and the clusters. The first well seeds the
            // bounds, and later wells only widen them.
            for (int i = 0; i < Wells.Count; i++)
            {
                UIWell w = (UIWell)Wells[i];

                if (i == 0)
                {
                    left = w.DrawRect.Left;
                    right = w.DrawRect.Right;
                    top = w.DrawRect.Top;
                    bottom = w.DrawRect.Bottom;
                }
                else
                {
                    if (w.DrawRect.Left < left)
                        left = w.DrawRect.Left;
                    if (w.DrawRect.Right > right)
                        right = w.DrawRect.Right;
                    if (w.DrawRect.Top < top)
                        top = w.DrawRect.Top;
                    if (w.DrawRect.Bottom > bottom)
                        bottom = w.DrawRect.Bottom;
                }

                bool addrect = true;

                // A well joins the first cluster whose rectangle, grown by the padding, touches
                // it; otherwise it starts a new cluster. Clusters are never merged with each other
                // afterwards, so the outcome depends on the order of the wells.
                for (int j = 0; j < rects.Count; j++)
                {
                    RectangleF rect = rects[j];
                    // The padding here is applied in screen pixels, unscaled by zoom, so wells
                    // count as adjacent only when their screen rectangles lie within about one
                    // pixel of each other.
                    rect.Inflate(boundsPadding);
                    if (w.DrawRect.IntersectsWith(rect))
                    {
                        rects[j] = RectangleF.Union(rects[j], w.DrawRect);
                        addrect = false;
                        break;
                    }
                }

                if (addrect)
                {
                    rects.Add(w.DrawRect);
                }
            }

            // Bounds grown by the padding times zoom in total, half on each side. For example,
            // bounds from 10 to 50 across and 20 to 40 down at zoom 2 give (9, 19, 42, 22). An
            // empty group gives a small rectangle around the origin.
            DrawRect = new RectangleF(left - (boundsPadding.Width / 2f * zoom),
                                      top - (boundsPadding.Height / 2f * zoom),
                                      right - left + (boundsPadding.Width * zoom),
                                      bottom - top + (boundsPadding.Height * zoom));
            if (DrawBounds && Visible)
            {
                Pen pen = new Pen(boundsColor);
                pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                // Each cluster gets its own rounded outline with a corner radius of 2 design units
                // scaled by zoom.
                for (int i = 0; i < rects.Count; i++)
                {
                    System.Drawing.Drawing2D.GraphicsPath path
                        = DrawingUtils.GetRoundedRect(rects[i], 2f * zoom);
                    gc.DrawPath(pen, path);
                    path.Dispose();
                }
                pen.Dispose();
            }

            if (ShowLabel && Visible)
            {
                gc.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                // The label is placed so that its own AnchorLabel point falls on the group's
                // AnchorLabelTo point: the matching point of a text-sized rectangle at the origin
                // is subtracted from the group's anchor point.
                PointF anchorPt = GetAnchorPoint(AnchorLabelTo);
                // Font size follows zoom but is truncated and kept at least 1; for example, zoom
                // 2.09 gives 4 and zoom 0.3 gives 1.
                int fontSize = (int)(2 * zoom);
                if (fontSize < 1)
                    fontSize = 1;
                Font f = new System.Drawing.Font(FontFamily.GenericSansSerif, fontSize);
                SizeF sz = (SizeF)TextRenderer.MeasureText(Label, f);
                PointF labelDisplace = AnchorPosition.GetAnchorPointF(
                    new System.Drawing.RectangleF(0, 0, sz.Width, sz.Height), AnchorLabel);
                anchorPt.X -= labelDisplace.X;
                anchorPt.Y -= labelDisplace.Y;

                SolidBrush br = new SolidBrush(LabelColor);
                gc.DrawString(Label, f, br, anchorPt);
                br.Dispose();
                f.Dispose();
            }

        }

        /// <summary>
        /// Lets other items anchor to the group. It uses the bounds from the last Draw, in screen
        /// units at that zoom.
        /// </summary>
        public PointF GetAnchorPoint(AnchorPosition.Point anchor)
        {
            return AnchorPosition.GetAnchorPointF(DrawRect, anchor);
        }
    }
}
