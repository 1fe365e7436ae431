/*
 * Drives the dispensing-map controls as a user would, hosting each in a form and clicking wells at
 * the centre of their drawn rectangles. One control pairs source-plate wells with target wells for
 * a pipette. The other is the editor screen, which picks plates, mapping type and tips, records,
 * saves a .dsp file and loads it again. Private child controls and methods are reached by name
 * through the shared support helpers. Recordings are either built by clicking or made in code with
 * RecordStep and saved. They are then loaded back to check names, steps, pipette and plate
 * choices.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Dispensing;
using Pelmemex.VelnoRia.UIControls;
using Xunit;
using static Pelmemex.Tests.UIControls.UIControlsSupport;

namespace Pelmemex.Tests.UIControls
{
    [Collection("UIControls")]
    public class UIControlsMappingTests
    {
        static string NewTempDir()
        {
            // Each call makes a new folder, so saved maps from different tests never share a path.
            string dir = Path.Combine(Path.GetTempPath(), "uicontrols-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        static void ClickWell(MicroplateWidget plate, string well)
        {
            // The plate is refreshed before the well's drawn rectangle is read, so the click
            // position follows the plate's current painting.
            plate.Refresh();
            Click(plate, Center(plate.Plate.GetWell(well).DrawRect));
        }

        // A source click then a target click maps the eight tips of the pipette, raises
        // WellsMapped once and records the step; a mapped target refuses another mapping.
        [Fact]
        public void MappingEditorMapsPipetteTips()
        {
            ChipMappingUI c = new ChipMappingUI();
            using (Form f = Host(c, 700, 700))
            {
                // An eight-tip pipette held vertically over a 96-well source, so one source click
                // covers a whole column.
                c.Pipette = DispensingPipette.Standard8;
                c.PipetteOrientation = DispensingOrientation.Vertical;
                c.DispensingType = DispenseRecording.DispensingType.Reagents;
                c.SetSourcePlateType(eContainerFormat.SBS96);
                c.SetTargetPlateType(eContainerFormat.D48);
                c.Reset();
                c.BeginRecording();
                int mapped = 0;
                WellMappingEventArgs args = null;
                c.WellsMapped += (s, e) => { mapped++; args = e; };
                MicroplateWidget top = Field<MicroplateWidget>(c, "microPlateTop");
                MicroplateWidget bottom = Field<MicroplateWidget>(c, "microPlateBottom");

                // Source A1 takes A1 to H1, and target A4 places those eight tips on every other
                // row of column 4.
                ClickWell(top, "A1");
                ClickWell(bottom, "A4");
                Assert.Equal(1, mapped);
                Assert.Equal("A1", args.sourceWell.Label);
                Assert.Equal("A4", args.targetWell.Label);
                Assert.Equal(1, c.Recording.Steps.Count);

                ClickWell(top, "A2");
                ClickWell(bottom, "A4");        // its eight targets are mapped already
                // Source A2 would land on the same eight target wells, so no event is raised and
                // the count stays at 1.
                Assert.Equal(1, mapped);

                c.StopRecording();
                Assert.Equal(8, c.Recording.WellMaps.Count);
                foreach (WellMap m in c.Recording.WellMaps)
                {
                    int source = m.SourceWell.RowIndex[0] - 'A';
                    Assert.Equal(1, m.SourceWell.ColumnIndex);
                    // Each source row r maps to target row 'A' + 2r in column 4; for example,
                    // source D1 (r = 3) goes to G4 and H1 goes to O4.
                    Assert.Equal(((char)('A' + 2 * source)).ToString() + "4", m.TargetWell.RowIndex + m.TargetWell.ColumnIndex);
                }
                string file = Path.Combine(NewTempDir(), "map.dsp");
                Assert.True(c.SaveRecordingToFile(file));
                Assert.True(File.Exists(file));
            }
        }

        // A loaded recording; a target click shows its source, all mappings can be shown, the
        // steps played, and the plates exported.
        [Fact]
        public void MappingViewerShowsPartnersAndPlays()
        {
            DispenseRecording rec = new DispenseRecording
            {
                MappingType = DispenseRecording.DispensingType.Reagents,
                Pipette = DispensingPipette.Standard8, PipetteOrientation = DispensingOrientation.Vertical,
                SourcePlateContainerType = eContainerType.PlateFormat, SourcePlateContainerFormat = eContainerFormat.SBS96,
                TargetPlateContainerType = eContainerType.PlateFormat, TargetPlateContainerFormat = eContainerFormat.D48
            };
            // RecordStep takes the target well first and the source second: this step maps source
            // column 1 onto target column 4, and the next maps column 2 onto column 5.
            rec.RecordStep(new ContainerWell("A", 4), new ContainerWell("A", 1), true);
            rec.RecordStep(new ContainerWell("A", 5), new ContainerWell("A", 2), true);
            ChipMappingUI c = new ChipMappingUI();
            using (Form f = Host(c, 700, 700))
            {
                Assert.True(c.LoadRecording(rec));
                MicroplateWidget top = Field<MicroplateWidget>(c, "microPlateTop");
                MicroplateWidget bottom = Field<MicroplateWidget>(c, "microPlateBottom");
                // Target C5 is the second row of the second step (A5, C5, E5, ...), so its source
                // is B2.
                ClickWell(bottom, "C5");
                Assert.True(top.Plate.GetWell("B2").Selected);
                Assert.True(top.Plate.GetWell("B2").Highlighted);

                c.ShowAllMappingsOnPlates();
                UIWell h1 = top.Plate.GetWell("H1");
                Assert.True(h1.ShowTempLabel);
                // Source H1 is the eighth tip of the first step, so its temporary label is the
                // index of target O4.
                Assert.Equal(bottom.Plate.GetWell("O4").Index.ToString(), h1.TempLabel);
                c.ClearShowAllMappingsOnPlates();
                Assert.False(h1.ShowTempLabel);

                Assert.True(c.PlaybackGotoBeginning());
                Assert.True(c.PlaybackGotoNext());
                // With two steps, the second Next runs past the end and returns false.
                Assert.False(c.PlaybackGotoNext());
                Assert.True(c.PlaybackGotoPrevious());
                // Back on the first step, whose targets include A4.
                Assert.True(bottom.Plate.GetWell("A4").Selected);

                using (Bitmap top300 = c.GetSourcePlateBitmap(300))
                using (Bitmap both = c.GetCompositePlateBitmap(300))
                {
                    // The composite is expected to keep the requested width of 300 and be taller
                    // than the source plate alone.
                    Assert.Equal(300, both.Width);
                    Assert.True(both.Height > top300.Height);
                }
            }
        }

        // The mapping table exists from Load on: a target click before any Reset shows "not used".
        [Fact]
        public void MappingViewerTargetClickBeforeReset()
        {
            ChipMappingUI c = new ChipMappingUI();
            using (Form f = Host(c, 700, 700))
            {
                c.SetSourcePlateType(eContainerFormat.SBS96);
                c.SetTargetPlateType(eContainerFormat.D48);
                // Nothing is asserted; the test passes as long as this click does not throw.
                ClickWell(Field<MicroplateWidget>(c, "microPlateBottom"), "A4");
            }
        }

        static void Select(RecordMappingUI ui, string box, object item)
        {
            Field<ComboBox>(ui, box).SelectedItem = item;
            // Pump runs after each selection so that controls depending on the combo box are
            // updated before the test reads them.
            Pump();
        }

        // The editor screen: name, plates (from the shipped chip-definition folder), type,
        // tips, begin and stop editing, save a .dsp file and open it again.
        [Fact]
        public void MappingEditorScreenRecordsSavesAndOpens()
        {
            string file = Path.Combine(NewTempDir(), "map.dsp");
            RecordMappingUI ui = new RecordMappingUI();
            using (Form f = Host(ui, 900, 650))
            {
                ChipMappingUI c = Field<ChipMappingUI>(ui, "chipMappingUI");
                ComboBox targets = Field<ComboBox>(ui, "cbTargetPlate");
                Assert.NotEmpty(targets.Items);
                Field<TextBox>(ui, "textName").Text = "Map1";
                Select(ui, "cbSourcePlate", eContainerFormat.SBS96);
                // The first chip definition in the target list is used as the target.
                Field<ComboBox>(ui, "cbTargetPlate").SelectedIndex = 0;
                Field<ComboBox>(ui, "cbMappingType").SelectedIndex = 0;   // assay detector inlets
                Select(ui, "cbTips", DispensingPipette.One);
                Assert.Equal(DispenseRecording.DispensingType.Reagent, c.DispensingType);
                Assert.Equal("Map1", c.Recording.Name);

                Field<CheckBox>(ui, "checkRecord").Checked = true;
                ClickWell(Field<MicroplateWidget>(c, "microPlateTop"), "B2");
                MicroplateWidget bottom = Field<MicroplateWidget>(c, "microPlateBottom");
                // The first well of the target's Reagents container is clicked; with the
                // single-tip pipette this records exactly one mapping.
                UIWell inlet = (UIWell)bottom.Plate.GetWellContainer("Reagents").Wells[0];
                ClickWell(bottom, inlet.Label);
                Field<Button>(ui, "buttonStopRecording").PerformClick();
                Assert.Equal(1, c.Recording.WellMaps.Count);
                ui.FilePath = file;
                Assert.True(ui.SaveFile(false));
            }

            RecordMappingUI ui2 = new RecordMappingUI();
            using (Form f = Host(ui2, 900, 650))
            {
                // The loader is private and reached by name; it reads the file saved by the first
                // screen.
                Invoke(ui2, "LoadDispensingRecordingFromFile", file);
                Assert.Equal("Map1", Field<TextBox>(ui2, "textName").Text);
                ChipMappingUI c = Field<ChipMappingUI>(ui2, "chipMappingUI");
                Assert.Equal(1, c.Recording.Steps.Count);
                Assert.Equal(DispensingPipette.One, Field<ComboBox>(ui2, "cbTips").SelectedItem);
                Assert.True(c.PlaybackGotoBeginning());
            }
        }

        // The 384-well source plate is shown as such and offers the 16-tip pipette.
        [Fact]
        public void MappingEditorScreen384Source()
        {
            RecordMappingUI ui = new RecordMappingUI();
            using (Form f = Host(ui, 900, 650))
            {
                Select(ui, "cbSourcePlate", eContainerFormat.SBS384);
                // Choosing the 384-well source is expected to add DispensingPipette.Any to the tip
                // list.
                Assert.Contains(DispensingPipette.Any, Field<ComboBox>(ui, "cbTips").Items.Cast<object>());
                MicroplateWidget top = Field<MicroplateWidget>(Field<ChipMappingUI>(ui, "chipMappingUI"), "microPlateTop");
                Assert.Equal(384, top.Plate.AllWellsContainer.Wells.Count);
            }
        }

        // New asks for the settings of a new map and applies them.
        [Fact]
        public void MappingEditorScreenNewMap()
        {
            RecordMappingUI ui = new RecordMappingUI();
            using (Form f = Host(ui, 900, 650))
            {
                // CreateNew shows a modal dialog and blocks, so a timer polls the open forms every
                // 200 ms and answers the dialog from inside its message loop.
                Timer answer = new Timer { Interval = 200 };
                answer.Tick += (s, e) =>
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        NewMappingForm dlg = open as NewMappingForm;
                        if (dlg != null)
                        {
                            // Stopped first so that no later tick answers a second time.
                            answer.Stop();
                            Field<TextBox>(dlg, "textName").Text = "Fresh";
                            Field<ComboBox>(dlg, "cbTips").SelectedItem = DispensingPipette.Four;
                            Field<Button>(dlg, "buttonOK").PerformClick();
                            return;
                        }
                    }
                };
                answer.Start();
                bool created = ui.CreateNew();
                answer.Dispose();                   // no dialog shown: Mono would fire the timer in a later test
                Assert.True(created);
                ChipMappingUI c = Field<ChipMappingUI>(ui, "chipMappingUI");
                Assert.Equal("Fresh", c.Recording.Name);
                Assert.Equal(DispensingPipette.Four, c.Pipette);
                // A map made through the dialog targets a chip definition rather than a plate
                // format.
                Assert.Equal(eContainerType.ChipDefinition, c.Recording.TargetPlateContainerType);
                Assert.Equal("Fresh", Field<TextBox>(ui, "textName").Text);
            }
        }

        // A chip that mixes any pair offers "Mix Inlets", which maps any inlet.
        [Fact]
        public void MappingEditorScreenMixInlets()
        {
            RecordMappingUI ui = new RecordMappingUI();
            using (Form f = Host(ui, 900, 650))
            {
                ComboBox targets = Field<ComboBox>(ui, "cbTargetPlate");
                ((ChipDefinition)targets.Items[0]).Sample_Reagent_MixMethod = ChipDefinition.eMixMethod.AnyPair;
                targets.SelectedIndex = 0;
                ComboBox types = Field<ComboBox>(ui, "cbMappingType");
                // For such a chip, only one mapping type is offered.
                Assert.Equal(1, types.Items.Count);
                types.SelectedIndex = 0;
                Assert.Equal(DispenseRecording.DispensingType.Any, Field<ChipMappingUI>(ui, "chipMappingUI").DispensingType);
            }
        }

        // A recording whose target is an SBS plate loads with the mix type offered, and another
        // plate can then be picked as target.
        [Fact]
        public void MappingEditorScreenPlateTarget()
        {
            string file = Path.Combine(NewTempDir(), "plate.dsp");
            DispenseRecording rec = new DispenseRecording
            {
                Name = "ToPlate", MappingType = DispenseRecording.DispensingType.Any, Pipette = DispensingPipette.One,
                SourcePlateContainerType = eContainerType.PlateFormat, SourcePlateContainerFormat = eContainerFormat.SBS96,
                TargetPlateContainerType = eContainerType.PlateFormat, TargetPlateContainerFormat = eContainerFormat.SBS384
            };
            rec.RecordStep(new ContainerWell("A", 1), new ContainerWell("A", 2), true);
            Assert.True(rec.SaveToFile(file));
            RecordMappingUI ui = new RecordMappingUI();
            using (Form f = Host(ui, 900, 650))
            {
                Invoke(ui, "LoadDispensingRecordingFromFile", file);
                Assert.Equal("ToPlate", Field<TextBox>(ui, "textName").Text);
                // A recording of type Any is offered as Mix Inlets.
                Assert.Equal("Mix Inlets", Field<ComboBox>(ui, "cbMappingType").SelectedItem?.ToString());
                Field<ChipMappingUI>(ui, "chipMappingUI").Reset();    // no recorded steps: no question
                Select(ui, "cbTargetPlate", eContainerFormat.SBS96);
                // Picking SBS96 as the target is expected to be applied to the recording itself.
                Assert.Equal(eContainerFormat.SBS96, Field<ChipMappingUI>(ui, "chipMappingUI").Recording.TargetPlateContainerFormat);
            }
        }

        // A recording whose source is a chip lists chips as sources; picking one applies it.
        [Fact]
        public void MappingEditorScreenChipSource()
        {
            string file = Path.Combine(NewTempDir(), "chip.dsp");
            RecordMappingUI ui = new RecordMappingUI();
            using (Form f = Host(ui, 900, 650))
            {
                // The first listed chip serves as both source and target of the recording made
                // here.
                ChipDefinition chip = (ChipDefinition)Field<ComboBox>(ui, "cbTargetPlate").Items[0];
                DispenseRecording rec = new DispenseRecording
                {
                    Name = "FromChip", MappingType = DispenseRecording.DispensingType.Reagents, Pipette = DispensingPipette.One,
                    SourcePlateContainerType = eContainerType.ChipDefinition, SourcePlateDefinition = chip.GenerateRenderingDefinition(),
                    TargetPlateContainerType = eContainerType.ChipDefinition, TargetPlateDefinition = chip.GenerateRenderingDefinition()
                };
                rec.RecordStep(new ContainerWell("A", 1), new ContainerWell("A", 2), true);
                Assert.True(rec.SaveToFile(file));
            }
            RecordMappingUI ui2 = new RecordMappingUI();
            using (Form f = Host(ui2, 900, 650))
            {
                Invoke(ui2, "LoadDispensingRecordingFromFile", file);
                ComboBox sources = Field<ComboBox>(ui2, "cbSourcePlate");
                Assert.IsType<ChipDefinition>(sources.Items[0]);
                Assert.Equal(0, sources.SelectedIndex);
                Field<ChipMappingUI>(ui2, "chipMappingUI").Reset();    // no recorded steps: no question
                // Index 0 is already selected after loading, so it is cleared first; setting 0
                // again then counts as a change.
                sources.SelectedIndex = -1;
                sources.SelectedIndex = 0;
                Assert.Equal(eContainerType.ChipDefinition, Field<ChipMappingUI>(ui2, "chipMappingUI").Recording.SourcePlateContainerType);
            }
        }
    }
}
