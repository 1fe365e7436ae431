/*
 * Defines serializable containers for mixture-model analysis data, each built on FldmData_base.
 * The constructors pass the ArrayList to InitDim. Init then allocates only the outer array, sized
 * by m_dim[0], and leaves every inner element null until a caller fills it. Init returns MEM_OUT
 * if allocation throws and SUCCEED otherwise.
 */
using System;
using Pelmemex.VelnoRia.ErrorHandle;
using Pelmemex.VelnoRia.Common.ImagingProcessing.ClusteringMixtureModel;



namespace Pelmemex.VelnoRia.DataModel.AnalysisDataType
{
		/// <summary>
		/// A plain serializable holder with public fields and no behaviour; callers set and read
		/// the arrays directly.
		/// </summary>
		[Serializable]
	public class MixtureModelProxy
	{
		public int D;
		public double[][] DataPoints;
		public int[] DataPointLabels;
		public int K;
		public double[] MixingCoefficients;
		public double[][] Centers;
		public double[][][] Covarainces;
		public double[] nu;
		
		
	}
	
	
	[Serializable]
	public class C1DMixtureModel : FldmData_base
	{
		public MixtureModelProxy[] m_data;
		
		
		public C1DMixtureModel(System.Collections.ArrayList al)
		{
			InitDim(al);
		}

		public override object DeepCopy(object b)
		{
			return null;
			
		}

		public override eAnalysisERROR Init()
		{
			// Any exception from the cast or the allocation, not only running out of memory, is
			// reported as MEM_OUT.
			try { m_data = new MixtureModelProxy[ (int)m_dim[0] ]; } catch { return eAnalysisERROR.MEM_OUT;}
			return eAnalysisERROR.SUCCEED;
			
		}
		
		
	}
	
	
		[Serializable]
	public class C1DDataPoints : FldmData_base
	{
		public DataPoint[][] m_data;
		
		public C1DDataPoints(System.Collections.ArrayList al)
		{
			InitDim(al);
		}

		public override object DeepCopy(object b)
		{
			return null;
			
		}

		public override eAnalysisERROR Init()
		{
			// The result is an array of null rows; each DataPoint[] row must be assigned before
			// use.
			try { m_data = new DataPoint[ (int)m_dim[0] ][]; } catch { return eAnalysisERROR.MEM_OUT;}
			return eAnalysisERROR.SUCCEED;
			
		}
		
		
	}
	
			[Serializable]
	public class C2DCalibrationModel : FldmData_base
	{
	
		public double[][] m_data;
		
		public C2DCalibrationModel(System.Collections.ArrayList al)
		{
			InitDim(al);
		}
		
		public override object DeepCopy(object b)
		{
			return null;
		}

		public override eAnalysisERROR Init() 
		{
			// At least two dimension entries are required, although only the first one sizes the
			// array here.
			if ( m_dim.Count < 2  ) return eAnalysisERROR.INCORRECT_DATA_FORMAT;
			
			try
			{
				m_data = new double[(int)m_dim[0]][];
				
			}
			catch
			{
				return eAnalysisERROR.MEM_OUT;
			}
			
			
			return eAnalysisERROR.SUCCEED;
		}
		
	}
}
