// Example: lists the built-in presets, saves one as XML and reads it back, and starts tracking a
// run of it.
using System;
using System.IO;
using System.Linq;
using Pelmemex.Apps.VelnoriaX.Presets;

class Program
{
    static void Main()
    {
        // presets[0] below needs this list to hold at least one embedded preset.
        var presets = new PresetFactory().BuildEmbeddedPresets();
        foreach (var p in presets)
            Console.WriteLine("{0,-16} IFC {1}: {2}", p.PresetName, p.IFCBarcodePrefix, string.Join(", ", p.Steps.Select(s => s.StepType)));

        var file = Path.Combine(Path.GetTempPath(), "ExamplePreset.xml");
        presets[0].SaveToFile(file);
        // ReadFromFile builds a new preset from the XML just saved, so the printed name and ID are
        // those that survived the round trip.
        var preset = Preset.ReadFromFile(file);
        Console.WriteLine("Reloaded {0} ({1}) from {2}", preset.PresetName, preset.ID, file);

        var run = new RunPreset(preset) { RunName = "Example run", StartTime = DateTime.Now };
        Console.WriteLine("{0}: {1} steps, single step: {2}, prime related: {3}",
            run.RunName, run.RunSteps.Count, run.IsSingleStep(), run.ContainPrimeRelatedStep());

        var filter = new PresetFilter { CategoryName = "ApplicationType" };
        // One option is added per distinct application type, so three presets that share two types
        // give two options.
        filter.OptionList.AddRange(presets.Select(p => p.ApplicationType).Distinct().Select(t => new PresetFilterOption { OptionType = t }));
        Console.WriteLine("Filter '{0}' with {1} options", filter.DisplayName, filter.OptionList.Count);
    }
}
