using System;

using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
	/// ImmunoContainer is a derived class of ContainerBase. It has added appropriate data members specifically used 
	/// for Immunoassay applications. Each ImmunoContainer on an ImmunoChip has the same dispensing protocol.
	/// </summary> 

    [Serializable]
    public class ImmunoContainer : ContainerBase
    {
        /// <summary>
        /// In Immunoassay, each container may have multiple reagents; The solution mix of
        /// multiple reagnets on each container are stored in a collection.
        /// </summary>
        protected ImmunoComponentSolutionMix[] m_solutionMix;

        private Pelmemex.VelnoRia.DataModel.Dispensing.DispenseRecording m_dispenseReocrding;

        public Pelmemex.VelnoRia.DataModel.Dispensing.DispenseRecording ToChipContainerMapping
        {
            get
            {
                return m_dispenseReocrding;
            }
            set
            {
                m_dispenseReocrding = value;
            }
        }


        /// <summary>
        /// Array index operator to directly return a refference of solution given the index
        /// </summary>
        public ImmunoComponentSolutionMix this[int index]
        {
            get
            {
                return m_solutionMix [index];
            }
            set
            {
                m_solutionMix[index] = value;
            }
        }
        //constructor
        public ImmunoContainer()
        {
        }

        /// <summary>
        /// if the source palte is linked to a chip with its plate definitions
        /// </summary>
        public bool IsPlateAssociatedToChip()
        {
            bool Result = false;


            if (this.ContainerType == eContainerType.FICC)
            {        
                return true;
            }
            else if (ToChipContainerMapping == null
                    && this.ContainerType == eContainerType.Plate)
            {
                return false;
            }
            else if (this.ToChipContainerMapping != null
                    && ContainerType == eContainerType.Plate)
            {
                return true;
            }

  

            return Result;
        }

        /// <summary>
        /// Check to see if there is at least one solution where the Concentration in solutions is defined
        /// </summary>
        public bool IsThereSolutionAnnotatedWithConcentration()
        {
            foreach(ImmunoComponentSolutionMix m in m_solutionMix)
            {
                if (m.ImmunoSolutionMixType != eImmunoComponentType.MBA_MIX &&  m.Solutions.Count > 0)
                {
                    foreach (ImmunoComponentSolution s in m.Solutions)
                    {
                        if (s.Concentration > 0.0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public virtual int GetIndex(int col_index, int row_index)
        {
            return -1;
        }

        public virtual ImmunoComponentSolutionMix GetImmunoComponentSolutionMix(int col_index, int row_index)
        {
            return null;
        }

    }
}
