/*
 * Describes a chip as serializable data: how samples and reagents are mixed, acquisition and
 * analysis settings, the sample and reagent containers, and the block and chamber geometry.
 * Numbered subclasses (_AcquisitionSettings2, _AnalysisSettings2/3, ChamberInfo2/3/4) override
 * virtual properties whose base getters return fixed defaults and whose base setters discard the
 * value, so older stored definitions still load. ChamberInfo keeps per-block usage state, which is
 * not serialized, and computes a block's pixel rectangle on a camera image. ChipDefinition turns
 * its containers and geometry into a UI rendering definition. It also builds inlet-to-chamber
 * MultiMaps on the first lookup and caches them for later calls.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Collections;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Windows.Forms.Design;

using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
	//
	// Register chip from VelnoRia using 'chip guid'
	//

	[Serializable] public class ChipDefinition : Element
	{
		// Logistical mixing 
		// Post-mixing	: Mixing after Chip is loaded (Velnoria IFC)
		// Pre-mixing	: Mixing before Chip is loaded (Plunger IFC)

		// FICC is using Pre-Mixing
		// Velnoria is using Post-Mixing

		[Serializable] public enum eMixMethod 
		{   
			/// <summary>
			/// The explicit values fix the stored numbers, so reordering the members would not
			/// change how saved definitions read.
			/// </summary>
			PostMixing = 0,
			PreMixing	 = 1,
			AnyPair		 = 2
		};
		/// <summary>
		/// The initializer applies to instances built with a constructor.
		/// </summary>
		public eMixMethod	Sample_Reagent_MixMethod = eMixMethod.PostMixing;		// Default is using Post-Mixing before FICC


		// Settings of Acquisition and Analysis
		public _AcquisitionSettings AcquisitionSettings;
		/// <summary>
		/// Base settings type: PostFocusOffset always reads 0.0 here and assignments to it are
		/// dropped, so a per-flow post-focus offset persists only when the instance is a
		/// _AcquisitionSettings2.
		/// </summary>
		[Serializable] public class _AcquisitionSettings
		{
			public double FocusOffset; public virtual double PostFocusOffset {get {return (double)0.0;} set{}}

			public double dContactOffset;
			public double CoarseFocusRange;
			public double CoarseFocusStepping;
			public double FineFocusRange;
			public double FineFocusStepping;
			public bool bUseVacuum;
			public double dDefaultTemperature;
			public double dFocusWavelengthOffsetScaling ;
		}
		[Serializable] public class _AcquisitionSettings2 : _AcquisitionSettings
		{
			// Post Focus Offset was required to set for each flow, so moved from ChipDefinition default settings data
			protected double dPostFocusOffset; public override double PostFocusOffset {get {return dPostFocusOffset;} set {dPostFocusOffset = value;}}
		}
		public _AnalysisSettings AnalysisSettings;
		/// <summary>
		/// Base analysis settings: GridFindingSensitivity reads 0,
		/// GridFindingIntensityCompressionFactor reads 1 and WellIntensityCalculationMethod reads
		/// 0, and their setters discard values. The subclasses below add storage for them one level
		/// at a time.
		/// </summary>
		[Serializable] public class _AnalysisSettings
		{
			public double dBackgroundBoxSizeX;
			public double dBackgroundBoxSizeY;
			public double dChamberlOuterBorderInPixel;
			public double dChamberInnerBorderInPixel;

			public virtual int GridFindingSensitivity {get {return (int)0.0;} set{}}
			public virtual int GridFindingIntensityCompressionFactor {get {return 1;} set{}}
			public virtual int WellIntensityCalculationMethod {get {return (int)0;} set{}}
		}
		[Serializable] public class _AnalysisSettings2 : _AnalysisSettings
		{
			// This parameters was required to set for each flow, so moved from ChipDefinition default settings data
			protected int iGridFindingSensitivity;  public override int GridFindingSensitivity {get {return iGridFindingSensitivity;} set {iGridFindingSensitivity = value;}}
		}
		/// <summary>
		/// Extends _AnalysisSettings2, so an instance of this type stores all three overridable
		/// analysis values.
		/// </summary>
		[Serializable] public class _AnalysisSettings3 : _AnalysisSettings2
		{
			protected int iGridFindingIntensityCompressionFactor;  public override int GridFindingIntensityCompressionFactor {get {return iGridFindingIntensityCompressionFactor;} set {iGridFindingIntensityCompressionFactor = value;}}
			protected int iWellIntensityCalculationMethod;  public override int WellIntensityCalculationMethod {get {return iWellIntensityCalculationMethod;} set {iWellIntensityCalculationMethod = value;}}
		}

		// Inlet information of sample container and reagent container
		public SampleContainer sampleContainer;
		public ReagentContainer reagentContainer;

		
		// Header
		public PelmemexXmlHeaderInfo HeaderInfo;

		public string Family;
		public string Type;
		public string Version;
		/// <summary>
		/// May hold several IDs separated by ';'; IsMyManufactureID splits on that character and
		/// matches barcode prefixes.
		/// </summary>
		public string ManufactureID;

		/// <summary>
		/// Copied into the rendering definition as ChipDefGUID.
		/// </summary>
		public string GUID;

		// Options: 0 for internal use only; 1 for regular human DNA chip, 2 for RNA/DNA chip with reference dye?
		[OptionalField] public uint ApplicationTypes;	// internal use: 0; Human use: 1, RNA/DNA: 2    


		// Biofluid-dependent chamber information:  do not involve chip types:  Flow-Independent 
		public ChamberInfo CamberInformation;

		/// <summary>
		/// Block and chamber geometry. Spacings and sizes share one length unit;
		/// GenerateRenderingDefinition divides them by 1000 to get millimetres, and
		/// GetBlockLocation divides them by the pixel size, so that unit is micrometres.
		/// </summary>
		[Serializable] public class ChamberInfo
		{
			[Serializable] public struct Number {public int X; public int Y;}
			[Serializable] public struct Size {public double dX; public double dY;}
			[Serializable] public struct Space {public double dX; public double dY;}
			
			[Serializable] public enum eMappingMethod { MatrixRow, MatrixColumn, Single, Unknown, HorizontalLine }
			/// <summary>
			/// The upper-case and alternate names are aliases with the same underlying values, so a
			/// test against Active also matches LOADED, and Reuse also matches ActiveRerun and
			/// RUNNING.
			/// </summary>
			public enum eBlockUsage { NotUsed, Used, Active, Reuse, Available = NotUsed, AVAILABLE = NotUsed, DISABLED = Used, LOADED = Active, ActiveRerun = Reuse, RUNNING = Reuse }
			
			/// <summary>
			/// The mapping arrays hold 1-based inlet numbers, because every reader subtracts 1
			/// before indexing. BlockXIndex and BlockYIndex are 1-based, because the offset code
			/// subtracts 1. Fields marked NonSerialized are runtime state and come back as default
			/// values after binary deserialization.
			/// </summary>
			[Serializable] public struct BlockInfo
			{
				public int BlockXIndex;
				public int BlockYIndex;
				public eMappingMethod SampleToChamberMappingMethod;
				public int[] SampeToChamberMapping;
				public eMappingMethod ReagentToChamberMappingMethod;
				public int[] ReagentToChamberMapping;
				[NonSerialized] public System.Drawing.PointF BlockCenter;
				[NonSerialized] public eBlockUsage Usage;
				[NonSerialized] public string BlockTitle;
				[NonSerialized] public string AbreviatedTitle;
				[NonSerialized] public System.Drawing.Color BlockColor;
				[NonSerialized] public string BlockChipDef;
				[NonSerialized] public DateTime AcqTime;
			}


			public Number NumOfBlocks;
			public Space Inter_Block_Spacing;
			/// <summary>
			/// Product of all four counts. For example, 2×1 blocks of 24×12 chambers gives
			/// 24*12*2*1 = 576.
			/// </summary>
			public int TotalNumberOfChambers { get {return NumOfChambersPerBlock.X*NumOfChambersPerBlock.Y*NumOfBlocks.X*NumOfBlocks.Y;} }

			public Number NumOfChambersPerBlock;
			public Space  Intra_Block_ChamberSpacing;
			public Size ChamberSize; 

			/// <summary>
			/// On a plain ChamberInfo both detectable counts read 0, so this is true only for
			/// ChamberInfo2 or later with a non-zero count on either axis.
			/// </summary>
			public bool IsSparseMatrix() 
			{
				if ((NumOfXDetectableChambersPerBlock != 0) || (NumOfYDetectableChambersPerBlock != 0))
					return true;
				
				return false;
			}

			/// <summary>
			/// A single block is never interlaced. With several blocks along an axis, a block pitch
			/// larger than the chamber pitch on that axis returns false. For example, 2 blocks in X
			/// with inter-block dX 100 and intra-block dX 200 return true.
			/// </summary>
			public bool IsBlockInterlaced() 
			{
				if (NumOfBlocks.X==1 && NumOfBlocks.Y==1) return false;
				
				if (NumOfBlocks.X>1 && Inter_Block_Spacing.dX > Intra_Block_ChamberSpacing.dX) return false;
				if (NumOfBlocks.Y>1 && Inter_Block_Spacing.dY > Intra_Block_ChamberSpacing.dY) return false;
				
				return true;
			}

			/// <summary>
			/// Position in this array is the block number that the Set/Get usage methods and the
			/// mapping builders index by.
			/// </summary>
			public BlockInfo[] BlockInfoArray; 
			/// <summary>
			/// Returns null when there are no blocks. Entries can be null, since AbreviatedTitle is
			/// not serialized.
			/// </summary>
			public string[] GetBlockAbreviatedNames() 
			{
				if (BlockInfoArray==null || BlockInfoArray.Length < 1) return null;
				string[] strNames = new string[BlockInfoArray.Length];
				for (int i=0; i < BlockInfoArray.Length; i++)
					strNames[i] = BlockInfoArray[i].AbreviatedTitle;
				return strNames;
			}

			/// <summary>
			/// Counts Active or Reuse blocks first, fills an exactly sized array, sorts it and
			/// joins with commas. For example, active titles "B" and "A" give "A,B". No blocks or
			/// no active blocks gives "".
			/// </summary>
			public string GetActiveAbreviatedNames() 
			{
				if (BlockInfoArray==null || BlockInfoArray.Length < 1) return "";
				string strNames="";

				int nCount=0;
				for (int i=0; i < BlockInfoArray.Length; i++)
					if (BlockInfoArray[i].Usage == eBlockUsage.Active || BlockInfoArray[i].Usage == eBlockUsage.Reuse)
						nCount++;

				if (nCount > 0)
				{
					string[] strBlockNames = new string[nCount];
					int nIndex=0;			// make active block abreviated name into array
					for (int i=0; i < BlockInfoArray.Length; i++)
						if (BlockInfoArray[i].Usage == eBlockUsage.Active || BlockInfoArray[i].Usage == eBlockUsage.Reuse)
							strBlockNames[nIndex++] = BlockInfoArray[i].AbreviatedTitle;
					Array.Sort(strBlockNames);	// alphabetically sort active block abreviated names

					// Build a active block abreviated name
					for (int i=0; i < nCount; i++)
					{
						if (i!=0) strNames+= ",";
						strNames += strBlockNames[i];
					}
				}
				return strNames;
			}
			
			/// <summary>
			/// A null used marks every block NotUsed. Otherwise used and acqTime must be at least
			/// as long as BlockInfoArray, and acqTime is read only where used[b] is true. Blocks
			/// are set to Used, not Active, so GetActiveBlocks and IsAnyActiveBlock do not count
			/// them.
			/// </summary>
			public void SetUsedBlocks(bool[] used, DateTime[] acqTime)
			{
				if (BlockInfoArray==null || BlockInfoArray.Length < 1)
					return;
				
				for (int b=0; b < BlockInfoArray.Length; b++)
				{
					if (used != null && used[b])
					{
						BlockInfoArray[b].Usage = eBlockUsage.Used;
						BlockInfoArray[b].AcqTime = acqTime[b];
					}
					else BlockInfoArray[b].Usage = eBlockUsage.NotUsed;
				}
			}

			/// <summary>
			/// active must be non-null and cover every block. Any Reuse or Used state is
			/// overwritten with Active or NotUsed.
			/// </summary>
			public void SetActiveBlocks(bool[] active)
			{
				if (BlockInfoArray==null || BlockInfoArray.Length < 1)
					return;

				for (int b=0; b < BlockInfoArray.Length; b++)
				{
					if (active[b])
						BlockInfoArray[b].Usage = eBlockUsage.Active;
					else
						BlockInfoArray[b].Usage = eBlockUsage.NotUsed;
				}
			}

			public void ClearUsage()
			{
				if ((BlockInfoArray==null) || (BlockInfoArray.Length < 1)) return;
				for (int j=0; j < BlockInfoArray.Length; j++)
					BlockInfoArray[j].Usage = eBlockUsage.NotUsed;
			}

			/// <summary>
			/// Returns null for no blocks; otherwise one flag per block, true for Active or Reuse.
			/// </summary>
			public bool[] GetActiveBlocks()
			{
				if (BlockInfoArray==null || BlockInfoArray.Length < 1)
					return null;
				
				bool[] active = new bool[BlockInfoArray.Length];
				for (int q=0; q < BlockInfoArray.Length; q++)
					active[q] = (BlockInfoArray[q].Usage == eBlockUsage.Active) || (BlockInfoArray[q].Usage == eBlockUsage.Reuse);
				return active;
			}

			/// <summary>
			/// Uses the same Active-or-Reuse test as GetActiveBlocks, stopping at the first match.
			/// </summary>
			public bool IsAnyActiveBlock()
			{
				if (BlockInfoArray==null || BlockInfoArray.Length < 1)
					return false;
				
				for (int q=0; q < BlockInfoArray.Length; q++)
					if ((BlockInfoArray[q].Usage == eBlockUsage.Active) || (BlockInfoArray[q].Usage == eBlockUsage.Reuse)) return true;
				return false;
			}
			
			
			/// <summary>
			/// These base defaults (0 counts, null positions) make IsSparseMatrix false for a plain
			/// ChamberInfo; ChamberInfo2 supplies storage.
			/// </summary>
			public virtual int NumOfXDetectableChambersPerBlock{get {return 0;} set{}}    
			public virtual int[] PositionsOfXChambersPerBlock{get {return null;} set{}}
			public virtual int NumOfYDetectableChambersPerBlock{get {return 0;} set{}}    
			public virtual int[] PositionsOfYChambersPerBlock{get {return null;} set{}}
			
			public virtual double ChamberMatchingScore {get {return 0.0;} set{}}
			/// <summary>
			/// A null UCAnalysis and a Rectangle shape are the defaults until ChamberInfo3 and
			/// ChamberInfo4 supply storage.
			/// </summary>
			public virtual UnicellAnalysis UCAnalysis {get {return null;} set{}}
			public virtual ChamberShape Shape {get {return ChamberShape.Rectangle;} set{}}
			/// <summary>
			/// p_x and p_y are the pixel size in the same unit as the spacings. The block's pixel
			/// extent is the chamber pitch times the chamber count, divided by the pixel size. The
			/// whole pattern is centred on the frame, and this block is shifted by (BlockXIndex-1)
			/// block pitches. Example: cam_width 1000, p_x 10, intra dX 100 with 24 chambers gives
			/// 240 px; 2 blocks with inter dX 300 give 270 px; BlockXIndex 2 starts at (1000-270)/2
			/// + 30 = 395. Always returns true.
			/// </summary>
			public bool GetBlockLocation(int blockIndex, bool for_focusing, double borderSizeinMM,
				int cam_width, int cam_height, double cam_rotation, double p_x, double p_y, 
				ref int org_x, ref int org_y, ref int width, ref int height) 
			{
				// Rounds the rotation to whole degrees, so 89.6 counts as 90. A quarter-turn swaps
				// the pixel sizes before any division.
				int nRotate = (int)(cam_rotation + 0.5);
				if (nRotate==90 || nRotate==270)  // rotation
				{
					double dTemp = p_x;
					p_x = p_y;
					p_y = dTemp;
				}
				// The outputs are preset to the full frame before the block-specific values
				// replace them.
				org_x = 0; org_y = 0; width = cam_width; height = cam_height;

				// ChamberSize not used
				int columnSizeofBlock = (int)((Intra_Block_ChamberSpacing.dX * NumOfChambersPerBlock.X)/p_x);
				int rowSizeofBlock = (int)((Intra_Block_ChamberSpacing.dY * NumOfChambersPerBlock.Y)/p_y);		 
				int columnSizeofWholeBlocks = columnSizeofBlock + (int)((NumOfBlocks.X-1)*Inter_Block_Spacing.dX/p_x);
				int rowSizeofWholeBlocks =	  rowSizeofBlock +    (int)((NumOfBlocks.Y-1)*Inter_Block_Spacing.dY/p_y);

				int startColumn	= (cam_width  - columnSizeofWholeBlocks)/2 + (int)((BlockInfoArray[blockIndex].BlockXIndex-1)*Inter_Block_Spacing.dX/p_x);
				int startRow	= (cam_height - rowSizeofWholeBlocks)/2	+ (int)((BlockInfoArray[blockIndex].BlockYIndex-1)*	Inter_Block_Spacing.dY/p_y);			

				int endColumn	= startColumn   + columnSizeofBlock;
				int endRow	    = startRow	   + rowSizeofBlock;

				// Rotation fof camera Angle usig rotation operator on the image
				int new_w = 0, new_h = 0, rotate = 0, rotate2 = 0;
				int new_tlo_x = 0, new_tlo_y = 0, new_br_x = 0, new_br_y = 0;
				// The rotated corner comes back into the _y variable first and the _x variable
				// second. The lines below use the _y results as the horizontal origin.
				Utilities.RotateCoordinateIndex(startColumn, startRow, cam_width, cam_height, cam_rotation, 
					ref new_tlo_y, ref new_tlo_x, ref rotate, ref rotate2);
				Utilities.RotateCoordinateIndex(endColumn, endRow, cam_width, cam_height, cam_rotation, 
					ref new_br_y, ref new_br_x, ref rotate, ref rotate2);

				// Cut off
				org_x	= Math.Min(new_tlo_y , new_br_y);
				org_y	= Math.Min(new_tlo_x , new_br_x);
				width	= columnSizeofBlock;
				height	= rowSizeofBlock;
				// On a quarter-turn the block's pixel width and height trade places to match the
				// rotated image.
				if (nRotate==90 || nRotate==270)  // rotation
				{
					width = rowSizeofBlock;
					height = columnSizeofBlock;
				}

				// Boundary check and border expansion
				int borderSizeinPixel	 = (int)(borderSizeinMM*1000/p_x); // this is a maximum number to expand area
				int newTopLeft_x	= Math.Max(0, org_x - borderSizeinPixel);
				int newTopLeft_y	= Math.Max(0, org_y - borderSizeinPixel);

				int newBottomRight_x = Math.Min(cam_width-1, 	org_x + width      + borderSizeinPixel);
				int newBottomRight_y = Math.Min(cam_height-1, 	org_y + height     + borderSizeinPixel);
				
				// The expansion is the smaller free space on the two sides, clipped to the frame,
				// so the block stays centred in the widened box. removable_y widens the horizontal
				// extent. Example: org_x 20, width 240, border 50, frame width 1000 gives left
				// room 20 and right room 50, so removable_y is 20, org_x becomes 0 and width
				// becomes 280.
				int removable_y = Math.Min(org_x-newTopLeft_x, newBottomRight_x-(org_x+width));
				int removable_x = Math.Min(org_y-newTopLeft_y, newBottomRight_y-(org_y+height));
					
				width  = width  + 2*removable_y;
				height = height + 2*removable_x;
				org_x  = org_x - removable_y;
				org_y  = org_y - removable_x;

				return true;
			}
			
		}

		// We need these classes for the backward compatibilities.
		// Newly added two more integer values after center-offset values
		// If the ChipDefinition has this class instance, then take the other two integer values
		// So the constructor of this class is commented out.

		[Serializable] public class ChamberInfo2 : ChamberInfo		
		{
			/// <summary>
			/// The detectable counts are OptionalField, so streams written before they existed
			/// still load. The position arrays are not optional.
			/// </summary>
			[OptionalField] int numOfXDetectableChambersPerBlock;	 public override int NumOfXDetectableChambersPerBlock{get {return numOfXDetectableChambersPerBlock;} set {numOfXDetectableChambersPerBlock=value;}}    
			int[] positionsOfXChambersPerBlock;	public override int[] PositionsOfXChambersPerBlock{get {return positionsOfXChambersPerBlock;} set {positionsOfXChambersPerBlock=value;}}
			[OptionalField] int numOfYDetectableChambersPerBlock;	 public override int NumOfYDetectableChambersPerBlock{get {return numOfYDetectableChambersPerBlock;} set {numOfYDetectableChambersPerBlock=value;}}    
			int[] positionsOfYChambersPerBlock;	public override int[] PositionsOfYChambersPerBlock{get {return positionsOfYChambersPerBlock;} set {positionsOfYChambersPerBlock=value;}}
			/// <summary>
			/// Runs before the stream is read, so a count absent from old data stays 0 and
			/// IsSparseMatrix reports false.
			/// </summary>
			[OnDeserializing] void InitializeOptionalDataToDefault(StreamingContext sc)
			{				
				numOfXDetectableChambersPerBlock = 0;				
				numOfYDetectableChambersPerBlock = 0;				
			}
		}
		
		// These two classes were added by modifying chip definition XML
		[Serializable] public class ChamberAnalysisDescription
		{
			/// <summary>
			/// Selects between the MatchLine data and the rectangle regions as the way chambers are
			/// located.
			/// </summary>
			[Serializable] public enum eMatchingMethod {Line, ObservedRectangles}
			public eMatchingMethod MatchingMethod;

			/// <summary>
			/// Untyped list whose entries are cast by whatever reads them.
			/// </summary>
			public ArrayList MatchingCoordinates;  //These are necessary to draw onto image for visualization

			// These sign expression is different from BioTrove. (Bit string)
			public const byte GradientXPositive=1; public const byte GradientXNegative=2;
			public const byte GradientYPositive=4; public const byte GradientYNegative=8;
			[Serializable] public class MatchLine
			{
				public PointF StartPos;
				public PointF EndPos;
				/// <summary>
				/// Combination of the Gradient constants above as bit flags. For example,
				/// GradientXPositive | GradientYPositive = 5.
				/// </summary>
				public byte GradientDirections;
				public float LineThickness;
			}

			[Serializable] public class CalculationRegion
			{
				public PointF[] Positions;
				public PointF SearchingRange;
			}
			public CalculationRegion[] PassiveReferenceRegions, ReporterRegions, BackgroundRegions;
		}

		/// <summary>
		/// Adds storage for the matching score and the Unicell analysis that read as 0.0 and null
		/// on earlier versions.
		/// </summary>
		[Serializable] public class ChamberInfo3 : ChamberInfo2
		{
			double chamber_matchingscore;
			UnicellAnalysis uc_analysis;

			public override double ChamberMatchingScore {get {return chamber_matchingscore;} set {chamber_matchingscore=value;}}
			public override UnicellAnalysis UCAnalysis {get {return uc_analysis;} set {uc_analysis = value;}}
		}

		[Serializable] public class ChamberInfo4 : ChamberInfo3
		{
			ChamberShape chamber_shape;			

			public override ChamberShape Shape {get {return chamber_shape;} set {chamber_shape=value;}}
		}

		public enum ChamberShape {Rectangle, Ellipse, InnerEllipse, InnerCircle,
									HalfOnLong, ThirdOnLong, HalfOnShort, ThirdOnShort}

		// Counting
		public enum UniCellRegion {None, Whole, Sub}

		/// <summary>
		/// Holds a unit-cell origin and an optional Analysis used to place its region inside a
		/// chamber image.
		/// </summary>
		[Serializable] public class UnicellAnalysis
		{
			public PointF org;

			public Analysis analysis;

			/// <summary>
			/// Builds a pixel rectangle boxed as object only when analysis is set and
			/// camera_rotation is exactly 270; otherwise it returns null. The axes are crossed:
			/// org.Y and the height feed x, org.X and the width feed y, each rounded by adding 0.5.
			/// Example: xp0 100, org.Y 50, x_res 10 gives x0 = 100 + 5 = 105.
			/// </summary>
			public object GetRegionPixelDefinition(int xp0, int yp0, double camera_rotation,
				double unicell_wd, double unicell_ht, double x_res, double y_res) 
			{
				object ret = null;
				if (analysis != null && camera_rotation == 270)
				{
					int x0 = xp0+(int)((org.Y/x_res)+0.5);
					int y0 = yp0+(int)((org.X/y_res)+0.5);
					
					int width = (int)((unicell_ht/x_res)+0.5);
					int height = (int)((unicell_wd/y_res)+0.5);
					
					ret = new Rectangle(x0, y0, width, height);
				}
				return ret;
			}
		}
		[Serializable] public class Analysis
		{
			/// <summary>
			/// Base defaults of None and a null region list; CountingAnalysis supplies storage for
			/// both.
			/// </summary>
			public virtual UniCellRegion RegionType {get {return UniCellRegion.None;} set {}}
			public virtual ArrayList Regions {get {return null;} set {}}
		}	
		[Serializable] public class CountingAnalysis : Analysis
		{
			UniCellRegion region_type;
			ArrayList regions;

			public override UniCellRegion RegionType {get {return region_type;} set {region_type = value;}}
			public override ArrayList Regions {get {return regions;} set {regions = value;}}
		}	

		/// <summary>
		/// Derives from ChamberInfo directly, not ChamberInfo2, so its detectable-chamber counts
		/// read 0.
		/// </summary>
		[Serializable] public class ChamberInfoAD : ChamberInfo
		{
			public ChamberAnalysisDescription AnalysisDescription;
		}

		// Binding image pixel information
		[NonSerialized] public StripeInformation stripeInformation;
		[Serializable] public class StripeInformation
		{
			public int NumberOfStripes;
			public Rectangle ImageRoi;
			public Rectangle[] StripeRois;
			public int[] NumberOfUnitCellsPerStripe;
			public int[] NumberOfSitesPerUnitCell;
			public int[] NumberOfFiducialsPerUnitCell;
			public int[] NumberOfFocusRegionsPerUnitCell;
			public Size[] UnitCellSizes;
			public UnitCellTemplate[] UnitCellTemplates;
		}
		[Serializable] public class UnitCellTemplate
		{
			// These are the size and positions of each unit cell's regions relative to the top-left corner
			// of the unit cell.  These are read off of the instrument files on fiducial stripes and 
			// averaged to make a more optimal template.
			public ChamberShape FiducialShape;
			public Size FiducialSize;
			public Point[] FiducialOffsetsPerUnitCell;
			public ChamberShape SiteShape;
			public Size SiteSize;
			public Point[] SiteOffsetsPerUnitCell;
			public ChamberShape FocusRegionShape;
			public Size FocusRegionSize;
			public Point[] FocusRegionOffsetsPerUnitCell;
		}
		/// <summary>
		/// Runtime-only flags, not written to the stream; the initializers apply to constructed
		/// instances.
		/// </summary>
		[NonSerialized] public bool UseForNewChipRun = true;
		[NonSerialized] public bool ChipBlockTracking = false;
		[NonSerialized] public int ExpirationDays = 0;

		// It is required for serializing in XML format.
		[OnDeserialized] void SetOptionalDataToDefault(StreamingContext sc)
		{
			if (ApplicationTypes==0)	
				ApplicationTypes = 1;	// default set to "1" for human DNA

			if (SampleReagentWellLayoutID == null && Type != null)
			{
				if (Type.Equals("M48"))
					SampleReagentWellLayoutID = "M48x48_WELL_LAYOUT_V1";
				else if (Type.Equals("DID"))
					SampleReagentWellLayoutID = "DID12_WELLLAYOUT_V1";
			}

			if (reagentContainer != null)
				reagentContainer.ContainerType = eContainerType.FICC;		
			
			if (sampleContainer != null)
				sampleContainer.ContainerType = eContainerType.FICC;		

			if (Type!=null && Type.ToLower()=="48.48cs")
				Type ="48.48cs (124x)";
		}

		// for iCS
		// It will have references to 1)Fluid-Independent Layout -> Number of chambers   2) Number of inlets  3) Renderring graphics
		[OptionalField] public string SampleReagentWellLayoutID;

		// This class valid only while program is running. Therefore don't serialized
		[NonSerialized] MultiMap	SampleInletToChamberIndexMapping = null;
		[NonSerialized] MultiMap	ReagentInletToChamberIndexMapping = null;


		//
		//
		// Methods
		//
		//

		public override string ToString() {return Type;}

		// Generates a graphical definition of the reagent and sample layouts, barcode information, and well
		// positions to pass to the web UI.
		public ChipUIRenderingDefinition GenerateRenderingDefinition()
		{
			ChipUIRenderingDefinition definition = new ChipUIRenderingDefinition();
			// nBlockXDim gates the block info on reagent wells and nBlockYDim the block info on
			// sample wells; 0 skips block assignment.
			int nBlockXDim = CamberInformation.NumOfChambersPerBlock.X;
			int nBlockYDim = CamberInformation.NumOfChambersPerBlock.Y;
			try
			{			
				definition.format = reagentContainer.ContainerFormat;
				definition.SampleReagentWellLayoutID = SampleReagentWellLayoutID;
				definition.Name = Type;
				definition.ChipDefGUID = GUID;

                // Integer division. A column count of 0 throws, and the catch turns that into a
                // null result.
                int rows = reagentContainer.iNumberOfWells / reagentContainer.iNumberOfColumns;
                string strColumn = reagentContainer.FirstInletLocation;
                int iColumnStart = reagentContainer.FirstLocationColumnIndex ();
                string rowStart = reagentContainer.FirstLocationRowIndex();
				
				if (reagentContainer.ActualInletLocations != null)
				{
                    for (int i = 0; i < reagentContainer.ActualInletLocations.Length; i++)
					{
						string loc = reagentContainer.ActualInletLocations[i];

						if (loc != string.Empty)
						{
							int iColumnThis = 0; string strRowThis="";
							if (ParseLocation(loc, out iColumnThis, out strRowThis))
							{
								ChipUIRenderingDefinitionWell well = new ChipUIRenderingDefinitionWell();
								well.index = i + 1;
								well.sbsColIndex = iColumnThis;
								well.sbsRowIndex = strRowThis;
								well.sbsLabel = loc;
								well.type = ChipUIRenderingDefinitionWell.WellType.Reagent;

								if (nBlockXDim > 0)
								{
									// The location must appear in some block's reagent mapping. A
									// -1 result makes SetWellBlockInfo index out of range, and the
									// whole call returns null.
									int nBlockInfoArrayIndex = GetReagentBlockInfoArrayIndex(loc);
									SetWellBlockInfo(well, nBlockInfoArrayIndex);
								}
								
								// To indicate reagent port is not used in the interface. NOT USED port shouldn't have wrong column and well index.
								if (reagentContainer.ActualInletTypes[i]=="NOTUSED")
									well.bIsAvailableForUse = false;

								definition.Wells.Add(well);
							}
						}
					}
				}
				else
				{
                    for (int c = 0; c < reagentContainer.iNumberOfColumns; ++c)
					{
						for (int r = 0; r < rows; r++)
						{
							// The row letter is the first row character plus r, so starting at 'A'
							// with r = 2 gives "C".
							char row_begin		= rowStart[0]; // this is more likely guaratee that chip row data is 'A' ~ 'H'
							string row			= Convert.ToString((char)(r + row_begin));
							
							ChipUIRenderingDefinitionWell well = new ChipUIRenderingDefinitionWell();
							// RowByRow numbers across columns first, otherwise down rows first.
							// With 12 wells in 3 columns (4 rows), r = 1 and c = 2 give 1*3+2+1 =
							// 6 row-by-row and 2*4+1+1 = 10 otherwise.
							if (reagentContainer.IndexedMethod == ContainerBase.eIndexedMethod.RowByRow)
								well.index = r * reagentContainer.iNumberOfColumns + c + 1;
							else
								well.index = c * rows + r + 1;
                            well.sbsColIndex = iColumnStart + c;
							well.sbsRowIndex = row;
                            // Row letter followed by the SBS column number, for example "C" and 5
                            // give "C5".
                            well.sbsLabel = row + (iColumnStart + c);
							well.type = ChipUIRenderingDefinitionWell.WellType.Reagent;
							
							if (nBlockXDim > 0)
							{
								// Integer division groups whole column runs into blocks: with 12
								// chambers per block in X, columns 0–11 map to block 0 and 12–23
								// to block 1.
								int nBlockInfoArrayIndex = c/nBlockXDim;
								SetWellBlockInfo(well, nBlockInfoArrayIndex);
							}
							
							definition.Wells.Add(well);
						}					
					}
				}

				// NOTE: this is copied from above and is largely redundant, but typedef aliasing backfires
				// because definitions for the sample and reagent containers aren't exactly identical.

                rows = sampleContainer.iNumberOfWells / sampleContainer.iNumberOfColumns;
                strColumn = sampleContainer.FirstInletLocation;
                iColumnStart = sampleContainer.FirstLocationColumnIndex();
                rowStart = sampleContainer.FirstLocationRowIndex();

				if (sampleContainer.ActualInletLocations != null)
				{
                    for (int i = 0; i < sampleContainer.ActualInletLocations.Length; i++)
					{
						string loc = sampleContainer.ActualInletLocations[i];

						if (loc != string.Empty)
						{
							int iColumnThis = 0; string strRowThis="";
							if (ParseLocation(loc, out iColumnThis, out strRowThis))
							{
								ChipUIRenderingDefinitionWell well = new ChipUIRenderingDefinitionWell();
								well.index = i + 1;
								well.sbsColIndex = iColumnThis;
								well.sbsRowIndex = strRowThis;
								well.sbsLabel = loc;
								well.type = ChipUIRenderingDefinitionWell.WellType.Sample;

								if (nBlockYDim > 0)
								{
									int nBlockInfoArrayIndex = GeSampleBlockInfoArrayIndex(loc);
									SetWellBlockInfo(well, nBlockInfoArrayIndex);
								}

								definition.Wells.Add(well);
							}
						}
					}
				}
				else
				{
                    for (int c = 0; c < sampleContainer.iNumberOfColumns; ++c)
					{
						for (int r = 0; r < rows; r++)
						{
							char row_begin		= rowStart[0]; // this is more likely guaratee that chip row data is 'A' ~ 'H'
							string row			= Convert.ToString((char)(r + row_begin));
							
							ChipUIRenderingDefinitionWell well = new ChipUIRenderingDefinitionWell();							
							if (sampleContainer.IndexedMethod == ContainerBase.eIndexedMethod.RowByRow)
								well.index = r * sampleContainer.iNumberOfColumns + c + 1;
							else
								well.index = c * rows + r + 1;
                            well.sbsColIndex = iColumnStart + c;
							well.sbsRowIndex = row;
                            well.sbsLabel = row + (iColumnStart + c);
							well.type = ChipUIRenderingDefinitionWell.WellType.Sample;
							
							if (nBlockYDim > 0)
							{
								// Same grouping as for reagents, but by the chambers per block in
								// Y.
								int nBlockInfoArrayIndex = (int)(c/nBlockYDim);
								SetWellBlockInfo(well, nBlockInfoArrayIndex);
							}
							
							definition.Wells.Add(well);
						}					
					}
				}

				//--
				// add a background and image region borders

				int blocksPerRow = CamberInformation.NumOfBlocks.X;
				int blocksPerCol = CamberInformation.NumOfBlocks.Y;

				// Graphics are added only when both block counts are positive.
				if (blocksPerRow > 0 && blocksPerCol > 0)
				{
					// Compute the dimensions of the image (in mm); !!THIS SECTION BASICALLY COPIED FROM GetBlockLocation()!!
					int chamberColsPerBlock = CamberInformation.NumOfChambersPerBlock.X;
					int chamberRowsPerBlock = CamberInformation.NumOfChambersPerBlock.Y;
					float chamberWidth = (float) CamberInformation.ChamberSize.dX;
					float chamberHeight = (float) CamberInformation.ChamberSize.dY;
					// The pitch minus the chamber size gives the gap between neighbouring
					// chambers.
					float intraChamberDeltaX = (float) CamberInformation.Intra_Block_ChamberSpacing.dX - chamberWidth;
					float intraChamberDeltaY = (float) CamberInformation.Intra_Block_ChamberSpacing.dY - chamberHeight;
					float blockWidth = chamberWidth * chamberColsPerBlock + (chamberColsPerBlock - 1) * intraChamberDeltaX;
					float blockHeight = chamberHeight * chamberRowsPerBlock + (chamberRowsPerBlock - 1) * intraChamberDeltaY;
					// Inter_Block_Spacing is treated as a block pitch, so subtracting the block
					// extent leaves the gap. Example: chambers 100 wide at pitch 150, 24 per block
					// gives block width 24*100 + 23*50 = 3550; a block pitch of 4000 leaves a gap
					// of 450.
					float interBlockDeltaX = (float) CamberInformation.Inter_Block_Spacing.dX - blockWidth;
					float interBlockDeltaY = (float) CamberInformation.Inter_Block_Spacing.dY - blockHeight;

					// With the example above and 2 blocks: 2*3550 + 450 = 7550, which is 7.55
					// after the later division by 1000.
					float imageWidth = blockWidth * blocksPerRow + (blocksPerRow - 1) * interBlockDeltaX;
					float imageHeight = blockHeight * blocksPerCol + (blocksPerCol - 1) * interBlockDeltaY;

					// Add a transparent rectangle that encloses the entire image
					ChipUIRenderingDefinitionGraphic imageRectGraphic = new ChipUIRenderingDefinitionGraphic();
					RectangleF rect = new RectangleF(0, 0, imageWidth / 1000, imageHeight / 1000);

					// Pad by 1 mm in each direction, but require a minimum size of 32x32
					RectangleF paddedRect = new RectangleF(rect.Location, rect.Size);
					float padding = 1.0f;  // mm
					paddedRect.Inflate(padding, padding);
                    SizeF minimumSize = new SizeF(32.0F, 32.0F); // mm
					// Inflate adds 1 mm on every side, but the rectangle is rebuilt at (0,0), so
					// only its enlarged size survives, floored at 32. For example, 7.55 becomes
					// 9.55 and then 32.
					paddedRect = new RectangleF(0, 0,
						Math.Max(paddedRect.Width, minimumSize.Width), Math.Max(paddedRect.Height, minimumSize.Height));

					imageRectGraphic.rect = paddedRect;
					imageRectGraphic.type = ChipUIRenderingDefinitionGraphic.GraphicType.Rectangle;
					definition.Graphics.Add(imageRectGraphic);

					// Add another set of rectangles for each of the blocks 
					float imageRectX = rect.Width / 2.0f;
					float imageRectY = rect.Height / 2.0f;
					float blockY = 0;
					for (int row = 0; row < blocksPerCol; row++)
					{
						float blockX = 0;
						for (int col = 0; col < blocksPerRow; col++)
						{
							ChipUIRenderingDefinitionGraphic blockGraphic = new ChipUIRenderingDefinitionGraphic();
							// The rectangle's location holds the block centre measured from the
							// image centre in mm. For the first block of the example: -3.775 + 0 +
							// 1.775 = -2.0.
							float dx = -imageRectX + blockX / 1000 + blockWidth / 2000;
							float dy = -imageRectY + blockY / 1000 + blockHeight / 2000;
							RectangleF blockRect = new RectangleF(dx, dy, blockWidth / 1000, blockHeight / 1000);
							blockGraphic.rect = blockRect;
							blockGraphic.type = ChipUIRenderingDefinitionGraphic.GraphicType.FilledRectangle;
							definition.Graphics.Add(blockGraphic);

							// Advances by one block pitch: the block extent plus the gap.
							blockX += blockWidth + interBlockDeltaX;
						}
						blockY += blockHeight + interBlockDeltaY;
					}
				}
			}
			catch
			{
				return null;
			}

			return definition;
		}

		/// <summary>
		/// Scans blocks in order. Each 1-based mapping value picks an entry of
		/// ActualInletLocations, and the first block whose mapping points at a matching string
		/// wins. Returns -1 when none does. A mapping value outside the location array throws.
		/// </summary>
		private int GetReagentBlockInfoArrayIndex(string strLoc)
		{
			int nIndex = -1;

			string[] actualInletLocations = reagentContainer.ActualInletLocations;
			int length = CamberInformation.BlockInfoArray.Length;
			for (int k=0;k<length;++k)
			{
				ChamberInfo.BlockInfo blockInfo = CamberInformation.BlockInfoArray[k];
				for (int l = blockInfo.ReagentToChamberMapping.Length, m = 0; m < l; ++m)
				{
					int num = blockInfo.ReagentToChamberMapping[m] - 1;
					if (actualInletLocations[num] == strLoc)
					{
						return k;
					}
				}
			}
			return nIndex;
		}

		/// <summary>
		/// Sample counterpart of GetReagentBlockInfoArrayIndex, using the sample mapping and sample
		/// locations.
		/// </summary>
		private int GeSampleBlockInfoArrayIndex(string strLoc)
		{
			int nIndex = -1;

			string[] actualInletLocations = sampleContainer.ActualInletLocations;
			int num2 = CamberInformation.BlockInfoArray.Length;
			for (int k=0;k<num2;++k)
			{
				ChamberInfo.BlockInfo blockInfo = CamberInformation.BlockInfoArray[k];
				for (int l = blockInfo.SampeToChamberMapping.Length, m = 0; m < l; ++m)
				{
					int num = blockInfo.SampeToChamberMapping[m] - 1;
					if (actualInletLocations[num] == strLoc)
					{
						return k;
					}
				}
			}

			return nIndex;
		}
		
		/// <summary>
		/// Copies the block's identity and runtime usage state onto the well; the index must lie
		/// inside BlockInfoArray.
		/// </summary>
		private void SetWellBlockInfo(ChipUIRenderingDefinitionWell well, int nBlockInfoArrayIndex)
		{
			well.blockIndex = nBlockInfoArrayIndex;
			well.blockXIndex = CamberInformation.BlockInfoArray[nBlockInfoArrayIndex].BlockXIndex;
			well.blockYIndex = CamberInformation.BlockInfoArray[nBlockInfoArrayIndex].BlockYIndex;

			well.blockColor = CamberInformation.BlockInfoArray[nBlockInfoArrayIndex].BlockColor;
			well.blockTitle = CamberInformation.BlockInfoArray[nBlockInfoArrayIndex].BlockTitle;
			well.Usage = CamberInformation.BlockInfoArray[nBlockInfoArrayIndex].Usage;
			well.LastUseDateTime = CamberInformation.BlockInfoArray[nBlockInfoArrayIndex].AcqTime;
		}

		/// <summary>
		/// Gathers every digit into the column and every letter into the row, wherever they appear,
		/// and ignores other characters. So "B12", "12B" and "B-12" all give column 12 and row "B".
		/// A string missing digits or letters, or a number too large for an int, returns false.
		/// </summary>
		private bool ParseLocation(string strLoc, out int column, out string row)
		{
			column = 0;
			row = "";

			if (strLoc==string.Empty) return false;

			string strColumn = "";
			string strRow = "";

			for(int i=0 ; i < strLoc.Length; i++)
			{
				if(char.IsDigit(strLoc[i]))
				{
					strColumn += strLoc[i].ToString();
					continue;
				}

				if(char.IsLetter(strLoc[i]))
				{
					strRow += strLoc[i].ToString();
					continue;
				}
			}

			if (strColumn==string.Empty) return false;
			if (strRow==string.Empty) return false;

			try
			{
				column = Convert.ToInt32(strColumn);
				row = strRow;
			}
			catch
			{
				return false;
			}
			return true;
		}

		// Inlet to Chamber Mapping method and Mapping table
		public ChamberInfo.eMappingMethod GetSampleToChamberMappingMethod()
		{
			return CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod;
		}

		public ChamberInfo.eMappingMethod GetReagentToChamberMappingMethod()
		{
			return CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod;
		}

		/// <summary>
		/// Maps each 0-based inlet to chamber positions along the mapped axis, one entry per block
		/// that uses it. When replicated or asymmetrical, the offset is 0, or for asymmetrical
		/// chips i times the chambers per block on that axis. Otherwise the offset comes from the
		/// block's 1-based X or Y index. Example: MatrixColumn, BlockXIndex 2, 24 chambers in X
		/// gives offset 24, and a mapping value of 5 adds inlet 4 → 24.
		/// </summary>
		private void CreateReagentInletToChamberIndexMapping()
		{
			ReagentInletToChamberIndexMapping = new MultiMap();

			bool bIsReplicated = IsReagentReplicated();

			for(int i=0; i < this.CamberInformation.BlockInfoArray.Length; i++)
			{
				// The replicated-only case starts every block at offset 0, so an inlet used in
				// several blocks collects repeated positions.
				if (bIsReplicated || IsAsymmetricalChip())
				{
					int nChamberIndex = 0;

					if (IsAsymmetricalChip())
					{
						if (CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn)
							nChamberIndex = i*CamberInformation.NumOfChambersPerBlock.X;
						else
							nChamberIndex = i*CamberInformation.NumOfChambersPerBlock.Y;
					}

					for(int j=0; j<CamberInformation.BlockInfoArray[i].ReagentToChamberMapping.Length; j++)
					{
						int nInletIndex = CamberInformation.BlockInfoArray[i].ReagentToChamberMapping[j] -1;

						ReagentInletToChamberIndexMapping.Add(nInletIndex, j + nChamberIndex);
					}
				}
				else
				{
					int nOffset = 0;
					if (CamberInformation.BlockInfoArray[i].ReagentToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn)
						nOffset = (CamberInformation.BlockInfoArray[i].BlockXIndex-1)*CamberInformation.NumOfChambersPerBlock.X;
					else
						nOffset = (CamberInformation.BlockInfoArray[i].BlockYIndex-1)*CamberInformation.NumOfChambersPerBlock.Y;

					for(int j=0; j<CamberInformation.BlockInfoArray[i].ReagentToChamberMapping.Length; j++)
					{
						int nInletIndex = CamberInformation.BlockInfoArray[i].ReagentToChamberMapping[j] -1;

						ReagentInletToChamberIndexMapping.Add(nInletIndex, j + nOffset);
					}
				}
			}
		}

		/// <summary>
		/// True when the barcode begins with any non-empty ';'-separated ID. For example, "AB;CD"
		/// matches "CD123" but not "XCD". A null ManufactureID throws at Split.
		/// </summary>
		public bool IsMyManufactureID(string szBarcode)
		{
			string[] ManufactureIDArray = this.ManufactureID.Split(new Char [] {';'});
			if (ManufactureIDArray == null || szBarcode == null) return false;

			for (int i=0; i< ManufactureIDArray.Length; i++)
			{
				if (ManufactureIDArray[i].Length > 0 && szBarcode.IndexOf(ManufactureIDArray[i]) == 0)
					return true;
			}
			return false;
		}


		/// <summary>
		/// Takes a 1-based inlet number and returns the first chamber mapped to it. If the map
		/// yields null or an empty list, it returns -1.
		/// </summary>
		public int GetChamberIndexFromSampleInlet(int si_index)
		{
			int nStart = 1;
			int nFailureCode = -1;

			if (SampleInletToChamberIndexMapping == null)
				CreateSampleInletToChamberIndexMapping();

			ArrayList chambers = SampleInletToChamberIndexMapping[si_index-nStart];
			if (chambers != null && chambers.Count > 0)
				return (int) chambers[0];
			else
				return nFailureCode;
		}
		
		/// <summary>
		/// Unlike GetChamberIndexFromSampleInlet, si_index is passed to the map unchanged, so the
		/// key here is the 0-based inlet index.
		/// </summary>
		public ArrayList GetReplicatedChamberIndicesFromSampleInlet(int si_index)
		{
			if (SampleInletToChamberIndexMapping == null)
				CreateSampleInletToChamberIndexMapping();

			ArrayList chambers = SampleInletToChamberIndexMapping[si_index];
			if (chambers != null)
				return chambers;
			else
				return null;
		}

		
		/// <summary>
		/// Sample counterpart of CreateReagentInletToChamberIndexMapping, with the same offset
		/// rules applied to the sample mapping.
		/// </summary>
		private void CreateSampleInletToChamberIndexMapping()
		{
			SampleInletToChamberIndexMapping = new MultiMap();
			bool bIsReplicated = IsSampleReplicated();

			for(int i=0; i < this.CamberInformation.BlockInfoArray.Length; i++)
			{
				if (bIsReplicated || IsAsymmetricalChip())
				{
					int nChamberIndex = 0;

					if (IsAsymmetricalChip())
					{
						if (CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn)
							nChamberIndex = i*CamberInformation.NumOfChambersPerBlock.X;
						else
							nChamberIndex = i*CamberInformation.NumOfChambersPerBlock.Y;
					}

					for(int j=0; j<CamberInformation.BlockInfoArray[i].SampeToChamberMapping.Length; j++)
					{
						int nInletIndex = CamberInformation.BlockInfoArray[i].SampeToChamberMapping[j] -1;

						SampleInletToChamberIndexMapping.Add(nInletIndex, j + nChamberIndex);
					}
				}
				else
				{
					int nOffset = 0;
					if (CamberInformation.BlockInfoArray[i].SampleToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn)
						nOffset = (CamberInformation.BlockInfoArray[i].BlockXIndex-1)*CamberInformation.NumOfChambersPerBlock.X;
					else
						nOffset = (CamberInformation.BlockInfoArray[i].BlockYIndex-1)*CamberInformation.NumOfChambersPerBlock.Y;

					for(int j=0; j<CamberInformation.BlockInfoArray[i].SampeToChamberMapping.Length; j++)
					{
						int nInletIndex = CamberInformation.BlockInfoArray[i].SampeToChamberMapping[j] -1;

						SampleInletToChamberIndexMapping.Add(nInletIndex, j + nOffset);
					}
				}
			}
		}

		/// <summary>
		/// Single mapping is never replicated, and neither is a chip whose sample×reagent count
		/// equals its chamber grid. Otherwise the grid dimension along the mapped axis is compared
		/// with the sample well count. Example: MatrixColumn with a grid 96 chambers wide, 48
		/// samples and a mismatched total gives 96 ≠ 48, so true.
		/// </summary>
		public bool IsSampleReplicated()
		{
			if (CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChamberInfo.eMappingMethod.Single)
				return false;

			// If it is asymmetrical chip, that decided in BackgroundImage::find Matching which can be called before this.
			// Therefore we cannot use it in here. This issue also - prior to before 5.0.2
			
			int nImageXDim = CamberInformation.NumOfBlocks.X * CamberInformation.NumOfChambersPerBlock.X;
			int nImageYDim = CamberInformation.NumOfBlocks.Y * CamberInformation.NumOfChambersPerBlock.Y;

			if (IsNumberOfExperimentsAndNumberOfChambersMatched(nImageXDim, nImageYDim))
				return false;

			bool bResult = false;
			if (CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn)
				bResult = nImageXDim != sampleContainer.iNumberOfWells ? true : false;
			else
				bResult = nImageYDim != sampleContainer.iNumberOfWells ? true : false;

			return bResult;
		}

		/// <summary>
		/// Always uses the sample mapping method of block 0. MatrixColumn needs X = 2×samples and Y
		/// = reagents/2, and the other methods swap the roles. Example: 48 samples and 48 reagents
		/// on a 96×24 grid is asymmetrical. reagents/2 truncates for odd counts.
		/// </summary>
		public bool IsAsymmetricalChip()
		{
			if (CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChamberInfo.eMappingMethod.Single)
				return false;

			int nImageXDim = CamberInformation.NumOfBlocks.X * CamberInformation.NumOfChambersPerBlock.X;
			int nImageYDim = CamberInformation.NumOfBlocks.Y * CamberInformation.NumOfChambersPerBlock.Y;

			if (CamberInformation.BlockInfoArray[0].SampleToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn)
			{
				if (nImageXDim == sampleContainer.iNumberOfWells * 2 && nImageYDim == reagentContainer.iNumberOfWells / 2)
					return true;
			}
			else
			{
				if (nImageXDim == reagentContainer.iNumberOfWells * 2 && nImageYDim == sampleContainer.iNumberOfWells / 2)
					return true;
			}

			return false;
		}

		/// <summary>
		/// True when every sample-reagent pair fills exactly one chamber, for example 48×48 = 2304
		/// pairs on a 48×48 grid.
		/// </summary>
		private bool IsNumberOfExperimentsAndNumberOfChambersMatched(int nImageXDim, int nImageYDim)
		{
			int nExp = sampleContainer.iNumberOfWells * reagentContainer.iNumberOfWells;
			int nChambers = nImageXDim * nImageYDim;

			bool bResult = (nExp == nChambers); 

			return bResult;
		}

		/// <summary>
		/// Reagent counterpart of IsSampleReplicated, comparing the mapped axis with the reagent
		/// well count.
		/// </summary>
		public bool IsReagentReplicated()
		{
			if (CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod == ChamberInfo.eMappingMethod.Single)
				return false;
			
			int nImageXDim = CamberInformation.NumOfBlocks.X * CamberInformation.NumOfChambersPerBlock.X;
			int nImageYDim = CamberInformation.NumOfBlocks.Y * CamberInformation.NumOfChambersPerBlock.Y;

			if (IsNumberOfExperimentsAndNumberOfChambersMatched(nImageXDim, nImageYDim))
				return false;

			bool bResult = false;
			if (CamberInformation.BlockInfoArray[0].ReagentToChamberMappingMethod == ChamberInfo.eMappingMethod.MatrixColumn)
				bResult = nImageXDim != reagentContainer.iNumberOfWells ? true : false;
			else
				bResult = nImageYDim != reagentContainer.iNumberOfWells ? true : false;

			return bResult;
		}

		/// <summary>
		/// Takes a 1-based inlet number; -1 when no chamber is recorded for it.
		/// </summary>
		public int GetChamberIndexFromReagentInlet(int reagentInletIndex)
		{
			int nStart = 1;
			int nFailureCode = -1;

			if (ReagentInletToChamberIndexMapping == null)
				CreateReagentInletToChamberIndexMapping();

			ArrayList chambers = ReagentInletToChamberIndexMapping[reagentInletIndex-nStart];
			if (chambers != null && chambers.Count > 0)
				return (int) chambers[0];

			return nFailureCode;
		}

		/// <summary>
		/// As on the sample side, the key is used unchanged, so it is the 0-based inlet index.
		/// </summary>
		public ArrayList GetReplicatedChamberIndicesFromReagentInlet(int reagentInletIndex)
		{
			if (ReagentInletToChamberIndexMapping == null)
				CreateReagentInletToChamberIndexMapping();
			
			ArrayList chambers = ReagentInletToChamberIndexMapping[reagentInletIndex];
			if (chambers != null)
				return chambers;
			else
				return null;
		}

		/// <summary>
		/// A 1×1 chamber layout always gives inlet 1. Otherwise chamberIndex is a 0-based index
		/// into block 0's mapping, the 1-based inlet number is returned as stored, and an index
		/// past the end throws.
		/// </summary>
		public int GetReagentInletFromChamberIndex(int chamberIndex)
		{
			if( (CamberInformation.NumOfChambersPerBlock.X == 1)  && 
				(CamberInformation.NumOfChambersPerBlock.Y == 1)
				)
				return 1;
			
			return CamberInformation.BlockInfoArray[0].ReagentToChamberMapping[chamberIndex];
		}
	}
}
