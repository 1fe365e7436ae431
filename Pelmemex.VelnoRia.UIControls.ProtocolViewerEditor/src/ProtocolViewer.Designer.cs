namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Pelmemex.VelnoRia.DataModel.Protocol.Templates;

    partial class ProtocolViewer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtocolViewer));
            this.panelTemp = new System.Windows.Forms.Panel();
            this.panelName = new System.Windows.Forms.Panel();
            this.tableLayoutPanelEditName = new System.Windows.Forms.TableLayoutPanel();
            this.textBoxEditName = new System.Windows.Forms.TextBox();
            this.panelTime = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.protocolView = new ProtocolControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.imageList2 = new System.Windows.Forms.ImageList(this.components);
            this.panelName.SuspendLayout();
            this.tableLayoutPanelEditName.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelTemp
            // 
            this.panelTemp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTemp.Location = new System.Drawing.Point(0, 52);
            this.panelTemp.Margin = new System.Windows.Forms.Padding(0);
            this.panelTemp.Name = "panelTemp";
            this.panelTemp.Size = new System.Drawing.Size(23, 367);
            this.panelTemp.TabIndex = 0;
            this.panelTemp.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTemp_Paint);
            // 
            // panelName
            // 
            this.panelName.BackColor = System.Drawing.Color.Transparent;
            this.panelName.Controls.Add(this.tableLayoutPanelEditName);
            this.panelName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelName.Location = new System.Drawing.Point(23, 0);
            this.panelName.Margin = new System.Windows.Forms.Padding(0);
            this.panelName.Name = "panelName";
            this.panelName.Size = new System.Drawing.Size(479, 52);
            this.panelName.TabIndex = 0;
            this.panelName.Paint += new System.Windows.Forms.PaintEventHandler(this.panel1_Paint);
            this.panelName.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panelName_MouseClick);
            this.panelName.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.panelName_MouseDoubleClick);
            this.panelName.MouseLeave += new System.EventHandler(this.panelName_MouseLeave);
            this.panelName.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelName_MouseMove);
            // 
            // tableLayoutPanelEditName
            // 
            this.tableLayoutPanelEditName.ColumnCount = 2;
            this.tableLayoutPanelEditName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelEditName.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanelEditName.Controls.Add(this.textBoxEditName, 0, 0);
            this.tableLayoutPanelEditName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelEditName.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelEditName.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelEditName.Name = "tableLayoutPanelEditName";
            this.tableLayoutPanelEditName.RowCount = 1;
            this.tableLayoutPanelEditName.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelEditName.Size = new System.Drawing.Size(479, 52);
            this.tableLayoutPanelEditName.TabIndex = 2;
            this.tableLayoutPanelEditName.Visible = false;
            // 
            // textBoxEditName
            // 
            this.textBoxEditName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxEditName.Location = new System.Drawing.Point(3, 13);
            this.textBoxEditName.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.textBoxEditName.Name = "textBoxEditName";
            this.textBoxEditName.Size = new System.Drawing.Size(450, 25);
            this.textBoxEditName.TabIndex = 0;
            this.textBoxEditName.Leave += new System.EventHandler(this.textBoxEditName_Leave);
            this.textBoxEditName.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.textBoxEditName_PreviewKeyDown);
            // 
            // panelTime
            // 
            this.panelTime.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelTime.Location = new System.Drawing.Point(23, 419);
            this.panelTime.Margin = new System.Windows.Forms.Padding(0);
            this.panelTime.Name = "panelTime";
            this.panelTime.Size = new System.Drawing.Size(479, 26);
            this.panelTime.TabIndex = 0;
            this.panelTime.Paint += new System.Windows.Forms.PaintEventHandler(this.panelTime_Paint);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 23F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.protocolView, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.panelTemp, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.panelTime, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panelName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 52F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 26F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(502, 445);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // protocolView
            // 
            this.protocolView.AllowEdit = false;
            this.protocolView.AnnotateTimes = true;
            this.protocolView.AutoScroll = true;
            this.protocolView.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.protocolView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.protocolView.Cursor = System.Windows.Forms.Cursors.Default;
            this.protocolView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.protocolView.DrawRectangle = ((System.Drawing.RectangleF)(resources.GetObject("protocolView.DrawRectangle")));
            this.protocolView.Location = new System.Drawing.Point(23, 52);
            this.protocolView.Margin = new System.Windows.Forms.Padding(0);
            this.protocolView.Name = "protocolView";
            this.protocolView.ShowHitInfo = false;
            this.protocolView.ShowSegmentGroupHeader = false;
            this.protocolView.Size = new System.Drawing.Size(479, 367);
            this.protocolView.SliceSizeMin = 50;
            this.protocolView.StaticSegmentSize = 200;
            this.protocolView.StaticSliceSize = 50;
            this.protocolView.TabIndex = 0;
            this.protocolView.TempMax = 100;
            this.protocolView.TempMin = 0;
            this.protocolView.Zoom = Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor.ProtocolControl.FitTypeEnum.StaticSlice;
            this.protocolView.SliceClicked += new Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor.ProtocolControl.SliceClickedEventHandler(this.protocolView_SliceClicked);
            this.protocolView.SegmentClicked += new Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor.ProtocolControl.SegmentClickedEventHandler(this.protocolView_SegmentClicked);
            this.protocolView.ProtocolModified += new System.EventHandler(this.protocolView_ProtocolModified);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 419);
            this.panel1.Margin = new System.Windows.Forms.Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(23, 26);
            this.panel1.TabIndex = 1;
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(23, 52);
            this.panel2.TabIndex = 2;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // imageList1
            // 
            for (int i = 0; i < 1; i++) this.imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("imageList1.Image" + i)));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "edit");
            // 
            // imageList2
            // 
            for (int i = 0; i < 6; i++) this.imageList2.Images.Add((System.Drawing.Image)(resources.GetObject("imageList2.Image" + i)));
            this.imageList2.TransparentColor = System.Drawing.Color.Magenta;
            this.imageList2.Images.SetKeyName(0, "RampRate.bmp");
            this.imageList2.Images.SetKeyName(1, "RampRateHot.bmp");
            this.imageList2.Images.SetKeyName(2, "ramp-rate-button-hot.PNG");
            this.imageList2.Images.SetKeyName(3, "ramp-rate-button.png");
            this.imageList2.Images.SetKeyName(4, "ramp-rate-button.png");
            this.imageList2.Images.SetKeyName(5, "Copy of ramp-rate-button.png");
            // 
            // ProtocolViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.tableLayoutPanel1);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "ProtocolViewer";
            this.Size = new System.Drawing.Size(502, 445);
            this.SizeChanged += new System.EventHandler(this.ProtocolViewer_SizeChanged);
            this.panelName.ResumeLayout(false);
            this.tableLayoutPanelEditName.ResumeLayout(false);
            this.tableLayoutPanelEditName.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Selected axis label.
        /// </summary>
        public string AxisLabelY
        {
            get { return yAxisLabel; }
            set 
            { 
                yAxisLabel = value;
            }
        }
        private string yAxisLabel = "Temperature";

        /// <summary>
        /// Selected axis label.
        /// </summary>
        public string AxisLabelX
        {
            get { return xAxisLabel; }
            set 
            { 
                xAxisLabel = value;
            }
        }
        private string xAxisLabel = "Time";

        /// <summary>
        ///  The min Temperature for the Y axis of the protocol graph.
        /// </summary>
        public float TempMin
        {
            get { return this.protocolView.TempMin; }
            set { this.protocolView.TempMin = value; }
        }

        /// <summary>
        ///  The max Temperature for the Y axis of the protocol graph.
        /// </summary>
        public float TempMax
        {
            get { return this.protocolView.TempMax; }
            set { this.protocolView.TempMax = value; }
        }

        /// <summary>
        /// Font to be be used for the axis labels
        /// </summary>        
        public Font AxisLabelFont
        {
            get { return fontAxisLabel; }
            set { fontAxisLabel = value; }
        }
        private Font fontAxisLabel = new Font("Segoe UI", 10.0f);


        /// <summary>
        /// Font to be be used for the protocol labels
        /// </summary>        
        public Font ProtocolLabelFont
        {
            get { return fontProtocolLabel; }
            set { fontProtocolLabel = value; }
        }
        private Font fontProtocolLabel = new Font("Segoe UI", 12.0f);

        public bool ShowTitle
        {
            get { return bShowTitle; }
            set 
            { 
                bShowTitle = value;
                if (bShowTitle)
                    this.tableLayoutPanel1.RowStyles[0].Height = 40;
                else
                    this.tableLayoutPanel1.RowStyles[0].Height = 20;
                RefreshProtocol();
            }
        }
        private bool bShowTitle = true;

        private Panel panelTemp;
        private Panel panelName;
        private Panel panelTime;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel1;
        private Panel panel2;
        private ProtocolControl protocolView;
        private static Brush brushBackground = new SolidBrush(Color.White);
        private static Brush brushFont = new SolidBrush(Color.Black);
		private TextBox textBoxEditName;
		private TableLayoutPanel tableLayoutPanelEditName;
        private ErrorProvider errorProvider1;
        private ImageList imageList1;
        private ImageList imageList2;
    }
}
