using System;
using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Immunoassay solution mixes loaded through one side of the chip's inlets (ImmunoRowsContainer: sample rows,
    /// ImmunoColumnsContainer: reagent columns): either the inlets themselves (FICC) or an SBS plate dispensed into them.
    /// </summary>
    [Serializable]
    public abstract class ImmunoInletsContainer : ImmunoContainer
    {
        protected ImmunoInletsContainer()
        {
        }

        /// <summary>
        /// A FICC takes the layout of chipInlets; a plate that of the given format. Every well gets an empty mix.
        /// </summary>
        protected ImmunoInletsContainer(eContainerType containerType, eContainerFormat containerFormat, ContainerBase chipInlets)
        {
            if (containerType == eContainerType.FICC && chipInlets != null)
            {
                CopyLayout(chipInlets);
            }
            else
            {
                SetPlateLayout(containerFormat);
            }
            ContainerType = containerType;

            m_solutionMix = new ImmunoComponentSolutionMix[iNumberOfWells];
            for (int i = 0; i < iNumberOfWells; i++)
            {
                m_solutionMix[i] = new ImmunoComponentSolutionMix();
            }
        }

        /// <summary>0-based index of the well (col_index, row_index), both from 1; -1 outside the container.</summary>
        public override int GetIndex(int col_index, int row_index)
        {
            return GetWellArrayIndex(col_index, row_index);
        }

        public override ImmunoComponentSolutionMix GetImmunoComponentSolutionMix(int col_index, int row_index)
        {
            int index = GetIndex(col_index, row_index);
            if (m_solutionMix == null || index < 0 || index >= m_solutionMix.Length)
            {
                return null;
            }
            return m_solutionMix[index];
        }

        /// <summary>
        /// A FICC is defined when every well has a mix; a plate when it also has a complete mapping to the chip.
        /// </summary>
        public override bool IsContentDefined()
        {
            if (m_solutionMix == null || m_solutionMix.Length != iNumberOfWells)
            {
                return false;
            }
            foreach (ImmunoComponentSolutionMix mix in m_solutionMix)
            {
                if (mix == null)
                {
                    return false;
                }
            }
            if (ContainerType == eContainerType.FICC)
            {
                return true;
            }
            if (ToChipContainerMapping == null || ToChipContainerMapping.WellMaps == null)
            {
                return false;
            }
            foreach (object map in ToChipContainerMapping.WellMaps)
            {
                if (!(map is WellMap))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
