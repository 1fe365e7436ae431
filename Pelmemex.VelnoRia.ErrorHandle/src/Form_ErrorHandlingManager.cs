/*
 * Collects error reports into one shared text and shows them in a single tool window.
 * ErrorHandlingManager.ErrorLog stamps each message with the time and the eAcqERROR name, adds it
 * to the static ErrorLogMessage, and then passes it to Form_ErrorHandlingManager.AppendMessage.
 * AppendMessage creates the form on first use and moves the update onto the UI thread. There the
 * text is shown if the window is visible, and it is appended to the log file when file logging is
 * on. The log path and the logging flag are static, so they hold across form state, while Clear
 * and Save both act on the shared message text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.ErrorHandle
{
    /// <summary>
    /// The window that displays the error stream and can also write it to a file; one instance is
    /// shared through GetSingleton.
    /// </summary>
    public class Form_ErrorHandlingManager : Form
    {
        private System.Windows.Forms.Button m_Btn_Save;
        private System.Windows.Forms.Button m_Btn_Clear;
        private System.Windows.Forms.RichTextBox m_RTB_Message;
        private System.Windows.Forms.SaveFileDialog m_saveFileDialog;
        private System.Windows.Forms.Button button_BrowseFile;
        private System.Windows.Forms.TextBox textBox_LogFileName;
        private System.Windows.Forms.CheckBox checkBox_LogToFile;
        /// <summary>
        /// Path of the continuous log file, shared with LogFileName. The constructor sets a
        /// default, and the text box value replaces it when logging is switched on.
        /// </summary>
        private static string m_StrLogFileName;
        /// <summary>
        /// When true, every message that reaches UpdateLog is also appended to m_StrLogFileName;
        /// the Load handler reads it to restore the checkbox state.
        /// </summary>
        private static bool m_bLogToFile = false;
        #region Singleton stuffs
        /// <summary>
        /// Lock object for the double-checked creation in GetSingleton.
        /// </summary>
        static private object syncLock = new Object();
        #endregion

        #region Class constructors
        public Form_ErrorHandlingManager()
        {
            InitializeComponent();
            // The folder is created before the file name is added, because the name is joined
            // straight onto the configured path; any separator must already be part of
            // LogFilePathName.
            m_StrLogFileName = Common.XML_FILE_PATH.LogFilePathName;
            Directory.CreateDirectory(m_StrLogFileName);
            m_StrLogFileName += Utilities.ComposeFileName(SystemInformation.ComputerName, "Error", "Log", Common.Utilities.eTimeStamp.DAY);
        }
        #endregion

        #region Instance Management
        /// <summary>
        /// Typed as object, so GetSingleton casts it on return.
        /// </summary>
        private static object instance;

        /// <summary>
        /// Creates the form on the first call. The outer null check skips the lock once an instance
        /// exists, and the inner check stops two threads that both saw null from building two
        /// forms.
        /// </summary>
        public static Form_ErrorHandlingManager GetSingleton()
        {
            if (instance == null)
            {
                lock (syncLock)
                {
                    if (instance == null)
                    {
                        instance = new Form_ErrorHandlingManager();
                    }
                }
            }
            return (Form_ErrorHandlingManager)instance;
        }
        #endregion

        #region ErrorHandlingManager.

        /// <summary>
        ///  Get the name of the error log file
        /// </summary>
        public static string LogFileName
        {
            get 
            { 
                return m_StrLogFileName;
            }
            set 
            { 
                m_StrLogFileName = value;
            }
        }

        /// <summary>
        /// Indicates whether the system should log to a file.
        /// </summary>
        public static bool IsLogToFile
        { 
            get 
            { 
                return m_bLogToFile;
            }
            set 
            { 
                m_bLogToFile = value;
            }               
        }
        #endregion
        #region UI
        #region Delegates
        public delegate void UpdateLogCallBack(String strMsg);
        #endregion

        // Required designer variable.
        private System.ComponentModel.Container components;

        // Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit dispose; the base call always
            // runs.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            this.m_Btn_Save = new System.Windows.Forms.Button();
            this.m_Btn_Clear = new System.Windows.Forms.Button();
            this.m_RTB_Message = new System.Windows.Forms.RichTextBox();
            this.m_saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.button_BrowseFile = new System.Windows.Forms.Button();
            this.textBox_LogFileName = new System.Windows.Forms.TextBox();
            this.checkBox_LogToFile = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_Btn_Save
            // 
            this.m_Btn_Save.Location = new System.Drawing.Point(158, 282);
            this.m_Btn_Save.Name = "m_Btn_Save";
            this.m_Btn_Save.Size = new System.Drawing.Size(75, 23);
            this.m_Btn_Save.TabIndex = 5;
            this.m_Btn_Save.Text = "Save";
            this.m_Btn_Save.Click += new System.EventHandler(this.m_Btn_Save_Click);
            // 
            // m_Btn_Clear
            // 
            this.m_Btn_Clear.Location = new System.Drawing.Point(12, 282);
            this.m_Btn_Clear.Name = "m_Btn_Clear";
            this.m_Btn_Clear.Size = new System.Drawing.Size(75, 23);
            this.m_Btn_Clear.TabIndex = 4;
            this.m_Btn_Clear.Text = "Clear";
            this.m_Btn_Clear.Click += new System.EventHandler(this.m_Btn_Clear_Click);
            // 
            // m_RTB_Message
            // 
            this.m_RTB_Message.BackColor = System.Drawing.Color.FromArgb(255, 128, 128);
            this.m_RTB_Message.Location = new System.Drawing.Point(2, 2);
            this.m_RTB_Message.Name = "m_RTB_Message";
            this.m_RTB_Message.Size = new System.Drawing.Size(257, 229);
            this.m_RTB_Message.TabIndex = 3;
            this.m_RTB_Message.Text = "";
            // 
            // m_saveFileDialog
            // 
            this.m_saveFileDialog.DefaultExt = "txt";
            this.m_saveFileDialog.Filter = "Log file|*.txt";
            this.m_saveFileDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.SaveErrorLogFile);
            // 
            // button_BrowseFile
            // 
            this.button_BrowseFile.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.button_BrowseFile.Location = new System.Drawing.Point(183, 232);
            this.button_BrowseFile.Name = "button_BrowseFile";
            this.button_BrowseFile.Size = new System.Drawing.Size(50, 23);
            this.button_BrowseFile.TabIndex = 8;
            this.button_BrowseFile.Text = "Browse";
            this.button_BrowseFile.Click += new System.EventHandler(this.button_BrowseFile_Click);
            // 
            // textBox_LogFileName
            // 
            this.textBox_LogFileName.Location = new System.Drawing.Point(12, 256);
            this.textBox_LogFileName.Name = "textBox_LogFileName";
            this.textBox_LogFileName.Size = new System.Drawing.Size(221, 20);
            this.textBox_LogFileName.TabIndex = 7;
            // 
            // checkBox_LogToFile
            // 
            this.checkBox_LogToFile.AutoSize = true;
            this.checkBox_LogToFile.Location = new System.Drawing.Point(12, 237);
            this.checkBox_LogToFile.Name = "checkBox_LogToFile";
            this.checkBox_LogToFile.Size = new System.Drawing.Size(79, 17);
            this.checkBox_LogToFile.TabIndex = 6;
            this.checkBox_LogToFile.Text = "Log To File";
            this.checkBox_LogToFile.UseVisualStyleBackColor = true;
            this.checkBox_LogToFile.CheckedChanged += new System.EventHandler(this.checkBox_LogToFile_CheckedChanged);
            // 
            // Form_ErrorHandlingManager
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(259, 311);
            this.Controls.Add(this.button_BrowseFile);
            this.Controls.Add(this.textBox_LogFileName);
            this.Controls.Add(this.checkBox_LogToFile);
            this.Controls.Add(this.m_Btn_Save);
            this.Controls.Add(this.m_Btn_Clear);
            this.Controls.Add(this.m_RTB_Message);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form_ErrorHandlingManager";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Error Handling";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form_ErrorHandlingManager_FormClosing);
            this.Load += new System.EventHandler(this.Form_ErrorHandlingManager_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// Popup the dialog for saving the error log with the default file name
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Btn_Save_Click(object sender, System.EventArgs e)
        {
            // The suggested name is rebuilt on each click, so its day stamp matches the current
            // day. The file itself is written by SaveErrorLogFile when the user confirms the
            // dialog.
            ErrorHandlingManager.SetDefaultFileName();
            m_saveFileDialog.FileName = ErrorHandlingManager.ErrorLogFileName;
            m_saveFileDialog.ShowDialog();
        }

        /// <summary>
        /// Clear the displayed and the kept error messages
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_Btn_Clear_Click(object sender, System.EventArgs e)
        {
            // Both the displayed text and the kept copy must be emptied; clearing only the box
            // would leave old messages for a later Save to write.
            m_RTB_Message.Clear();
            ErrorHandlingManager.ErrorLogMessage = "";
        }

        /// <summary>
        /// Delegate function to provide thread-safe updating on the UI
        /// </summary>
        /// <param name="strMsg"></param>
        public static void AppendMessage(string strMsg)
        {
            // Static entry point used by ErrorHandlingManager.ErrorLog. It may be called from any
            // thread, and the first call builds the form.
            GetSingleton().UpdateLog(strMsg);
        }

        /// <summary>
        /// Update the message
        /// </summary>
        private void UpdateLog(string strMsg)
        {
            // When called off the UI thread, the method calls itself again through the delegate.
            // Invoke blocks the caller until the UI thread has run the else branch.
            if (m_RTB_Message.InvokeRequired)
            {
                // There is a thread that is trying to access the UI.  Let's free him up!
                // Create a delegate for the call.
                UpdateLogCallBack delUpdateLog = new UpdateLogCallBack(this.UpdateLog);
                // Now call the callback
                this.Invoke(delUpdateLog, new Object[] { strMsg });
            }
            else
            {
                // It's now safe to update the log without hanging the UI!
                if (this.Visible)
                {
                    // Messages that arrive while the window is hidden are not added to the box,
                    // although ErrorLog still keeps them in ErrorLogMessage.
                    m_RTB_Message.Text += strMsg;
                    m_RTB_Message.Focus();
                    // Putting the caret after the last character and then calling ScrollToCaret
                    // keeps the newest message in view.
                    m_RTB_Message.SelectionStart = m_RTB_Message.Text.Length;
                    m_RTB_Message.ScrollToCaret();
                }
                // File logging does not depend on visibility, so a hidden window still writes each
                // message to the log file.
                if (m_bLogToFile)
                {
                    LogToFile(strMsg);
                }
            }

        }

        /// <summary>
        /// Logging the message to the default filename
        /// </summary>
        /// <param name="StrMsg"></param>
        private void LogToFile(string StrMsg)
        {
            // Append mode creates the file if it is missing and writes at its end. The file is
            // opened and closed for each message, so no handle stays open between calls. The text
            // is written unchanged because it already ends in \r\n from ErrorLog.
            using (FileStream fs = new FileStream(m_StrLogFileName, FileMode.Append))
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.Write(StrMsg);
                // Closing the writer flushes its buffered text before the underlying stream is closed.
                sw.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Save the error log file here
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveErrorLogFile(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This is the dialog's FileOk handler, so it runs after OK from both the Save and the
            // Browse buttons. Create overwrites any existing file with the whole kept message
            // text.
            using (FileStream fs = new FileStream(m_saveFileDialog.FileName, FileMode.Create))
            using (StreamWriter sw = new StreamWriter(fs))
            {
                // WriteLine adds one more line break after the last message's own \r\n.
                sw.WriteLine(ErrorHandlingManager.ErrorLogMessage);
                sw.Close();
                fs.Close();
            }
        }

        /// <summary>
        /// Popup the dialog for saving the error log file
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void button_BrowseFile_Click(object sender, System.EventArgs e)
        {
            // This is the same dialog that Save uses, so confirming it here also writes the kept
            // messages to the chosen file.
            m_saveFileDialog.ShowDialog();
            // FileName keeps its last value after a cancel, so a name from an earlier Save or
            // Browse can still be copied into the box.
            if (m_saveFileDialog.FileName.Length > 0)
            {
                textBox_LogFileName.Text = m_saveFileDialog.FileName;
            }
        }

        /// <summary>
        /// Set the bool variable for user selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void checkBox_LogToFile_CheckedChanged(object sender, System.EventArgs e)
        {
            // Turning logging on needs a file name. The path comes from the text box, which can be
            // typed into directly or filled by Browse.
            if (checkBox_LogToFile.Checked == true)//user confirmed
            {
                if (textBox_LogFileName.Text.Length == 0)//file name cannot be empty
                {
                    // Unchecking here runs this handler again through the else branch, which
                    // leaves the flag false and the buttons enabled before the message box
                    // appears.
                    checkBox_LogToFile.Checked = false;
                    MessageBox.Show("Please specify the Log file name first.");
                    return;
                }
                // The typed path replaces the constructor's default file name for all later
                // writes.
                m_StrLogFileName = textBox_LogFileName.Text;
                m_bLogToFile = true;

                // While logging is on, Clear, Save and Browse are disabled, so the kept text and
                // the target path cannot change until logging is switched off.
                m_Btn_Clear.Enabled = false;
                m_Btn_Save.Enabled = false;
                button_BrowseFile.Enabled = false;
            }
            else//clear the status
            {
                m_bLogToFile = false;
                m_Btn_Clear.Enabled = true;
                m_Btn_Save.Enabled = true;
                button_BrowseFile.Enabled = true;
            }
        }

        /// <summary>
        /// Initializes the form according to the file logging status
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Form_ErrorHandlingManager_Load(object sender, System.EventArgs e)
        {
            // The static flag can already be true from an earlier setting, so the controls are
            // rebuilt to match it. The text box is filled before Checked is set, because setting
            // Checked fires CheckedChanged. That handler rejects an empty name and copies the text
            // back into m_StrLogFileName.
            if (m_bLogToFile == true)
            {
                m_Btn_Clear.Enabled = false;
                m_Btn_Save.Enabled = false;
                button_BrowseFile.Enabled = false;
                textBox_LogFileName.Text = m_StrLogFileName;
                checkBox_LogToFile.Checked = true;
                // With the checkbox disabled, logging cannot be turned off from this window once
                // it loads in logging mode.
                checkBox_LogToFile.Enabled = false;
            }
        }

        private void Form_ErrorHandlingManager_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // The window is shared through GetSingleton, so closing it by the user only hides it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.Hide();
            }
        }
        #endregion

    }
    /// <summary>
    /// Holds the shared error text and the last error code in static fields. ErrorLog is the one
    /// method that builds each line and sends it to the window.
    /// </summary>
    public class ErrorHandlingManager
    {
        /// <summary>
        /// Backs LogToFie. It is separate from Form_ErrorHandlingManager.IsLogToFile, and setting
        /// one does not change the other.
        /// </summary>
        private bool m_bLogToFile;
        static private string m_strErrorLogFileName = "";
        /// <summary>
        /// Every message since start or since the last Clear, each ending in \r\n; SaveErrorLogFile
        /// writes exactly this text.
        /// </summary>
        static private string m_strErrorLogMessage = "";
        static private readonly object m_MessageLock = new object();
        /// <summary>
        /// Holds only the most recent code; each ErrorLog call overwrites it.
        /// </summary>
        static private eAcqERROR m_eErrorID; 
        /// <summary>
        /// Get log related information
        /// </summary>
        public static string ErrorLogFileName
        {
            get
            {
                return m_strErrorLogFileName;
            }
            set
            {
                m_strErrorLogFileName = value; 
            }
        }

        public bool LogToFie
        { 
            get 
            { 
                return m_bLogToFile;
            }
            set 
            { 
                m_bLogToFile = value;
            }                 
        }

        public static string ErrorLogMessage
        { 
            get 
            {
                return m_strErrorLogMessage;
            }
            set 
            { 
                lock (m_MessageLock)
                {
                    m_strErrorLogMessage = value; 
                }
            }
        }

        public static eAcqERROR ErrorID
        {
            get
            {
                return m_eErrorID;
            }
            set
            {
                m_eErrorID = value;
            }
        }

        /// <summary>
        /// set the default file name for error log
        /// </summary>
        public static void SetDefaultFileName()
        {   
            // Uses the same day stamp as the constructor's log name, but the parts "Matrix",
            // "Error" and "txt" are fixed, so every save on one day suggests the same name.
            ErrorLogFileName = Common.XML_FILE_PATH.LogFilePathName +Utilities.ComposeFileName("Matrix", "Error", "txt", Common.Utilities.eTimeStamp.DAY );

        }
        #region Class constructors
        public ErrorHandlingManager()
        {
        }
        #endregion
        /// <summary>
        /// Log the error message to the standard output or to the file
        /// </summary>
        /// <param name="eErr"></param>
        /// <param name="strMsg"></param>
        public static void ErrorLog(eAcqERROR eErr, String strMsg)
        {
            ErrorID = eErr;

            string strBuffer = "[" + Utilities.GetDateTime() + "]";            
            // For eErr = GRIPPER_INIT_ERROR and strMsg "timeout", the line is "[" + GetDateTime()
            // + "]<<GRIPPER_INIT_ERROR>>timeout\r\n". Enum ToString gives the member name, or the
            // number if the value has no name.
            strBuffer += "<<" + eErr.ToString() + ">>" + strMsg + "\r\n";

            // The message is kept before it is displayed, so Save still has it when the window is
            // hidden or the display call fails.
            lock (m_MessageLock)
            {
                m_strErrorLogMessage += strBuffer;           //keep a copy no matter what
            }
            // Display and file logging run on the UI thread, and a call from a worker thread waits
            // until they finish.
            Form_ErrorHandlingManager.AppendMessage(strBuffer);
        }
    }
    /// <summary>
    /// Defined List of all reported errors from Acquisition and Analysis tire
    /// 
    /// The following rules apply:
    /// 1. no change of the definitation for the existing errors
    /// 2. new errors added at the end of the function or module defintion
    /// 
    /// </summary>
    /// 
    public enum eAcqERROR
    {
        /// <summary>
        /// Every value is set explicitly, so a member's code does not depend on its place in the
        /// list; for example, the Z stage block at -2300 comes after the vacuum block at -2900.
        /// Codes are grouped by device or module in numeric blocks, and the log shows the member
        /// name rather than the number.
        /// </summary>
        UNKNOWN_ERROR = -1,                                             
        UNKNOW_AXIS_HW_MOTOR_DETECT_ERROR				= -2,
        STATE_MACHINE_TRANSITION_ERROR					= -1000,
        
        THERMOCYCLER_DEFAULT_TEMPERAUTE_FAILED			= -2100,
        THERMOCYCLER_SET_TEMPERAUTE_FAILED				= -2101,
        THERMOCYCLER_HOLD_TEMPERAUTE_FAILED				= -2102,
        THERMOCYCLER_INIT_CHECK_ONLINE_FAILED			= -2103,
        THERMOCYCLER_INIT_COMPORT_FAILED				= -2104,
        THERMOCYCLER_INIT_GET_TEMPERATURE_FAILED		= -2105,
        THERMOCYCLER_INIT_GET_VERSION_FAILED			= -2106,
        THERMOCYCLER_SET_TEMPERATURE_EXCEED_RANGE		= -2107,
        THERMOCYCLER_TEMPERATURE_CALIBRATION_FAILED		= -2108,
        
        TRANSFER_INIT_ERROR								= -2400,
        TRANSFER_EJECT_ERROR							= -2401,
        TRANSFER_HANDOFF_ERROR							= -2402,
        
        GRIPPER_INIT_ERROR								= -2450,
        GRIPPER_DEFAULT_POSITION_ERROR					= -2451,
        GRIPPER_SET_POSITION_ERROR						= -2452,
         
        EMISSION_FILTER_INIT_ERROR						= -2500,
        EMISSION_FILTER_HW_ERROR						= -2501,
        EMISSION_FILTER_HOME_POSITION_ERROR				= -2502,
        EMISSION_FILTER_POSITION_ERROR					= -2503,
        
        EMISSION_SHUTTER_CLOSE_ERROR					= -2600,
        EMISSION_SHUTTER_OPEN_ERROR						= -2601,
        
        EXCITATION_FILTER_INIT_ERROR					= -2700,
        EXCITATION_FILTER_HW_ERROR						= -2701,
        EXCITATION_FILTER_HOME_POSITION_ERROR			= -2702,
        EXCITATION_FILTER_POSITION_ERROR				= -2703,
        
        EXCITATION_SHUTTER_ARM_ERROR					= -2800,
        EXCITATION_SHUTTER_CLOSE_ERROR					= -2801,
        EXCITATION_SHUTTER_OPEN_ERROR					= -2802,
         
        VACUUM_HOLDING_ERROR							= -2900,
        VACUUM_RELEASE_ERROR							= -2901,
        
        Z_STAGE_EXCEED_MAX_MOVE_ERROR					= -2300,
        Z_STAGE_INIT_ERROR								= -2301,
        Z_STAGE_DEFAULT_POSITION_ERROR					= -2302,
        Z_STAGE_SET_POSITION_ERROR						= -2303,
        IMAGE_CAPTURE_INIT_HARDWARE_FAILED				= -3000,
        IMAGE_CAPTURE_CONFIG_ERROR						= -3001,
        IMAGE_CAPTURE_ARM_CCD_ERROR						= -3002,
        IMAGE_CAPTURE_ON_ERROR							= -3003,
        IMAGE_CAPTURE_OFF_ERROR							= -3004,
        IMAGE_CAPTURE_DATA_TRANSFER_ERROR				= -3005,
        IMAGE_CAPTURE_TIMEOUT_PARAM_WRONG				= -3006,
        
        AXIS_SET_POSITION_ERROR							= -4000,
        AXIS_OUT_OF_LIMIT                               = -4001,
        AXIS_STEP_ERROR                                 = -4002,
        AXIS_NO_MOTOR_DETECTED_ERROR                    = -4003,
        AXIS_UPPER_LIMIT_ERROR                          = -4004,
		AXIS_MOVE_TIMEOUT_ERROR							= -4005,
		AXIS_LOWER_LIMIT_ERROR							= -4006,
        
        PROTOCOL_EMPTY_SCRIPTS							= -5000,
        PROTOCOL_RUN_COMMAND_DISPATCH_ERROR				= -5001,
        PROTOCOL_READING_ERROR							= -5002,
        ERROR_PARSING_PROTOCOL							= PROTOCOL_READING_ERROR,
        ERROR_FILE_PARSE								= -5003,
        
        OASIS4I_HW_MODE_ERROR                           = -10001,
        OASIS4I_HW_INIT_ERROR                           = -10002,
        OASIS4I_HW_READ_ERROR							= -10003,
        OASIS4I_HW_WRITE_ERROR							= -10004,
        OASIS4I_GET_DRIVER_OPEN_ERROR                   = -10005,
        OASIS4I_READ_AXIS_STATUS_ERROR					= -10006,
        OASIS4I_MOTOR_NOT_DETECTED_ERROR				= -10007, 
        OASIS4I_READ_PCB_STATUS_EX_ERROR				= -10008,
        OASIS4I_XA1_BOARD_NOT_DETECTED_ERROR            = -10009,
        OASIS4I_SET_FILTER_CHANGER_ERROR                = -10010,
        OASIS4I_SET_FILTER_COUNT_ERROR                  = -10011,
        OASIS4I_SET_FILTER_HOME_OFFSET_ERROR            = -10012,
        OASIS4I_OI_GetAxisStepsPerRev_ERROR             = -10013,
        OASIS4I_OI_GetAxisStepSize_ERROR                = -10014,
        OASIS4I_OI_ReadAxis_ERROR                       = -10015,
        OASIS4I_OI_SetAxisCruise_ERROR                  = -10016,
        OASIS4I_OI_SetAxisRamp_ERROR                    = -10017,
        OASIS4I_OI_SetPitchF_ERROR                      = -10018,
        OASIS4I_OI_InitFilterChanger_ERROR              = -10019,
        OASIS4I_OI_MoveToFilter_ERROR                   = -10020,
        OASIS4I_OI_WaitForAxisStopped_ERROR             = -10021,
        OASIS4I_OI_SelectFilterChanger_ERROR            = -10022,
        OASIS4I_OI_ReadFilterChangerInfo_ERROR          = -10023,
        OASIS4I_OI_ReadAxisStatus_ERROR                 = -10024,
        OASIS4I_OI_GetAxisRamp_ERROR                    = -10025,
        OASIS4I_OI_GetAxisMaxMove_ERROR                 = -10026,
        OASIS4I_OI_SetAxisStepSize_ERROR                = -10027,
        OASIS4I_OI_SetAxisSense_ERROR                   = -10028,
        OASIS4I_OI_SetAxisBacklash_ERROR                = -10029,
        OASIS4I_OI_ReadAxisRampValue_ERROR              = -10030,
        OASIS4I_OI_MoveAxis_ERROR                       = -10031,
        OASIS4I_OI_HaltAxis_ERROR                       = -10032,
        OASIS4I_OI_SetPosition_ERROR                    = -10033,
        OASIS4I_OI_ResetHardware_ERROR                  = -10034,
        OASIS4I_OI_SetCruiseT_ERROR                     = -10035,
        OASIS4I_OI_SetRampT_ERROR                       = -10036,
		OASIS4I_OI_SetPitchT_ERROR                      = -10037,

		NI_FILTER_HOME_SWITCH_ERROR						= -11000,
		NI_COUNTER_IO_ERROR								= -11001,
		
		Functional_Motion_Control_GetMotorInfo_ERROR	= -12000,

		SYSTEM_CONFIG_READ_XML_FILE_ERROR				= -13000,
		eFAILTOOPENCFGFILE_BASE							= SYSTEM_CONFIG_READ_XML_FILE_ERROR,
		SYSTEM_CONFIG_READ_ATTRIBUTE_ERROR				= -13001,
		
		BARCODE_SERIAL_PORT_OPEN_ERROR					= -14000,
		BARCODE_SERIAL_PORT_WRITE_ERROR					= -14001,
		BARCODE_SEND_COMMAND_ERROR						= -14002,
		BARCODE_READ_CONFIGURATION_ERROR				= -14003,
		BARCODE_ENABLE_FAILED							= -14004,
		BARCODE_DISABLE_FAILED							= -14005,
        
		CHIP_DEFINITION_LOAD_ERROR						= -15000,
		CHIP_DEFINITION_READ_ATTRIBUTE_ERROR			= -15001,
		Chip_NotFound_CHIPDEFINITION					= CHIP_DEFINITION_LOAD_ERROR,
		Chip_Incorrect_CHIPDEFINITION					= CHIP_DEFINITION_READ_ATTRIBUTE_ERROR,
        
		AUTOFOCUS_POSITION_OVER_UPPER_LIMIT				= -16000,
		AUTOFOCUS_POSITION_BELOW_VACUUM_ON				= -16001,
		AUTOFOCUS_PARAMETER_BMIMAGE_ARRAY_INDEX_OUT_OF_BOUND				= -16002,
		AUTOFOCUS_IMAGE_FILE_SAVE_FAILED					= -16003,
		AUTOFOCUS_ALGORITHM_RETURN_ERROR = -16004,
		
		INSTRUMENT_CONTROL_IS_IN_ERROR_STATE			= -17000,

		DOSE_METER_ARM_ERROR							= -18000
        
    }
}
