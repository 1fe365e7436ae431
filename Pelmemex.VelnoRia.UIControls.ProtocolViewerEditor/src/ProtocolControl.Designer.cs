namespace Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor
{
    partial class ProtocolControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtocolControl));
            this.labelMouseOver = new System.Windows.Forms.Label();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // labelMouseOver
            // 
            this.labelMouseOver.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelMouseOver.AutoSize = true;
            this.labelMouseOver.Location = new System.Drawing.Point(4, 289);
            this.labelMouseOver.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelMouseOver.Name = "labelMouseOver";
            this.labelMouseOver.Size = new System.Drawing.Size(43, 17);
            this.labelMouseOver.TabIndex = 0;
            this.labelMouseOver.Text = "label1";
            this.labelMouseOver.Visible = false;
            // 
            // imageList1
            // 
            for (int i = 0; i < 14; i++) this.imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("imageList1.Image" + i)));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "camera");
            this.imageList1.Images.SetKeyName(1, "camerad");
            this.imageList1.Images.SetKeyName(2, "refreshd");
            this.imageList1.Images.SetKeyName(3, "refresh");
            this.imageList1.Images.SetKeyName(4, "gdeleted");
            this.imageList1.Images.SetKeyName(5, "gaddd");
            this.imageList1.Images.SetKeyName(6, "gcheckd");
            this.imageList1.Images.SetKeyName(7, "gdelete");
            this.imageList1.Images.SetKeyName(8, "gadd");
            this.imageList1.Images.SetKeyName(9, "gcheck");
            this.imageList1.Images.SetKeyName(10, "Ledit");
            this.imageList1.Images.SetKeyName(11, "Ladd");
            this.imageList1.Images.SetKeyName(12, "Ldelete");
            this.imageList1.Images.SetKeyName(13, "ramp");
            // 
            // ProtocolControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.labelMouseOver);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ProtocolControl";
            this.Size = new System.Drawing.Size(520, 324);
            this.ClientSizeChanged += new System.EventHandler(this.ProtocolControl_ClientSizeChanged);
            this.SizeChanged += new System.EventHandler(this.ProtocolControl_SizeChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ProtocolView_Paint);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ProtocolControl_MouseClick);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ProtocolControl_MouseDoubleClick);
            this.MouseLeave += new System.EventHandler(this.ProtocolControl_MouseLeave);
            this.MouseHover += new System.EventHandler(this.ProtocolControl_MouseHover);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ProtocolView_MouseMove);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.ProtocolControl_PreviewKeyDown);
            this.Resize += new System.EventHandler(this.ProtocolControl_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelMouseOver;
        private System.Windows.Forms.ImageList imageList1;
    }
}
