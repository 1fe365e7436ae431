/*
 * Presents several SBS96 source plates as one DNA sample container shaped like a chip. The
 * constructor creates the requested number of empty 96-well plates, copies the chip's layout from
 * ficc, and allocates one DNASample per chip well. Lookups select a plate by name or by index. A
 * successful lookup by name remembers that name, and the parameterless GetCurrentSampleContainer
 * returns the remembered plate. UpdateContainer copies each plate's samples into this container's
 * SampleArray at the chip index that the plate's own mapping gives.
 */
using System;
using System.Collections;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>
	/// This is a multiple-source-plate variant of a single SBS96 source plate
	/// </summary>
	[Serializable]
	public class MultiSBS96DNASampleContainer : DNASampleContainer
	{
        #region Properties

        protected ArrayList sourcePlates;

        public override ArrayList SourcePlates
        {
            get
            {
                return sourcePlates;
            }
            set
            {
                sourcePlates = value;
            }
        }

        /// <summary>
        /// Not serialized, so after deserialization no plate is selected and
        /// GetCurrentSampleContainer falls back to the first plate.
        /// </summary>
        [NonSerialized]
        private string currentSourcePlateName;

        /// <summary>
        /// Reports 1 when the list is null. A non-null list reports its count, which can be 0.
        /// </summary>
        public override int NumberofSourcePlates
        {
            get
            {
                if (sourcePlates!=null)
                    return sourcePlates.Count;
                return 1;
            }
        }
        #endregion

        public MultiSBS96DNASampleContainer( int numSourcePlates, SampleContainer ficc, VelnoRiaApplications appType)
        {
            sourcePlates = new ArrayList();

            for (int i = 0; i < numSourcePlates; i++)
            {
                DNASampleContainer srcplate = new DNASampleContainer(eContainerFormat.SBS96,appType);
                // Names are 1-based, so the second plate is "96 Wellplate #2". Lookups by name
                // match this exact string.
                srcplate.ContainerTypeName = "96 Wellplate #"+(i+1).ToString();
                sourcePlates.Add(srcplate);
            }

			// copy ficc content into this container
			if(ficc.ContainerTypeName != null)
				this.ContainerTypeName = string.Copy(ficc.ContainerTypeName);
			else
				this.ContainerTypeName = null;			
			this.ContainerType = ficc.ContainerType;
			this.ContainerFormat = ficc.ContainerFormat;
			if(ficc.FirstInletLocation != null)
				this.FirstInletLocation = string.Copy(ficc.FirstInletLocation);
			else
				this.FirstInletLocation = null;
			this.iNumberOfColumns = ficc.iNumberOfColumns;
			this.iNumberOfRows = ficc.iNumberOfRows;
			this.iNumberOfWells = ficc.iNumberOfWells;
			this.IndexedMethod = ficc.IndexedMethod;

			// allocate data structure
			this.dnaSampleContents = new DNASampleContents(appType);
			// Sized from the chip's well count copied from ficc, not from the 96 wells of a source
			// plate.
			this.SampleArray = new Sample[this.iNumberOfWells];
			for(int i = 0; i < this.iNumberOfWells; i++)
			{
				DNASample s = new DNASample();

				SampleArray[i] = s;
			}
        }



        
        public override SampleContainer GetCurrentSampleContainer()
        {
            SampleContainer result = null;
            if (sourcePlates != null)
            {
                // The loop has no break, so when names repeat the last matching plate is returned.
                foreach (DNASampleContainer item in sourcePlates)
                {
                    if (item.ContainerTypeName == currentSourcePlateName)
                    {
                        result = item;
                    }
                }
            }
            // Covers both an unset name and a name that matches no plate.
            if (result == null)
            {
                if (sourcePlates != null && sourcePlates.Count >= 1)
                    result = sourcePlates[0] as DNASampleContainer;
            }
            return result;
        }

        public override SampleContainer GetCurrentSampleContainer(string szName)
        {
            DNASampleContainer result = null;
            if (sourcePlates != null)
            {
                foreach (DNASampleContainer item in sourcePlates)
                {
                    if (item.ContainerTypeName == szName)
                    {
                        result = item;
                        // The remembered selection changes only on a match. When no name matches,
                        // the method returns null and the previous selection stays.
                        currentSourcePlateName = szName.ToString();
                    }
                }
            }
            return result;
        }

        public override SampleContainer GetSampleContainerByIndex(int index)
        {
            SampleContainer result = null;
            // An index at or beyond the count, or a null list, yields null.
            if (sourcePlates != null && index < sourcePlates.Count)
            {
                result = sourcePlates[index] as SampleContainer;
            }
            return result;
        }

        public override bool UpdateContainer()
		{
            if (this.sourcePlates != null)
            {
                foreach (DNASampleContainer sourcePlate in this.sourcePlates)
                {
                    for (int i = 0; i < sourcePlate.iNumberOfColumns; i++)
                    {
                        for (int j = 0; j < sourcePlate.iNumberOfRows; j++)
                        {
                            // Plate wells are passed as 1-based column and row. A negative index
                            // means the well has no chip target and is skipped. When two plates
                            // map to the same chip well, the later plate in the list overwrites
                            // the earlier one.
                            int idx = sourcePlate.GetSampleInletIndex(i + 1, j + 1);
                            if (idx >= 0)
                            {
                                this.SampleArray[idx] = sourcePlate.GetSample(i + 1, j + 1);
                            }
                        }
                    }
                }
            }

			// Returns true whether or not anything was copied.
			return true;
		}
	}
}
