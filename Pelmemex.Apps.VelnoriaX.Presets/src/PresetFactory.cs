/*
 * Builds the fixed set of presets that ship with the application, entirely in code.
 * BuildEmbeddedPresets joins four private builders in a fixed order: fast gene expression, SNP
 * type, fast genotyping, then standard gene expression, for nine presets in all. Each preset gets
 * its name, application type and probes from the Preset constructor, and its IFC barcode prefix
 * and steps from an object initializer. Multi-step presets follow one pattern, PRIME then DISPENSE
 * then LOAD_AND_AMPLIFY, while the rest hold a single SINGLE_STEP step.
 */
using Pelmemex.Core.Utilities;
using System;
using System.Collections.Generic;

namespace Pelmemex.Apps.VelnoriaX.Presets
{
    public class PresetFactory
    {        
        /// <summary>
        /// Returns a new list on every call, so each call yields fresh Preset objects with new IDs,
        /// in the order of the builder calls below.
        /// </summary>
        public List<Preset> BuildEmbeddedPresets()
        {
            List<Preset> presets = new List<Preset>();

            presets.AddRange(BuildFastGE());
            presets.AddRange(BuildSNP());
            presets.AddRange(BuildFastGT());
            presets.AddRange(BuildStandardInternalGE());

            return presets;
        }

        /// <summary>
        /// Scripted steps get an estimated length of 20 seconds; DISPENSE steps have no script and
        /// keep a zero length, and each preset's own EstmatedLength stays zero.
        /// </summary>
        private List<Preset> BuildFastGE()
        {
            List<Preset> presets = new List<Preset>();

            // The four presets here share name, application type and probe and differ only in
            // IFCBarcodePrefix and steps, so the name alone does not tell them apart.
            presets.Add(new Preset("GE Fast Taqman", "Fast Gene Expression", new List<string>() { "FAM-MGB" })
            {
                // The prefix 136 also appears on the standard GE preset, so the prefix alone is
                // not unique across the list either.
                IFCBarcodePrefix = "136",
                Steps = new List<PresetStep>()
                {
                    new PresetStep { StepType = StepType.PRIME, Script = "Prime (136x).py", EstmatedLength = TimeSpan.FromSeconds(20) },
                    new PresetStep { StepType = StepType.DISPENSE },
                    new PresetStep { StepType = StepType.LOAD_AND_AMPLIFY, Script = "FastGELoadAndAmplify (136x).py", EstmatedLength = TimeSpan.FromSeconds(20) }
                }
            });

            // A one-step preset; RunPreset.IsSingleStep is true for it because its only step is
            // SINGLE_STEP.
            presets.Add(new Preset("GE Fast Taqman", "Fast Gene Expression", new List<string>() { "FAM-MGB" })
            {
                IFCBarcodePrefix = "201",
                Steps = new List<PresetStep>()
                {
                   new PresetStep { StepType = StepType.SINGLE_STEP, Script = "One-step SARS-CoV-2 Detection (201x).py", EstmatedLength = TimeSpan.FromSeconds(20) },
                }
            });

            presets.Add(new Preset("GE Fast Taqman", "Fast Gene Expression", new List<string>() { "FAM-MGB" })
            {
                IFCBarcodePrefix = "104",
                Steps = new List<PresetStep>()
                {
                    new PresetStep { StepType = StepType.PRIME, Script = "Prime (104x).py", EstmatedLength = TimeSpan.FromSeconds(20) },
                    new PresetStep { StepType = StepType.DISPENSE },
                    new PresetStep { StepType = StepType.LOAD_AND_AMPLIFY, Script = "FastGELoadAndAmplify (104x).py", EstmatedLength = TimeSpan.FromSeconds(20) }
                }
            });

            presets.Add(new Preset("GE Fast Taqman", "Fast Gene Expression", new List<string>() { "FAM-MGB" })
            {
                IFCBarcodePrefix = "169",
                Steps = new List<PresetStep>()
                {
                    new PresetStep { StepType = StepType.SINGLE_STEP, Script = "FastGELoadAndAmplify (169x).py", EstmatedLength = TimeSpan.FromSeconds(20) },                   
                }
            });

            return presets;
        }

