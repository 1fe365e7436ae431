/*
 * Drives the singleton error-handling window through its controls. Logging an error shows it in
 * the message box and appends a time-stamped line to the static log text. The save dialog's OK
 * writes that text to a file, and Clear empties both. The log-to-file check box sends later errors
 * to a file and disables Clear. Private controls and the dialog are reached by name and reflection
 * instead of showing dialogs. Each test takes the shared window in the constructor, and Dispose
 * destroys it and resets the static instance field.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Pelmemex.VelnoRia.ErrorHandle;
using Xunit;

namespace Pelmemex.Tests.ErrorHandle
{
    // The error window is a process-wide singleton: its tests run alone.
    [CollectionDefinition("ErrorHandle.Sequential", DisableParallelization = true)]
    public class ErrorHandleSequentialCollection { }

    [Collection("ErrorHandle.Sequential")]
    public class ErrorHandleWindowTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "pmx-errorhandle-" + Guid.NewGuid().ToString("N"));
        readonly Form_ErrorHandlingManager form;

        public ErrorHandleWindowTests()
        {
            Directory.CreateDirectory(dir);
            form = Form_ErrorHandlingManager.GetSingleton();
            // The log text is static and outlives a test, so it is reset before each one.
            ErrorHandlingManager.ErrorLogMessage = "";
        }

        /// <summary>
        /// Searches the whole control tree; if the name is missing, the array is empty and indexing
        /// it throws.
        /// </summary>
        T Find<T>(string name) where T : Control => (T)form.Controls.Find(name, true)[0];

        [Fact]
        public void ErrorHandleWindow_ShowsClearsSavesAndLogsToFile()
        {
            form.Show();
            ErrorHandlingManager.ErrorLog(eAcqERROR.GRIPPER_INIT_ERROR, "timeout");
            Assert.Contains("<<GRIPPER_INIT_ERROR>>timeout", Find<RichTextBox>("m_RTB_Message").Text);
            // A bracketed stamp of eight digits, an underscore and six digits, then the error name
            // in double angle brackets, the message and CRLF.
            Assert.Matches(@"^\[\d{8}_\d{6}\]<<GRIPPER_INIT_ERROR>>timeout\r\n$", ErrorHandlingManager.ErrorLogMessage);
            Assert.Equal(eAcqERROR.GRIPPER_INIT_ERROR, ErrorHandlingManager.ErrorID);

            // Save: the save dialog's OK writes the kept messages to the chosen file
            var dialog = (SaveFileDialog)typeof(Form_ErrorHandlingManager).GetField("m_saveFileDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            dialog.FileName = Path.Combine(dir, "saved.txt");
            // OnFileOk is protected, so it is invoked by reflection to act as if OK were pressed,
            // without showing the dialog.
            typeof(FileDialog).GetMethod("OnFileOk", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { new CancelEventArgs() });
            Assert.StartsWith(ErrorHandlingManager.ErrorLogMessage, File.ReadAllText(dialog.FileName));

            Find<Button>("m_Btn_Clear").PerformClick();
            Assert.Equal("", Find<RichTextBox>("m_RTB_Message").Text);
            Assert.Equal("", ErrorHandlingManager.ErrorLogMessage);

            string logFile = Path.Combine(dir, "errors.log");
            Find<TextBox>("textBox_LogFileName").Text = logFile;
            Find<CheckBox>("checkBox_LogToFile").Checked = true;
            Assert.True(Form_ErrorHandlingManager.IsLogToFile);
            // While logging to file, Clear is expected to be disabled, and it comes back once the
            // box is unchecked.
            Assert.False(Find<Button>("m_Btn_Clear").Enabled);
            ErrorHandlingManager.ErrorLog(eAcqERROR.GRIPPER_INIT_ERROR, "first");
            ErrorHandlingManager.ErrorLog(eAcqERROR.GRIPPER_INIT_ERROR, "second");
            string logged = File.ReadAllText(logFile);
            // Both messages must reach the file, the second after the first.
            Assert.True(logged.IndexOf(">>first\r\n") >= 0 && logged.IndexOf(">>second\r\n") > logged.IndexOf(">>first"));
            Find<CheckBox>("checkBox_LogToFile").Checked = false;
            Assert.True(Find<Button>("m_Btn_Clear").Enabled);
        }

        [Fact]
        public void ErrorHandleWindow_ClosingHidesSoItCanBeShownAgain()
        {
            form.Show();
            form.Close();
            // Closing is expected to hide the form rather than dispose it, so the singleton can be
            // shown and used again.
            Assert.False(form.IsDisposed);
            Assert.False(form.Visible);
            form.Show();
            ErrorHandlingManager.ErrorLog(eAcqERROR.GRIPPER_INIT_ERROR, "again");
            Assert.Contains(">>again", Find<RichTextBox>("m_RTB_Message").Text);
        }

        public void Dispose()
        {
            // leave no window bound to this test thread: the next user gets a fresh one
            form.Dispose();
            // Clearing the private static field makes the next GetSingleton build a new form.
            typeof(Form_ErrorHandlingManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            try { Directory.Delete(dir, true); } catch { }
        }
    }
}
