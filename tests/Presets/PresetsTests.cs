/*
 * Checks preset handling. It reads a demo preset from XML, saves it and reloads it. It also covers
 * the embedded presets the factory builds, how a filter picks its display name, and how a run
 * preset tracks the steps of one preset. The demo's durations are ISO 8601 strings, and each
 * script variable's data type decides the runtime type of its value. ReadDemo parses a new object
 * from memory on each call, so tests can change it without affecting one another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Pelmemex.Apps.VelnoriaX.Presets;
using Xunit;

namespace Pelmemex.Tests.Presets
{
    public class PresetsTests
    {
        /// <summary>
        /// PT1H30M is one hour thirty minutes and reads back as 90 minutes; the element names are
        /// spelled as the properties are, EstmatedLength included.
        /// </summary>
        const string DemoXml = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Preset xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <PresetName>Demo GE</PresetName>
  <ApplicationType>Fast Gene Expression</ApplicationType>
  <LicenseKey><Type>GE</Type></LicenseKey>
  <IFCBarcodePrefix>136</IFCBarcodePrefix>
  <EstmatedLength>PT1H30M</EstmatedLength>
  <Probes><string>FAM-MGB</string></Probes>
  <Steps>
    <PresetStep><StepType>PRIME</StepType><EstmatedLength>PT20S</EstmatedLength><Script>Prime (136x).py</Script></PresetStep>
    <PresetStep><StepType>DISPENSE</StepType><EstmatedLength>PT0S</EstmatedLength></PresetStep>
    <PresetStep><StepType>LOAD_AND_AMPLIFY</StepType><EstmatedLength>PT20S</EstmatedLength></PresetStep>
  </Steps>
  <ScriptVariables>
    <ScriptVariable dataType=""integer""><DisplayName>Cycles</DisplayName><Key>cycles</Key><Value>40</Value></ScriptVariable>
    <ScriptVariable dataType=""duration""><DisplayName>Hold</DisplayName><Key>hold</Key><Value>PT20S</Value></ScriptVariable>
  </ScriptVariables>
  <ID>12c10532-872d-4361-8f57-9eeb44951094</ID>
</Preset>";

        static Preset ReadDemo() => Preset.ReadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(DemoXml)));

        static string TempFile()
        {
            var dir = Path.Combine(Path.GetTempPath(), "pmx-presets-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, "preset.xml");
        }

        [Fact]
        public void PresetXmlLoadsSavesAndReloads()
        {
            var preset = ReadDemo();
            Assert.Equal(TimeSpan.FromMinutes(90), preset.EstmatedLength);
            Assert.Equal("GE", preset.LicenseKey.Type);
            // A license key that carries only a type is expected to be disabled.
            Assert.False(preset.LicenseKey.IsEnabled);
            // The integer variable's text 40 comes back as a number, and the duration's PT20S as a
            // TimeSpan of 20 s.
            Assert.Equal(40, preset.ScriptVariables[0].DataValue.GetValue());
            Assert.Equal(TimeSpan.FromSeconds(20), preset.ScriptVariables[1].DataValue.GetValue());

            var file = TempFile();
            preset.SaveToFile(file);
            var reloaded = Preset.ReadFromFile(file);
            Assert.Equal(new Guid("12c10532-872d-4361-8f57-9eeb44951094"), reloaded.ID);
            Assert.Equal(new[] { StepType.PRIME, StepType.DISPENSE, StepType.LOAD_AND_AMPLIFY }, reloaded.Steps.Select(s => s.StepType).ToArray());
            Assert.Equal(TimeSpan.FromSeconds(20), reloaded.Steps[0].EstmatedLength);
            // After a save and reload, the variable's raw text stays as written.
            Assert.Equal("PT20S", reloaded.ScriptVariables[1].Value);
        }

        [Fact]
        public void FactoryBuildsNineEmbeddedPresets()
        {
            var presets = new PresetFactory().BuildEmbeddedPresets();
            // Prefixes repeat across presets (136, 138 and 166 each appear twice), yet all nine
            // IDs differ.
            Assert.Equal(new[] { "136", "201", "104", "169", "138", "166", "138", "166", "136" }, presets.Select(p => p.IFCBarcodePrefix));
            Assert.Equal(9, presets.Select(p => p.ID).Distinct().Count());
        }

        [Fact]
        public void FilterShowsActiveOptionOrSplitCategoryName()
        {
            var filter = new PresetFilter { CategoryName = "IFCFormat" };
            filter.OptionList.Add(new PresetFilterOption { OptionType = "Fmt0" });
            // With no active option, the category name is shown split into words, so IFCFormat
            // becomes IFC Format.
            Assert.Equal("IFC Format", filter.DisplayName);

            filter.OptionList.Add(new PresetFilterOption { OptionType = "Fmt1", IsActive = true });
            // Once an option is active, its type replaces the category name.
            Assert.Equal("Fmt1", filter.DisplayName);
            Assert.Single(filter.ActiveOptionsList);
        }

        [Fact]
        public void RunPresetTracksStepsOfOnePreset()
        {
            var preset = ReadDemo();
            var run = new RunPreset(preset);
            Assert.Equal(3, run.RunSteps.Count);
            Assert.True(run.ContainPrimeRelatedStep());
            Assert.False(run.IsSingleStep());
            // PRIME and DISPENSE count as prime-related; LOAD_AND_AMPLIFY does not.
            Assert.Equal(new[] { true, true, false }, run.RunSteps.Select(s => s.IsPrimeRelatedStep()));

            preset.IFCBarcodePrefix = "201";
            // The run preset reads the prefix from the preset it wraps, so a later change shows
            // through.
            Assert.Equal("201", run.IFCBarcodePrefix);

            // The second embedded preset, prefix 201, is expected to have a single step unrelated
            // to priming.
            var single = new RunPreset(new PresetFactory().BuildEmbeddedPresets()[1]);
            Assert.True(single.IsSingleStep());
            Assert.False(single.ContainPrimeRelatedStep());
        }
    }
}
