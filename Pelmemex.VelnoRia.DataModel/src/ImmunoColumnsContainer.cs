using System;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Immunoassay solution mixes loaded through the chip's reagent (column) inlets: either the inlets
    /// themselves (FICC) or an SBS plate dispensed into them.
    /// </summary>
    [Serializable]
    public class ImmunoColumnsContainer : ImmunoInletsContainer
    {
        public ImmunoColumnsContainer()
        {
        }

        /// <summary>
        /// A FICC takes the layout of chipInlets; a plate that of the given format. Every well gets an empty mix.
        /// </summary>
        public ImmunoColumnsContainer(eContainerType containerType, eContainerFormat containerFormat, ContainerBase chipInlets)
            : base(containerType, containerFormat, chipInlets)
        {
        }
    }
}
