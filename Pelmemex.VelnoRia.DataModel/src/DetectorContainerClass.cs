using System;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Reagent container whose mixes hold one Detector per probe type of the run.
    /// </summary>
    [Serializable()]
    public class DetectorContainer : ReagentContainer
    {
        public DetectorMixContents detectorMixContents;

        public DetectorContainer()
        {
        }

        /// <summary>
        /// An SBS plate of the given format with empty reagent mixes.
        /// </summary>
        public DetectorContainer(eContainerFormat cformat)
        {
            SetPlateLayout(cformat);
            AllocateReagentMixes();
        }

        /// <summary>
        /// A container with the layout of the given one (e.g. the chip's reagent inlets) and empty reagent mixes.
        /// </summary>
        public DetectorContainer(ReagentContainer source)
        {
            CopyLayout(source);
            AllocateReagentMixes();
        }

        private void AllocateReagentMixes()
        {
            detectorMixContents = new DetectorMixContents();
            ReagentMixArray = new ReagentMix[iNumberOfWells];
            for (int i = 0; i < iNumberOfWells; i++)
            {
                ReagentMixArray[i] = new ReagentMix();
            }
        }

        /// <summary>
        /// Gives every reagent mix one Detector per probe type and lists the probe types in
        /// detectorMixContents.
        /// </summary>
        /// <param name="objInfo">The run's ProbeType[]; anything else is ignored.</param>
        public override void InitReagents(object objInfo)
        {
            ProbeType[] probeTypes = objInfo as ProbeType[];
            if (probeTypes == null || ReagentMixArray == null)
            {
                return;
            }

            detectorMixContents = new DetectorMixContents();
            foreach (ProbeType probeType in probeTypes)
            {
                detectorMixContents.AddProbeTypeName(probeType.Name);
            }

            for (int i = 0; i < ReagentMixArray.Length; i++)
            {
                if (ReagentMixArray[i] == null)
                {
                    ReagentMixArray[i] = new ReagentMix();
                }
                ReagentMixArray[i].ReagentArray = new Reagent[probeTypes.Length];
                for (int j = 0; j < probeTypes.Length; j++)
                {
                    Detector detector = new Detector();
                    detector.probeType = probeTypes[j];
                    ReagentMixArray[i].ReagentArray[j] = detector;
                }
            }
        }
    }
}