        /// <summary>
        /// Both SNP presets list two probes; their prefixes 138 and 166 are reused by the fast
        /// genotyping presets below.
        /// </summary>
        private List<Preset> BuildSNP()
        {
            List<Preset> presets = new List<Preset>();
            
            presets.Add(new Preset("SNP Type", "SNP Type", new List<string>() { "SNPtype-FAM", "SNPtype-HEX" })
            {
                IFCBarcodePrefix = "138",
                Steps = new List<PresetStep>()
                {
                    new PresetStep { StepType = StepType.PRIME, Script = "Prime (138x).py", EstmatedLength = TimeSpan.FromSeconds(20) },
                    new PresetStep { StepType = StepType.DISPENSE },
                    new PresetStep { StepType = StepType.LOAD_AND_AMPLIFY, Script = "FastSNPTypeLoadAndAmplify (138x).py", EstmatedLength = TimeSpan.FromSeconds(20) }
                }
            });
            // The only embedded step that sets PartialThermalProtocolFiles; in every other step
            // that list stays null.
            presets.Add(new Preset("SNP Type", "SNP Type", new List<string>() { "SNPtype-FAM", "SNPtype-HEX" })
            {
                IFCBarcodePrefix = "166",
                Steps = new List<PresetStep>()
                {                   
                    new PresetStep { StepType = StepType.SINGLE_STEP, PartialThermalProtocolFiles = new List<string> {@"Fast\GT\SNPtype 192x24 v1.pcl"},  Script = "FastSNPTypeLoadAndAmplify(166x).py", EstmatedLength = TimeSpan.FromSeconds(20) }
                }
            });

            return presets;
        }

        private List<Preset> BuildFastGT()
        {
            List<Preset> presets = new List<Preset>();

            // Same three-step pattern and prefix as the first SNP preset, differing in name,
            // application type, probes and load script.
            presets.Add(new Preset("Fast Genotyping", "Fast Genotyping", new List<string>() { "FAM-FGT","VIC-FGT"})
            {
                IFCBarcodePrefix = "138",
                Steps = new List<PresetStep>()
                {
                    new PresetStep { StepType = StepType.PRIME, Script = "Prime (138x).py", EstmatedLength = TimeSpan.FromSeconds(20) },
                    new PresetStep { StepType = StepType.DISPENSE },
                    new PresetStep { StepType = StepType.LOAD_AND_AMPLIFY, Script = "FastGTLoadAndAmplify (138x).py", EstmatedLength = TimeSpan.FromSeconds(20) }
                }
            });

            presets.Add(new Preset("Fast Genotyping", "Fast Genotyping", new List<string>() { "FAM-FGT", "VIC-FGT" })
            {
                IFCBarcodePrefix = "166",
                Steps = new List<PresetStep>()
                {
                    new PresetStep { StepType = StepType.SINGLE_STEP, Script = "FastGTLoadAndAmplify(166x)_wEP.py", EstmatedLength = TimeSpan.FromSeconds(20) }
                }
            });

            return presets;
        }

        /// <summary>
        /// Builds one preset that reuses the 136x prime script of the fast GE preset with a
        /// different load-and-amplify script.
        /// </summary>
        private List<Preset> BuildStandardInternalGE()
        {
            List<Preset> presets = new List<Preset>();

            presets.Add(new Preset("GE Taqman", "Gene Expression", new List<string>() { "FAM-MGB" })
            {
                IFCBarcodePrefix = "136",
                Steps = new List<PresetStep>()
                {
                    new PresetStep {StepType = StepType.PRIME, Script= "Prime (136x).py", EstmatedLength = TimeSpan.FromSeconds(20)} ,
                    new PresetStep() { StepType = StepType.DISPENSE},
                    new PresetStep { StepType = StepType.LOAD_AND_AMPLIFY, Script = "GELoadAndAmplify (136x).py" , EstmatedLength = TimeSpan.FromSeconds(20)}
                }
            });

            return presets;
        }
    }
}
