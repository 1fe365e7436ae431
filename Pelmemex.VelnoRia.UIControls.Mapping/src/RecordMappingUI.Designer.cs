namespace Pelmemex.VelnoRia.UIControls
{
    partial class RecordMappingUI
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RecordMappingUI));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.gbAttributes = new System.Windows.Forms.GroupBox();
            this.textDescription = new System.Windows.Forms.TextBox();
            this.textName = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.groupPlayback = new System.Windows.Forms.GroupBox();
            this.buttonFirst = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList( this.components );
            this.buttonPrevious = new System.Windows.Forms.Button();
            this.buttonStop = new System.Windows.Forms.Button();
            this.buttonLast = new System.Windows.Forms.Button();
            this.buttonNext = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.groupDispensing = new System.Windows.Forms.GroupBox();
            this.cbMappingType = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.cbOrientation = new System.Windows.Forms.ComboBox();
            this.cbTips = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.cbTargetPlate = new System.Windows.Forms.ComboBox();
            this.cbSourcePlate = new System.Windows.Forms.ComboBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkRecord = new System.Windows.Forms.CheckBox();
            this.buttonStopRecording = new System.Windows.Forms.Button();
            this.buttonReset = new System.Windows.Forms.Button();
            this.chipMappingUI = new Pelmemex.VelnoRia.UIControls.ChipMappingUI();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.timer1 = new System.Windows.Forms.Timer( this.components );
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.gbAttributes.SuspendLayout();
            this.groupPlayback.SuspendLayout();
            this.groupDispensing.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.Location = new System.Drawing.Point( 0, 0 );
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add( this.gbAttributes );
            this.splitContainer1.Panel1.Controls.Add( this.groupPlayback );
            this.splitContainer1.Panel1.Controls.Add( this.groupDispensing );
            this.splitContainer1.Panel1.Controls.Add( this.groupBox1 );
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add( this.chipMappingUI );
            this.splitContainer1.Size = new System.Drawing.Size( 866, 624 );
            this.splitContainer1.SplitterDistance = 238;
            this.splitContainer1.TabIndex = 0;
            // 
            // gbAttributes
            // 
            this.gbAttributes.Controls.Add( this.textDescription );
            this.gbAttributes.Controls.Add( this.textName );
            this.gbAttributes.Controls.Add( this.label6 );
            this.gbAttributes.Controls.Add( this.labelName );
            this.gbAttributes.Location = new System.Drawing.Point( 8, 8 );
            this.gbAttributes.Name = "gbAttributes";
            this.gbAttributes.Size = new System.Drawing.Size( 224, 168 );
            this.gbAttributes.TabIndex = 6;
            this.gbAttributes.TabStop = false;
            this.gbAttributes.Text = "Attributes";
            // 
            // textDescription
            // 
            this.textDescription.Location = new System.Drawing.Point( 8, 80 );
            this.textDescription.Multiline = true;
            this.textDescription.Name = "textDescription";
            this.textDescription.Size = new System.Drawing.Size( 200, 80 );
            this.textDescription.TabIndex = 3;
            this.textDescription.TextChanged += new System.EventHandler( this.textDescription_TextChanged );
            // 
            // textName
            // 
            this.textName.Location = new System.Drawing.Point( 8, 40 );
            this.textName.Name = "textName";
            this.textName.Size = new System.Drawing.Size( 200, 20 );
            this.textName.TabIndex = 2;
            this.textName.TextChanged += new System.EventHandler( this.textName_TextChanged );
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point( 8, 64 );
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size( 60, 13 );
            this.label6.TabIndex = 1;
            this.label6.Text = "Description";
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point( 8, 24 );
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size( 35, 13 );
            this.labelName.TabIndex = 0;
            this.labelName.Text = "Name";
            // 
            // groupPlayback
            // 
            this.groupPlayback.Controls.Add( this.buttonFirst );
            this.groupPlayback.Controls.Add( this.buttonPrevious );
            this.groupPlayback.Controls.Add( this.buttonStop );
            this.groupPlayback.Controls.Add( this.buttonLast );
            this.groupPlayback.Controls.Add( this.buttonNext );
            this.groupPlayback.Controls.Add( this.button1 );
            this.groupPlayback.Location = new System.Drawing.Point( 8, 528 );
            this.groupPlayback.Name = "groupPlayback";
            this.groupPlayback.Size = new System.Drawing.Size( 224, 48 );
            this.groupPlayback.TabIndex = 5;
            this.groupPlayback.TabStop = false;
            this.groupPlayback.Text = "Playback Control";
            // 
            // buttonFirst
            // 
            this.buttonFirst.ImageIndex = 0;
            this.buttonFirst.ImageList = this.imageList1;
            this.buttonFirst.Location = new System.Drawing.Point( 84, 16 );
            this.buttonFirst.Name = "buttonFirst";
            this.buttonFirst.Size = new System.Drawing.Size( 24, 24 );
            this.buttonFirst.TabIndex = 6;
            this.buttonFirst.UseVisualStyleBackColor = true;
            this.buttonFirst.Click += new System.EventHandler( this.buttonFirst_Click );
            // 
            // imageList1
            // 
            for ( int i = 0; i < 11; i++ ) this.imageList1.Images.Add( (System.Drawing.Image)( resources.GetObject( "imageList1.Image" + i ) ) );
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName( 0, "media_beginning.png" );
            this.imageList1.Images.SetKeyName( 1, "media_end.png" );
            this.imageList1.Images.SetKeyName( 2, "media_fast_forward.png" );
            this.imageList1.Images.SetKeyName( 3, "media_pause.png" );
            this.imageList1.Images.SetKeyName( 4, "media_play.png" );
            this.imageList1.Images.SetKeyName( 5, "media_play_green.png" );
            this.imageList1.Images.SetKeyName( 6, "media_rewind.png" );
            this.imageList1.Images.SetKeyName( 7, "media_step_back.png" );
            this.imageList1.Images.SetKeyName( 8, "media_step_forward.png" );
            this.imageList1.Images.SetKeyName( 9, "media_stop.png" );
            this.imageList1.Images.SetKeyName( 10, "media_stop_red.png" );
            // 
            // buttonPrevious
            // 
            this.buttonPrevious.ImageIndex = 7;
            this.buttonPrevious.ImageList = this.imageList1;
            this.buttonPrevious.Location = new System.Drawing.Point( 108, 16 );
            this.buttonPrevious.Name = "buttonPrevious";
            this.buttonPrevious.Size = new System.Drawing.Size( 24, 24 );
            this.buttonPrevious.TabIndex = 5;
            this.buttonPrevious.UseVisualStyleBackColor = true;
            this.buttonPrevious.Click += new System.EventHandler( this.buttonPrevious_Click );
            // 
            // buttonStop
            // 
            this.buttonStop.ImageIndex = 10;
            this.buttonStop.ImageList = this.imageList1;
            this.buttonStop.Location = new System.Drawing.Point( 60, 16 );
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size( 24, 24 );
            this.buttonStop.TabIndex = 4;
            this.buttonStop.UseVisualStyleBackColor = true;
            this.buttonStop.Click += new System.EventHandler( this.buttonStop_Click );
            // 
            // buttonLast
            // 
            this.buttonLast.ImageIndex = 1;
            this.buttonLast.ImageList = this.imageList1;
            this.buttonLast.Location = new System.Drawing.Point( 156, 16 );
            this.buttonLast.Name = "buttonLast";
            this.buttonLast.Size = new System.Drawing.Size( 24, 24 );
            this.buttonLast.TabIndex = 3;
            this.buttonLast.UseVisualStyleBackColor = true;
            this.buttonLast.Click += new System.EventHandler( this.buttonLast_Click );
            // 
            // buttonNext
            // 
            this.buttonNext.ImageIndex = 8;
            this.buttonNext.ImageList = this.imageList1;
            this.buttonNext.Location = new System.Drawing.Point( 132, 16 );
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size( 24, 24 );
            this.buttonNext.TabIndex = 2;
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler( this.buttonNext_Click );
            // 
            // button1
            // 
            this.button1.ImageIndex = 5;
            this.button1.ImageList = this.imageList1;
            this.button1.Location = new System.Drawing.Point( 36, 16 );
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size( 24, 24 );
            this.button1.TabIndex = 0;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler( this.button1_Click );
            // 
            // groupDispensing
            // 
            this.groupDispensing.Controls.Add( this.cbMappingType );
            this.groupDispensing.Controls.Add( this.label5 );
            this.groupDispensing.Controls.Add( this.groupBox3 );
            this.groupDispensing.Controls.Add( this.label2 );
            this.groupDispensing.Controls.Add( this.label1 );
            this.groupDispensing.Controls.Add( this.cbTargetPlate );
            this.groupDispensing.Controls.Add( this.cbSourcePlate );
            this.groupDispensing.Location = new System.Drawing.Point( 8, 184 );
            this.groupDispensing.Name = "groupDispensing";
            this.groupDispensing.Size = new System.Drawing.Size( 224, 200 );
            this.groupDispensing.TabIndex = 4;
            this.groupDispensing.TabStop = false;
            this.groupDispensing.Text = "Dispensing";
            // 
            // cbMappingType
            // 
            this.cbMappingType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbMappingType.FormattingEnabled = true;
            this.cbMappingType.Location = new System.Drawing.Point( 88, 72 );
            this.cbMappingType.Name = "cbMappingType";
            this.cbMappingType.Size = new System.Drawing.Size( 128, 21 );
            this.cbMappingType.TabIndex = 10;
            this.cbMappingType.SelectedIndexChanged += new System.EventHandler( this.cbMappingType_SelectedIndexChanged );
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point( 8, 76 );
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size( 75, 13 );
            this.label5.TabIndex = 9;
            this.label5.Text = "Mapping Type";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add( this.label3 );
            this.groupBox3.Controls.Add( this.label4 );
            this.groupBox3.Controls.Add( this.cbOrientation );
            this.groupBox3.Controls.Add( this.cbTips );
            this.groupBox3.Location = new System.Drawing.Point( 8, 112 );
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size( 208, 80 );
            this.groupBox3.TabIndex = 8;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Pipette";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point( 8, 28 );
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size( 58, 13 );
            this.label3.TabIndex = 6;
            this.label3.Text = "Orientation";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point( 8, 52 );
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size( 27, 13 );
            this.label4.TabIndex = 7;
            this.label4.Text = "Tips";
            // 
            // cbOrientation
            // 
            this.cbOrientation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbOrientation.FormattingEnabled = true;
            this.cbOrientation.Location = new System.Drawing.Point( 72, 24 );
            this.cbOrientation.Name = "cbOrientation";
            this.cbOrientation.Size = new System.Drawing.Size( 136, 21 );
            this.cbOrientation.TabIndex = 2;
            this.cbOrientation.SelectedIndexChanged += new System.EventHandler( this.cbOrientation_SelectedIndexChanged );
            // 
            // cbTips
            // 
            this.cbTips.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTips.FormattingEnabled = true;
            this.cbTips.Location = new System.Drawing.Point( 72, 48 );
            this.cbTips.Name = "cbTips";
            this.cbTips.Size = new System.Drawing.Size( 136, 21 );
            this.cbTips.TabIndex = 3;
            this.cbTips.SelectedIndexChanged += new System.EventHandler( this.cbTips_SelectedIndexChanged );
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point( 8, 52 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 65, 13 );
            this.label2.TabIndex = 5;
            this.label2.Text = "Target Plate";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point( 8, 28 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 68, 13 );
            this.label1.TabIndex = 4;
            this.label1.Text = "Source Plate";
            // 
            // cbTargetPlate
            // 
            this.cbTargetPlate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTargetPlate.FormattingEnabled = true;
            this.cbTargetPlate.Location = new System.Drawing.Point( 88, 48 );
            this.cbTargetPlate.Name = "cbTargetPlate";
            this.cbTargetPlate.Size = new System.Drawing.Size( 128, 21 );
            this.cbTargetPlate.TabIndex = 1;
            this.cbTargetPlate.SelectedIndexChanged += new System.EventHandler( this.cbTargetPlate_SelectedIndexChanged );
            // 
            // cbSourcePlate
            // 
            this.cbSourcePlate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbSourcePlate.FormattingEnabled = true;
            this.cbSourcePlate.Location = new System.Drawing.Point( 88, 24 );
            this.cbSourcePlate.Name = "cbSourcePlate";
            this.cbSourcePlate.Size = new System.Drawing.Size( 128, 21 );
            this.cbSourcePlate.TabIndex = 0;
            this.cbSourcePlate.SelectedIndexChanged += new System.EventHandler( this.cbSourcePlate_SelectedIndexChanged );
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add( this.checkRecord );
            this.groupBox1.Controls.Add( this.buttonStopRecording );
            this.groupBox1.Controls.Add( this.buttonReset );
            this.groupBox1.Location = new System.Drawing.Point( 8, 392 );
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size( 224, 128 );
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Recording Control";
            // 
            // checkRecord
            // 
            this.checkRecord.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkRecord.Location = new System.Drawing.Point( 36, 24 );
            this.checkRecord.Name = "checkRecord";
            this.checkRecord.Size = new System.Drawing.Size( 144, 23 );
            this.checkRecord.TabIndex = 6;
            this.checkRecord.Text = "Begin Editing";
            this.checkRecord.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.checkRecord.UseVisualStyleBackColor = true;
            this.checkRecord.CheckedChanged += new System.EventHandler( this.checkRecord_CheckedChanged );
            // 
            // buttonStopRecording
            // 
            this.buttonStopRecording.Location = new System.Drawing.Point( 36, 57 );
            this.buttonStopRecording.Name = "buttonStopRecording";
            this.buttonStopRecording.Size = new System.Drawing.Size( 144, 23 );
            this.buttonStopRecording.TabIndex = 1;
            this.buttonStopRecording.Text = "Stop Editing";
            this.buttonStopRecording.UseVisualStyleBackColor = true;
            this.buttonStopRecording.Click += new System.EventHandler( this.buttonStopRecording_Click );
            // 
            // buttonReset
            // 
            this.buttonReset.Location = new System.Drawing.Point( 36, 89 );
            this.buttonReset.Name = "buttonReset";
            this.buttonReset.Size = new System.Drawing.Size( 144, 23 );
            this.buttonReset.TabIndex = 2;
            this.buttonReset.Text = "Reset";
            this.buttonReset.UseVisualStyleBackColor = true;
            this.buttonReset.Click += new System.EventHandler( this.buttonDeleteLast_Click );
            // 
            // chipMappingUI
            // 
            this.chipMappingUI.BackColor = System.Drawing.SystemColors.Control;
            this.chipMappingUI.DispensingType = Pelmemex.VelnoRia.DataModel.Dispensing.DispenseRecording.DispensingType.Any;
            this.chipMappingUI.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chipMappingUI.Location = new System.Drawing.Point( 0, 0 );
            this.chipMappingUI.Name = "chipMappingUI";
            this.chipMappingUI.Pipette = Pelmemex.VelnoRia.DataModel.Dispensing.DispensingPipette.One;
            this.chipMappingUI.PipetteDistance = 9F;
            this.chipMappingUI.PipetteOrientation = Pelmemex.VelnoRia.DataModel.Dispensing.DispensingOrientation.Vertical;
            this.chipMappingUI.ShowTitlePanel = false;
            this.chipMappingUI.Size = new System.Drawing.Size( 624, 624 );
            this.chipMappingUI.State = Pelmemex.VelnoRia.UIControls.ChipMappingUI.ControlState.Viewing;
            this.chipMappingUI.TabIndex = 0;
            this.chipMappingUI.UsedWellColor = System.Drawing.Color.LightGray;
            this.chipMappingUI.WellsMapped += new Pelmemex.VelnoRia.UIControls.ChipMappingUI.WellMappingEventHandler( this.chipMappingUI_WellsMapped );
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "dsp";
            this.openFileDialog1.Filter = "Dispensing file (*.dsp)|*.dsp";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "dsp";
            this.saveFileDialog1.Filter = "Dispensing file (*.dsp)|*.dsp";
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler( this.timer1_Tick );
            // 
            // RecordMappingUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.splitContainer1 );
            this.Name = "RecordMappingUI";
            this.Size = new System.Drawing.Size( 866, 624 );
            this.Load += new System.EventHandler( this.RecordMappingUI_Load );
            this.splitContainer1.Panel1.ResumeLayout( false );
            this.splitContainer1.Panel2.ResumeLayout( false );
            this.splitContainer1.ResumeLayout( false );
            this.gbAttributes.ResumeLayout( false );
            this.gbAttributes.PerformLayout();
            this.groupPlayback.ResumeLayout(false);
            this.groupDispensing.ResumeLayout( false );
            this.groupDispensing.PerformLayout();
            this.groupBox3.ResumeLayout( false );
            this.groupBox3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button buttonReset;
        private System.Windows.Forms.Button buttonStopRecording;
        private ChipMappingUI chipMappingUI;
        private System.Windows.Forms.GroupBox groupDispensing;
        private System.Windows.Forms.ComboBox cbOrientation;
        private System.Windows.Forms.ComboBox cbTargetPlate;
        private System.Windows.Forms.ComboBox cbSourcePlate;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox cbTips;
        private System.Windows.Forms.GroupBox groupPlayback;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.CheckBox checkRecord;
        private System.Windows.Forms.GroupBox gbAttributes;
        private System.Windows.Forms.TextBox textDescription;
        private System.Windows.Forms.TextBox textName;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cbMappingType;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.Button buttonFirst;
        private System.Windows.Forms.Button buttonPrevious;
        private System.Windows.Forms.Button buttonStop;
        private System.Windows.Forms.Button buttonLast;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Timer timer1;

    }
}
