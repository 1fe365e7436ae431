/*
 * Drives a hosted ProtocolViewer and the ProtocolValidator through the shared support helpers,
 * asserting on the very model objects built by NewModel. The viewer test is one ordered script:
 * each step's expected ProtocolModified count includes every earlier accepted change. The
 * validator tests run each check on a new STA thread through Validate, which arms a timer to
 * answer the modal "Validation error" box before the blocking validation starts.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel.Protocol.Templates;
using Pelmemex.VelnoRia.UIControls.ProtocolViewerEditor;
using Xunit;
using static Pelmemex.Tests.UIControlsProtoc.UIControlsProtocSupport;

namespace Pelmemex.Tests.UIControlsProtoc
{
    [Collection("UIControlsProtoc")]
    public class UIControlsProtocViewerTests
    {
        // The framed viewer passes slice and segment clicks on as templates, renames the
        // protocol in place (pencil icon, Enter applies, an empty name is refused) and sets the
        // ramp rate of the whole protocol through the ramp-rate button.
        [Fact]
        public void ViewerRenamesAndSetsRampRate()
        {
            RunOnUiThread(() =>
            {
                ProtocolModelTemplate pm = NewModel();
                ProtocolViewer v = new ProtocolViewer();
                Host(v, 700, 450);
                v.ViewControl.AllowEdit = true;
                v.LoadProtocol(pm);
                ProtocolSliceTemplate slice = null;
                ProtocolSegmentTemplate segment = null;
                int modified = 0;
                v.SliceClicked += (s, e) => slice = e.slice;
                v.SegmentClicked += (s, e) => segment = e.segment;
                v.ProtocolModified += (s, e) => modified++;

                // The viewer's events carry templates, so Assert.Same proves they are the model's
                // own segment and slice objects, not copies.
                Click(v.ViewControl, 30, 150);
                Assert.Same(pm.Segments[0], segment);
                Assert.Same(((ProtocolSegmentTemplate)pm.Segments[0]).Slices[0], slice);

                Panel title = Find<Panel>(v, "panelName");
                TextBox name = Find<TextBox>(v, "textBoxEditName");
                // A click near the title panel's top left opens the inline name editor, filled
                // with the current protocol name.
                Click(title, 8, 8);
                Assert.True(name.Visible);
                Assert.Equal("Demo", name.Text);
                name.Text = "";
                // Key invokes OnPreviewKeyDown by reflection; an empty name leaves pm.Name
                // unchanged and raises no ProtocolModified.
                Key(name, Keys.Enter);
                Assert.True(name.Visible);              // refused, the editor stays open
                Assert.Equal("Demo", pm.Name);
                name.Text = "Renamed";
                Key(name, Keys.Enter);
                Assert.False(name.Visible);
                Assert.Equal("Renamed", pm.Name);
                // Only the accepted rename counted: the refused empty name did not.
                Assert.Equal(1, modified);

                // Armed before the click, because the dialog is modal and the click does not
                // return until the timer answers it.
                WhenShown<RampRateEditor>(f =>
                {
                    ComboBox rates = Find<ComboBox>(f, "comboBoxRampRate");
                    rates.SelectedItem = rates.Items.Cast<object>().Single(r => r.ToString() == "Fast");
                    Find<Button>(f, "buttonOK").PerformClick();
                });
                // The ramp-rate button sits 40 px in from the panel's right edge, vertically
                // centred.
                Click(title, title.Width - 40, title.Height / 2);
                Assert.Equal("Fast", pm.ProtocolRampRateType);
                // Every slice of both segments, Melt1 included, now carries 250, the rate asserted
                // for "Fast".
                Assert.All(pm.Segments.Cast<ProtocolSegmentTemplate>().SelectMany(s => s.Slices.Cast<ProtocolSliceTemplate>()),
                    s => Assert.Equal(250, s.RampRate));
                Assert.Equal(2, modified);
                v.FindForm().Close();
            });
        }
    }

    [Collection("UIControlsProtoc")]
    public class UIControlsProtocValidatorTests
    {
        // Runs the validator, answering its message box; returns the result and the message shown.
        static bool Validate(ProtocolModelTemplate pm, out string message)
        {
            // Written on the UI thread and read after Join, so the results leave the thread
            // through these captured locals.
            string shown = null;
            bool ok = false;
            RunOnUiThread(() =>
            {
                System.Windows.Forms.Timer answerer = WhenShown(f => f.Text == "Validation error", f =>
                {
                    // Reads the private msgbox_text field when the box type has one; otherwise
                    // falls back to the form title.
                    FieldInfo text = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    shown = text != null ? (string)text.GetValue(f) : f.Text;
                    f.DialogResult = DialogResult.OK;
                });
                ok = new ProtocolValidator(pm).ValidateProtocol();
                answerer.Dispose();                 // no box shown: Mono would fire the timer on a later thread
            });
            message = shown;
            return ok;
        }

        // A sound protocol passes silently; each broken rule is reported by its first violation.
        [Fact]
        public void ValidatorReportsTheFirstBrokenRule()
        {
            string message;
            // Each Validate call starts its own UI thread, so a failing case leaves no box or
            // timer behind for the next.
            Assert.True(Validate(NewModel(), out message));
            Assert.Null(message);

            ProtocolModelTemplate pm = NewModel();
            // With no segments left, the segment-count rule is the first to fail.
            pm.Segments.Clear();
            Assert.False(Validate(pm, out message));
            Assert.Equal("Protocols must contain at least 1 segment", message);

            pm = NewModel();
            pm.Segments.Reverse();                  // melt before PCR
            Assert.False(Validate(pm, out message));
            Assert.Equal("MCA protocol segments must be after PCR protocol segments", message);

            pm = NewModel();
            ((ProtocolSegmentTemplate)pm.Segments[1]).Slices.Add(new ProtocolSliceTemplate { Name = "Cool", Temperature = 4, Duration = 60, RampRate = 250 });
            Assert.False(Validate(pm, out message));
            // The prefix names segment and slice as "[Melt-Cool]"; StartsWith allows further text
            // after it, and 250 is the same value the viewer test asserts for "Fast".
            Assert.StartsWith("[Melt-Cool] Ramp rate must be Normal 2C/s or slower", message);
        }
    }
}
