/*
 * A detector container that spreads its reagents over several SBS96 source plates, each a
 * DetectorContainer. It copies its own layout from a given container and holds one ReagentMix per
 * well of that layout. The plate lookups find plates by name or by index, and a successful lookup
 * by name is remembered for the parameterless GetCurrentReagentContainer. UpdateContainer copies
 * each plate's mixes into this container's ReagentMixArray through each plate's inlet index
 * mapping.
 */
using System;
using System.Collections;
using System.Runtime.Serialization.Formatters.Soap;
using Pelmemex.VelnoRia.DataModel.Dispensing;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable()]
    public class MultiSBS96DetectorContainer : Pelmemex.VelnoRia.DataModel.DetectorContainer
    {
        /// <summary>
        /// Filled with DetectorContainer plates by the constructor; the SourcePlates setter can
        /// replace the list, including with null.
        /// </summary>
        protected ArrayList sourcePlates = null;
        /// <summary>
        /// Not serialized, so after deserialization it is null and the parameterless lookup falls
        /// back to the first plate, unless some plate's name is also null.
        /// </summary>
        [NonSerialized]
        private string currentSourcePlateName = null;

        override public ArrayList SourcePlates
        {
            get { return sourcePlates; }
            set { sourcePlates = value; }
        }

        /// <summary>
        /// With no plate list it reports 1, counting the container itself; an empty list reports 0.
        /// </summary>
        override public int NumberofSourcePlates
        {
            get
            {
                if (this.sourcePlates != null)
                {
                    return this.sourcePlates.Count;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// The base initialization runs first, then every plate's. sourcePlates must be non-null,
        /// because foreach cannot iterate over null.
        /// </summary>
        public override void InitReagents(object objInfo)
        {
            base.InitReagents(objInfo);
            foreach (ReagentContainer plate in this.sourcePlates)
            {
                plate.InitReagents(objInfo);
            }
        }

        /// <summary>
        /// Plates are named "96 Wellplate #1", "#2" and so on, and these names are what
        /// GetCurrentReagentContainer(string) matches. A count of zero or less leaves the list
        /// empty.
        /// </summary>
        public MultiSBS96DetectorContainer(int numSourcePlates, Pelmemex.VelnoRia.DataModel.ReagentContainer ficc, VelnoRiaApplications appType)
        {
            this.sourcePlates = new ArrayList();
            for (int i = 0; i < numSourcePlates; i++)
            {
                DetectorContainer aPlate = new DetectorContainer(eContainerFormat.SBS96);
                aPlate.ContainerTypeName = "96 Wellplate #" + (i + 1).ToString();
                this.sourcePlates.Add(aPlate);
            }

            // Layout fields are copied from ficc, and the strings are copied only when they are
            // non-null.
            if (ficc.ContainerTypeName != null)
            {
                this.ContainerTypeName = String.Copy(ficc.ContainerTypeName);
            }
            else
            {
                this.ContainerTypeName = null;
            }
            this.ContainerType = ficc.ContainerType;
            this.ContainerFormat = ficc.ContainerFormat;
            if (ficc.FirstInletLocation != null)
            {
                this.FirstInletLocation = String.Copy(ficc.FirstInletLocation);
            }
            else
            {
                this.FirstInletLocation = null;
            }
            this.iNumberOfColumns = ficc.iNumberOfColumns;
            this.iNumberOfRows = ficc.iNumberOfRows;
            this.iNumberOfWells = ficc.iNumberOfWells;
            this.IndexedMethod = ficc.IndexedMethod;

            // Starts with no probe types; DetectorMixContents.AddProbeTypeName fills it later.
            this.detectorMixContents = new DetectorMixContents();

            // One new, empty ReagentMix per well of the copied layout; their ReagentArray is still
            // null, so IsReagentMixDefined reports false until reagents are assigned.
            this.ReagentMixArray = new ReagentMix[this.iNumberOfWells];
            for (int i = 0; i < this.iNumberOfWells; i++)
            {
                Pelmemex.VelnoRia.DataModel.ReagentMix reagMix = new ReagentMix();
                this.ReagentMixArray[i] = reagMix;
            }
        }

        /// <summary>
        /// The loop does not break, so when several plates share the remembered name the last one
        /// wins. With no match it returns plate 0, and it returns null only when the list is null
        /// or empty.
        /// </summary>
        public override ReagentContainer GetCurrentReagentContainer()
        {
            ReagentContainer rc = null;
            if (this.sourcePlates != null)
            {
                foreach (DetectorContainer con in this.sourcePlates)
                {
                    if (con.ContainerTypeName == this.currentSourcePlateName)
                    {
                        rc = con as ReagentContainer;
                    }
                }
            }

            if (rc == null && this.sourcePlates != null && this.sourcePlates.Count >= 1)
            {
                rc = this.sourcePlates[0] as ReagentContainer;
            }
            return rc;
        }

        /// <summary>
        /// A match also makes szName the remembered current plate; a miss returns null and keeps
        /// the earlier selection.
        /// </summary>
        public override ReagentContainer GetCurrentReagentContainer(string szName)
        {
            ReagentContainer rc = null;
            if (this.sourcePlates != null)
            {
                foreach (DetectorContainer con in this.sourcePlates)
                {
                    if (con.ContainerTypeName == szName)
                    {
                        rc = con;
                        this.currentSourcePlateName = szName.ToString();
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Indices at or past Count give null; the index must not be negative, because only the
        /// upper bound is checked before the ArrayList indexer.
        /// </summary>
        public override ReagentContainer GetReagentContainerByIndex(int index)
        {
            DetectorContainer rc = null;

            if (this.sourcePlates != null && index < this.sourcePlates.Count)
            {
                rc = this.sourcePlates[index] as DetectorContainer;
            }
            return rc;
        }

        /// <summary>
        /// Walks every plate's wells with 1-based column and row numbers. GetReagentInletIndex
        /// turns each well into a zero-based index into this container's array, and -1 means the
        /// well is not mapped and is skipped. When two plates map to the same index the later
        /// plate's mix overwrites the earlier one. The result is always true.
        /// </summary>
        public override bool UpdateContainer()
        {
            if (this.sourcePlates != null)
            {
                foreach (DetectorContainer cont in this.sourcePlates)
                {
                    for (int indCol = 0; indCol < cont.iNumberOfColumns; indCol++)
                    {
                        for (int indRow = 0; indRow < cont.iNumberOfRows; indRow++)
                        {
                            int index = cont.GetReagentInletIndex(indCol + 1, indRow + 1);
                            if (index >= 0)
                            {
                                this.ReagentMixArray[index] = cont.GetReagentMix(indCol + 1, indRow + 1);
                            }
                        }// end for loop of rows
                    }// end for loop of columns
                }// end for loop of plates
            }// end if (this.sourcePlates != null)
            return true;
        }
    }
}
