/*
 * Tracks one run of a preset: operator inputs such as barcodes, plate files and run name, run
 * flags and times, and one RunStep per preset step. The steps are captured once at construction,
 * while IFCBarcodePrefix is read live from the preset.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Pelmemex.Apps.VelnoriaX.Presets
{
    public class RunPreset
    {
        #region Ctors
        /// <summary>
        /// A null preset or a null Steps list throws here. Each RunStep refers to the same
        /// PresetStep object, in the preset's order, and steps added to the preset later are not
        /// picked up.
        /// </summary>
        public RunPreset(Preset preset)
        {
            Preset = preset;
            List<RunStep> runSteps = new List<RunStep>();
            foreach (var step in preset.Steps)
            {
                runSteps.Add(new RunStep(step));
            }
            RunSteps = runSteps.AsReadOnly();
        }
        #endregion

        #region Public Properties

        public String IFCBarcodePrefix { get => Preset.IFCBarcodePrefix; }

        public bool IsDefined { get; set; } = false;

        public bool IsExported { get; set; } = false;

        public bool IsAbortOrError { get; set; } = false;

        public string RunName { get; set; }

        public String Notes { get; set; }

        public string SamplePlateFilePath { get; set; }

        public string ReagentPlateFilePath { get; set; }

        public string BarcodeIFC { get; set; }

        public string BarcodeIP { get; set; }

        public string UserName { get; set; }


        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Boolean? isNetworkExported = null;
        public Boolean? IsNetworkExported
        {
            get => isNetworkExported;
            set => isNetworkExported = value;
        }
                           
        public Preset Preset { get; set; }

        public IReadOnlyList<RunStep> RunSteps { get; private set; }

        #endregion

        #region Methods
        /// <summary>
        /// True only for exactly one step of type SINGLE_STEP, as in the embedded one-step presets.
        /// </summary>
        public bool IsSingleStep()
        {
            return RunSteps.Count == 1 && RunSteps[0].Step.StepType == StepType.SINGLE_STEP;
        }

        /// <summary>
        /// True as soon as any step is PRIME or DISPENSE, as RunStep.IsPrimeRelatedStep decides.
        /// </summary>
        public bool ContainPrimeRelatedStep()
        {
            foreach (var runstep in RunSteps)
            {
                if (runstep.IsPrimeRelatedStep())
                    return true;
            }
            return false;
        }
        #endregion

    }
}
