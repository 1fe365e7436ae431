using System;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Immunoassay solution mixes loaded through the chip's sample (row) inlets: either the inlets
    /// themselves (FICC) or an SBS plate dispensed into them.
    /// </summary>
    [Serializable]
    public class ImmunoRowsContainer : ImmunoInletsContainer
    {
        public ImmunoRowsContainer()
        {
        }

        /// <summary>
        /// A FICC takes the layout of chipInlets; a plate that of the given format. Every well gets an empty mix.
        /// </summary>
        public ImmunoRowsContainer(eContainerType containerType, eContainerFormat containerFormat, ContainerBase chipInlets)
            : base(containerType, containerFormat, chipInlets)
        {
        }
    }
}
