/*
 * Pairs one preset step with its progress in a run: start and end times, completion, abort and any
 * error.
 */
using System;

namespace Pelmemex.Apps.VelnoriaX.Presets
{
    public class RunStep
    {
        #region Ctors
        public RunStep(PresetStep step)
        {
            Step = step;
        }

        #endregion

        #region Public Property

        public PresetStep Step { get; private set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public bool IsCompleted { get; set; }

        public bool IsAborted { get; set; }

        public Exception Error { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// PRIME and DISPENSE count as prime-related; every other step type, including NONE, does
        /// not.
        /// </summary>
        public bool IsPrimeRelatedStep()
        {
            if (Step.StepType == StepType.PRIME || Step.StepType == StepType.DISPENSE)
                return true;
            else
                return false;
        }
        #endregion

    }
}
