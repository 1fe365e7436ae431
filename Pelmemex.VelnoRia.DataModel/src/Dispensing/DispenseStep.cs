using System.Collections;
using System.Xml.Serialization;
using System;

namespace Pelmemex.VelnoRia.DataModel.Dispensing
{
	/// <summary>
	/// <DispenseStep> describes one 'pipetting action' within a pipetting session as well as all other 'hits' noted for
	/// a step in the 'rec' file. These hits are recorded to enable serpentining movement between pipetting sources and targets
	/// </summary>
	[Serializable()]
	public class DispenseStep
	{
		private bool overrideMapping = false;
		private ContainerWell targetWell;
		private ContainerWell sourceWell;
		private ArrayList hits = new ArrayList();

		public DispenseStep()
		{ 
		}

		public DispenseStep(ContainerWell target, ContainerWell source,bool bOverride)
		{
			targetWell		= target;
			sourceWell		= source;
			overrideMapping = bOverride;
		}	

        [XmlArrayItem(typeof(ContainerWell))]
		public ArrayList HitWells
		{
			get{return hits;}
		}

		public bool OverrideMapping
		{
			get { return overrideMapping; }
			set { overrideMapping = value;}
		}
		
		public ContainerWell TargetWell
		{
			get{ return targetWell;}
			set{ targetWell = value;}
		}
		
		public ContainerWell SourceWell
		{
			get{return sourceWell;}
			set{ sourceWell = value;}
		}

		public bool StepContainsWell(ContainerWell testWell)
		{
			bool bStepContainsWell = false;
			for (int i = 0; i < hits.Count; i++)
			{	
				ContainerWell W = (ContainerWell)hits[i];
                if (null != W)
                {
                    if (W.Equals(testWell))
                    {
                        bStepContainsWell = true;
                        break;
                    }
                }

			}
			return bStepContainsWell;
		}
	}
}
