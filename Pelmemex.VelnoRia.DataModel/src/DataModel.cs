/*
 * Builds an in-memory layout of a chip run and defines the serializable records that describe
 * dyes, probes, chemistry, protocols and the chip's UI drawing. DADataModel walks the run's image
 * blocks in its constructor. For each block it makes a ChipBlock holding one ChipChamber per image
 * coordinate in the block's bounding box, and it groups blocks into ChipPanels that share an inlet
 * number. Order matters: each block's chamber grid is built as the block is created, and only
 * after all blocks are placed does each panel stitch those grids into one panel grid.
 * ChipUIRenderingDefinition can write itself to an XML file.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;

using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;

using Pelmemex.VelnoRia.DataModel.Protocol;

namespace Pelmemex.VelnoRia.DataModel
{
	/// <summary>
	/// The OptionalField marks let formatter streams that lack these fields still deserialize; a
	/// missing field is left null.
	/// </summary>
	[Serializable]
	public class DAAppData
	{
		//This is to save the color of the run.
		[OptionalField]
		public ColorLookupScheme ColorScheme;

		[OptionalField]
		public ApplicationTemplate AppTemplate;

		[OptionalField]
		public CompositeChipRunData CompositeChipRun;
	}

	/// <summary>
	/// Built once, in the constructor. If the run or its chip definition is null, the panel, block
	/// and lookup collections stay null.
	/// </summary>
	public class DADataModel
	{
		/// <summary>
		/// The X well count is the row width used to turn a chamber's chip coordinate into its
		/// numeric Key.
		/// </summary>
		private int m_iNumXWells = 0;
		private int m_iNumYWells = 0;

		public DADataModel( ChipRun cr, int numWellsX, int numWellsY )
		{
			this.cr = cr;

			m_iNumXWells = numWellsX;
			m_iNumYWells = numWellsY;

			InitializePanelObjects();
		}

		List<ChipPanel> chipPanels;
		List<ChipBlock> chipBlocks;
		/// <summary>
		/// Maps a block's inlet number (boxed int) to the ChipPanel that collects all blocks with
		/// that inlet.
		/// </summary>
		Hashtable chipPanelLookup;
		ChipRun cr;

		public List<ChipPanel> ChipPanels
		{
			get { return chipPanels; }
		}
		public List<ChipBlock> ChipBlocks
		{
			get { return chipBlocks; }
		}
		public Hashtable ChipPanelLookup
		{
			get { return chipPanelLookup; }
		}

		/// <summary>
		/// Visits the block grid row by row (by outer, bx inner). For each block it reads the block
		/// index, numeric ID and inclusive image bounding box from the run, builds the block and
		/// its chambers, then files the block under a panel.
		/// </summary>
		void InitializePanelObjects()
		{
			if ( cr == null ) return;
			if ( cr.chipDefinition == null ) return;
			ChipRun run = cr;
			chipPanels = new List<ChipPanel>();
			chipBlocks = new List<ChipBlock>();
			chipPanelLookup = new Hashtable();

			int bwidth = 0;
			int bheight = 0;
			int panelIndex = 0;
			// Returns how many blocks lie across and down the image; the loops below cover every
			// pair in that range.
			run.GetBlockSize( ref bwidth, ref bheight );
			for ( int by = 0; by < bheight; by++ )
			{
				for ( int bx = 0; bx < bwidth; bx++ )
				{
					int block_index = run.GetBlockIndexFromImageBlockCoordinate( bx, by );
					int blockid = run.GetDIDBlockNumericIDFromBlockIndex(block_index);

					int xMin = -1;
					int yMin = -1;
					run.GetFirstImageCoordinateFromBlockIndex( block_index, ref xMin, ref yMin );
					int minx = 0;
					int miny = 0;
					int maxx = 0;
					int maxy = 0;
					run.GetImageCoordinateBoundingBoxFromBlockIndex( block_index, ref minx, ref miny, ref maxx, ref maxy );

					ChipBlock blk = new ChipBlock();
					blk.NumericID = blockid;

					blk.Location = new Point( bx, by );
					blk.Index = block_index;
					// The bounds are inclusive, hence the +1: minx 10 and maxx 19 give a width of
					// 10.
					blk.Rect = new Rectangle( minx, miny, maxx - minx + 1, maxy - miny + 1 );
					// Blocks are normally grouped by the first sample-to-chamber inlet. When
					// samples spread over several blocks, the first reagent inlet is used instead,
					// so panels then follow reagent inlets.
					blk.Inlet = run.chipDefinition.CamberInformation.BlockInfoArray[block_index].SampeToChamberMapping[0];
					if ( IsSampleMapToMultipleBlocks() )
					{
						blk.Inlet = run.chipDefinition.CamberInformation.BlockInfoArray[block_index].ReagentToChamberMapping[0];
					}

					Size block_size = new Size();
					if ( run.CCDCamera.IsDirectionRotatedBy90Degrees )
					{
						block_size.Width = run.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
						block_size.Height = run.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
					}
					else
					{
						block_size.Width = run.chipDefinition.CamberInformation.NumOfChambersPerBlock.X;
						block_size.Height = run.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y;
					}

					// Creates one chamber per image coordinate in the bounding box, row by row.
					for ( int r2 = miny; r2 <= maxy; r2++ )
					{
						for ( int c2 = minx; c2 <= maxx; c2++ )
						{
							// Row-major key over the whole chip. With 48 wells across, column 5 of
							// row 2 gives 2*48+5 = 101. Keys stay distinct only while c2 is below
							// m_iNumXWells.
							int key = r2 * m_iNumXWells + c2;
							ChipChamber chm = new ChipChamber();
							chm.Key = key;
							chm.Block = blk;
							// Position relative to the block's top-left corner. InitChamberGrid
							// uses it directly as the array index, so it must lie within Rect's
							// size.
							chm.BlockLoc = new Point( c2 - minx, r2 - miny );
							chm.ChipLocation = new Point( c2, r2 );
							blk.Chambers.Add( chm );
						}
					}

					// Finds or creates the panel for this inlet. New panels get consecutive Index
					// values in the order their inlet is first met during the scan.
					ChipPanel panel = null;
					if ( chipPanelLookup.ContainsKey( blk.Inlet ) )
						panel = chipPanelLookup[blk.Inlet] as ChipPanel;

					if ( panel == null )
					{
						panel = new ChipPanel();
						panel.Inlet = blk.Inlet;
						panel.Index = panelIndex++;
						chipPanels.Add( panel );
					}
					panel.Blocks.Add( blk );
					chipPanelLookup[blk.Inlet] = panel;

					blk.Panel = panel;
					// Must run before the panel's InitPanel, which copies cells out of this
					// block's ChamberGrid.
					blk.InitChamberGrid();
					chipBlocks.Add( blk );
				}
			}

			// Panels are laid out only after every block has been assigned, so each panel sees its
			// full block list.
			foreach ( ChipPanel p in chipPanels )
			{
				p.InitPanel();
			}
		}

		/// <summary>
		/// Decides whether the inlet comes from the reagent mapping. Single mapping with as many
		/// samples as blocks gives false. Any other mapping on a chip with more than one block
		/// compares the sample count to chambers per block: Y for HorizontalLine, X otherwise. For
		/// example, HorizontalLine, 4 blocks, 8 chambers down each block and 8 samples gives true.
		/// Every other case gives false.
		/// </summary>
		bool IsSampleMapToMultipleBlocks()
		{
			if ( cr == null ) return false;
			ChipRun run = cr;
			int numSamples = run.GetNumberOfSamples();

			int totalBlockNum = run.chipDefinition.CamberInformation.NumOfBlocks.X * run.chipDefinition.CamberInformation.NumOfBlocks.Y;
			if ((run.chipDefinition.GetSampleToChamberMappingMethod()== ChipDefinition.ChamberInfo.eMappingMethod.Single)
				&& (numSamples == totalBlockNum)) return false;
			
			if ( (run.chipDefinition.GetSampleToChamberMappingMethod()!= ChipDefinition.ChamberInfo.eMappingMethod.Single)
				&& (totalBlockNum) > 1)
			{
				if(run.chipDefinition.GetSampleToChamberMappingMethod()== ChipDefinition.ChamberInfo.eMappingMethod.HorizontalLine)
					return run.chipDefinition.CamberInformation.NumOfChambersPerBlock.Y  == numSamples;
				else return run.chipDefinition.CamberInformation.NumOfChambersPerBlock.X == numSamples;
			}

			return false;
		}
	}

	/// <summary>
	/// A set of blocks sharing one inlet. InitPanel arranges them in a single row or column and
	/// exposes one combined chamber grid and a flattened chamber list.
	/// </summary>
	public class ChipPanel : IComparable
	{
		private readonly String namePrefix = "Panel";
		private int inlet = -1;
		private int index = -1;
		private Size panelSize;
		private bool layoutVert = true;
		private Size blockLayout;
		private ChipChamber[,] chamberGrid;
		private List<ChipChamber> chambers = new List<ChipChamber>();
		private List<ChipBlock> blocks = new List<ChipBlock>();

		public ChipPanel()
		{
		}

		public String Key
		{
			// Inlet 3 gives the key "Panel03".
			get { return String.Format( "{0}{1}", namePrefix, inlet.ToString( "00" ) ); }
		}
		public int Inlet
		{
			set { inlet = value; }
			get { return inlet; }
		}
		public int Index
		{
			set { index = value; }
			get { return index; }
		}
		public Size Size
		{
			get { return panelSize; }
		}
		public bool LayoutVertical
		{
			get { return layoutVert; }
		}
		public Size BlockLayout
		{
			get { return blockLayout; }
		}
		/// <summary>
		/// Resets size and layout first, so an empty panel ends with a zero size and no rebuilt
		/// grid. Block size is taken as the largest width and height among the blocks. Tall blocks
		/// (width &lt; height) go side by side, and all others, including square ones, are stacked.
		/// For example, three blocks 8 wide and 16 tall give a horizontal panel of 24×16 with
		/// layout 3×1.
		/// </summary>
		public void InitPanel()
		{
			layoutVert = true;
			panelSize = new Size();
			blockLayout = new Size();

			if ( blocks.Count == 0 )
				return;

			layoutVert = true;

			int width = 0;
			int height = 0;
			foreach ( ChipBlock b in blocks )
			{
				if ( b.Rect.Width > width ) width = b.Rect.Width;
				if ( b.Rect.Height > height ) height = b.Rect.Height;
			}
			if ( width < height )
			{
				layoutVert = false; // layout blocks horizontally
			}


			if ( layoutVert )
			{
				panelSize = new Size( width, height * blocks.Count );
				blockLayout = new Size( 1, blocks.Count );
			}
			else
			{
				panelSize = new Size( width * blocks.Count, height );
				blockLayout = new Size( blocks.Count, 1 );
			}

			// Placement follows block Index order, not the order blocks were added.
			blocks.Sort( ChipBlock.IndexComparer );

			chamberGrid = new ChipChamber[ panelSize.Width, panelSize.Height ];

			int bCount = 0;
			foreach ( ChipBlock b in blocks )
			{
				// Offsets multiply the position by the current block's own size, so the layout
				// assumes every block in the panel has the same Rect size.
				int destx = bCount * b.Rect.Width;
				int desty = 0;
				if ( layoutVert )
				{
					destx = 0;
					desty = bCount * b.Rect.Height;
				}
				for ( int bx = 0; bx < b.Rect.Width; bx++ )
				{
					for ( int by = 0; by < b.Rect.Height; by++ )
					{
						ChipChamber chm = b.ChamberGrid[bx, by];

						chamberGrid[destx + bx, desty + by] = chm;
					}
				}
				bCount++;
			}
			// Flattens the grid top to bottom, left to right. Cells no block filled are added as
			// null.
			chambers.Clear();
			for ( int cy = 0; cy < panelSize.Height; cy++ )
			{
				for ( int cx = 0; cx < panelSize.Width; cx++ )
				{
					chambers.Add( chamberGrid[cx, cy] );
				}
			}
		}
		public ChipChamber[,] ChamberGrid
		{
			get { return chamberGrid; }
		}
		public List<ChipChamber> Chambers
		{
			get { return chambers; }
		}
		public List<ChipBlock> Blocks
		{
			get { return blocks; }
		}
		/// <summary>
		/// Orders panels by Inlet; an object that is not a ChipPanel compares as equal.
		/// </summary>
		public int CompareTo( object obj )
		{
			if ( obj is ChipPanel )
			{
				ChipPanel cp = obj as ChipPanel;
				return Inlet.CompareTo( cp.Inlet );
			}
			return 0;
		}
		public class CompareByInlet : Comparer<ChipPanel>
		{
			public override int Compare( ChipPanel x, ChipPanel y )
			{
				return x.Inlet.CompareTo( y.Inlet );
			}
		}
		public class CompareByIndex : Comparer<ChipPanel>
		{
			public override int Compare( ChipPanel x, ChipPanel y )
			{
				return x.Index.CompareTo( y.Index );
			}
		}
		/// <summary>
		/// Each access returns a new comparer instance.
		/// </summary>
		static public CompareByInlet InletComparer
		{
			get { return new CompareByInlet(); }
		}
		static public CompareByIndex IndexComparer
		{
			get { return new CompareByIndex(); }
		}
	}

	/// <summary>
	/// One rectangular block of chambers at a block-grid position. It belongs to one panel and owns
	/// its chamber list and grid.
	/// </summary>
	public class ChipBlock : IComparable
	{
		private readonly String namePrefix = "Block";
		private List<ChipChamber> chambers = new List<ChipChamber>();
		private Point location = new Point( 0, 0 );
		private Rectangle rect = new Rectangle( 0, 0, 0, 0 );
		private int inlet = -1;
		private int index = -1;
		private int numericID = -1;
		private ChipPanel panel = null;
		private ChipChamber[,] chamberGrid;

		public ChipBlock()
		{
		}

		public String Key
		{
			// Index 7 gives the key "Block007".
			get { return String.Format( "{0}{1}", namePrefix, index.ToString( "000" ) ); }
		}
		public List<ChipChamber> Chambers
		{
			get { return chambers; }
		}
		public ChipPanel Panel
		{
			set { panel = value; }
			get { return panel; }
		}

		/// <summary>
		/// Block column and row within the block grid, not image pixels.
		/// </summary>
		public Point Location
		{
			set { location = value; }
			get { return location; }
		}

		//Defines the Boundingbox of the Block.
		public Rectangle Rect
		{
			set { rect = value; }
			get { return rect; }
		}

		public int Inlet
		{
			set { inlet = value; }
			get { return inlet; }
		}
		public int Index
		{
			set { index = value; }
			get { return index; }
		}
		public int NumericID
		{
			set { numericID = value; }
			get { return numericID; }
		}
		public ChipChamber[,] ChamberGrid
		{
			get { return chamberGrid; }
		}
		/// <summary>
		/// Places each chamber at its BlockLoc in an array sized to Rect. It then sorts the chamber
		/// list by chip row, then column, using ChipChamber.CompareTo.
		/// </summary>
		public void InitChamberGrid()
		{
			chamberGrid = new ChipChamber[ rect.Width, rect.Height ];
			foreach ( ChipChamber chm in chambers )
			{
				chamberGrid[chm.BlockLoc.X, chm.BlockLoc.Y] = chm;
			}
			chambers.Sort();
		}
		/// <summary>
		/// Orders blocks by Index; an object that is not a ChipBlock compares as equal.
		/// </summary>
		public int CompareTo( object obj )
		{
			if ( obj is ChipBlock )
			{
				ChipBlock cb = obj as ChipBlock;
				return Index.CompareTo( cb.Index );
			}
			return 0;
		}
		public class CompareByInlet : Comparer<ChipBlock>
		{
			public override int Compare( ChipBlock x, ChipBlock y )
			{
				return x.Inlet.CompareTo( y.Inlet );
			}
		}
		public class CompareByIndex : Comparer<ChipBlock>
		{
			public override int Compare( ChipBlock x, ChipBlock y )
			{
				return x.Index.CompareTo( y.Index );
			}
		}
		static public CompareByInlet InletComparer
		{
			get { return new CompareByInlet(); }
		}
		static public CompareByIndex IndexComparer
		{
			get { return new CompareByIndex(); }
		}
	}

	/// <summary>
	/// One chamber, holding its owning block, its position on the whole chip and within the block,
	/// and its row-major chip key.
	/// </summary>
	public class ChipChamber : IComparable
	{
		private ChipBlock block;
		private Point chipLoc = new Point( 0, 0 );
		private Point blockLoc = new Point( 0, 0 );
		private int key = -1;

		public ChipChamber()
		{
		}
		public ChipBlock Block
		{
			set { block = value; }
			get { return block; }
		}
		public Point ChipLocation
		{
			set { chipLoc = value; }
			get { return chipLoc; }
		}
		public Point BlockLoc
		{
			set { blockLoc = value; }
			get { return blockLoc; }
		}
		public int Key
		{
			set { key = value; }
			get { return key; }
		}

		/// <summary>
		/// CompareTo
		///
		/// Return a comparison by index of the chamber object
		/// </summary>
		/// <param name="obj">object to be compared</param>
		/// <returns>return the sorted indices of two objects</returns>
		public int CompareTo( object obj )
		{
			// Orders by chip row first, then column, so (5,1) sorts before (0,2).
			if ( obj is ChipChamber )
			{
				ChipChamber cm = obj as ChipChamber;
				if ( chipLoc.Y != cm.chipLoc.Y )
					return chipLoc.Y.CompareTo( cm.chipLoc.Y );
				return chipLoc.X.CompareTo( cm.chipLoc.X );
			}
			return 0;
		}
	}

	/// <summary>
	/// Base record shared by dyes, probes, chemistry entries and run protocols.
	/// </summary>
	[Serializable]
	public class Element
	{
		public Element()
		{
		}
		public string Name;
		public string ReferenceID;
		//This is an optional data field
		public string Barcode;
		public string Description;
	};

	[Serializable]
	public class Dye : Element
	{
		/// <summary>
		/// Deserialize
		///
		/// For backwards compatability, change the field if it is not yet set.
		///
		/// </summary>
		/// <param name="sc">class defining the streaming context in which this is being deserialized</param>
		[OnDeserialized]
		private void Deserialize( StreamingContext sc )
		{
			// add for backwards compatibility
			if ( d60To20ExposureRatio < 0.1f )
			{
				d60To20ExposureRatio = 1;
			}
		}
		public double dEmissionWaveLength;
		public double dExcitationWaveLength;
		public bool bCanBeUsedAsPassiveReference;
		public double dPassiveReferenceDefaultExposureTime;
		public double dTargetInitialUpperIntensity;
		public double dTargetInitialDesiredIntensity;
		public double dTargetInitialLowerIntensity;
		public double dEmissionFilterWaveLength;
		public double dEmissionFilterWaveBandwidth;
		public double dExcitationFilterWaveLength;
		public double dExcitationFilterWaveBandwidth;

		// ratio of 60ms exposure to 20ms exposure
		[OptionalField]
		public double d60To20ExposureRatio = 1;

		/// <summary>
		/// Compares the name, the passive-reference flag, the four filter values and the exposure
		/// ratio, with exact double equality. Emission and excitation wavelengths and intensity
		/// targets are ignored. Unlike IsSame it does not check for null, so callers pass non-null
		/// dyes.
		/// </summary>
		public static bool HasSameSetup( Dye dye1, Dye dye2 )
		{
			if ( dye1.Name != dye2.Name )
				return false;

			if ( dye1.bCanBeUsedAsPassiveReference != dye2.bCanBeUsedAsPassiveReference )
				return false;

			if ( dye1.dEmissionFilterWaveLength != dye2.dEmissionFilterWaveLength )
				return false;

			if ( dye1.dEmissionFilterWaveBandwidth != dye2.dEmissionFilterWaveBandwidth )
				return false;

			if ( dye1.dExcitationFilterWaveLength != dye2.dExcitationFilterWaveLength )
				return false;

			if ( dye1.dExcitationFilterWaveBandwidth != dye2.dExcitationFilterWaveBandwidth )
				return false;

			if ( dye1.d60To20ExposureRatio != dye2.d60To20ExposureRatio )
				return false;

			return true;
		}

		/// <summary>
		/// Returns false if either dye is null, even when both are. Otherwise it compares the name
		/// with String.Compare, the emission and excitation wavelengths, the filters and the
		/// exposure ratio exactly; the passive-reference flag is not compared.
		/// </summary>
		public static bool IsSame( Dye d1, Dye d2 )
		{
			if ( d1 == null || d2 == null )
				return false;

			if ( String.Compare( d1.Name, d2.Name ) != 0 )
				return false;

			if ( d1.dEmissionWaveLength != d2.dEmissionWaveLength )
				return false;

			if ( d1.dExcitationWaveLength != d2.dExcitationWaveLength )
				return false;

			if ( d1.dEmissionFilterWaveLength != d2.dEmissionFilterWaveLength )
				return false;

			if ( d1.dEmissionFilterWaveBandwidth != d2.dEmissionFilterWaveBandwidth )
				return false;

			if ( d1.dExcitationFilterWaveLength != d2.dExcitationFilterWaveLength )
				return false;

			if ( d1.dExcitationFilterWaveBandwidth != d2.dExcitationFilterWaveBandwidth )
				return false;

			if ( d1.d60To20ExposureRatio != d2.d60To20ExposureRatio )
				return false;

			return true;
		}
	};

	[Serializable]
	public class Quencher : Dye
	{
		public Quencher()
		{
		}
		public bool bEmissionType;
	};

	[Serializable]
	public class ProbeType : Element
	{
		public ProbeType()
		{
		}
		/// <summary>
		/// Creates a new Dye that carries only the given name; all its other fields keep their
		/// defaults.
		/// </summary>
		public ProbeType( String szProbeTypeName, String szReporterDyeName )
		{
			Name = szProbeTypeName;
			ReporterDye = new Dye();
			ReporterDye.Name = szReporterDyeName;
		}
		/// <summary>
		/// Takes the probe name from the dye when one is given. It keeps a reference to that dye
		/// object rather than creating a new one.
		/// </summary>
		public ProbeType( Dye objReporterDye )
		{
			if ( objReporterDye != null )
			{
				Name = objReporterDye.Name;
			}
			ReporterDye = objReporterDye;
		}
		public Quencher quencher;
		public Dye ReporterDye;
		public double dDefaultExposureTime;
		public double dTargetInitialUpperIntensity;
		public double dTargetInitialDesiredIntensity;
		public double dTargetInitialLowerIntensity;
	};

	[Serializable]
	public class Chemitry : Element
	{
		public const string ReferenceName = "Reference";
		public const string UnknownName = "Unknown";
		public const string TestName = "Test";

		public string CompareRefID;
		public string CompareRefToID;
		public string IDKey; // to generate default data

		/// <summary>
		/// Exact, case-sensitive match against "Reference"; null gives false.
		/// </summary>
		public static bool IsReferenceName( string typeName )
		{
			if ( typeName == null )
				return false;

			if ( typeName == Chemitry.ReferenceName )
				return true;

			return false;
		}

		/// <summary>
		/// True only for exactly "Unknown" or "Test"; null gives false.
		/// </summary>
		public static bool IsDataName( string dataName )
		{
			if ( dataName == null )
				return false;

			if ( dataName == Chemitry.UnknownName || dataName == Chemitry.TestName )
				return true;

			return false;
		}

		public static double DefaultRelativeConcentration()
		{
			return 1;
		}
	};

	[Serializable]
	public class SampleReagentMix : Chemitry
	{
		public Sample sample;
		public ReagentMix[] ReagentMixArray;
	};


	[Serializable]
	public class RunProtocol : Element
	{
		public string ApplicationType;
		public Segment[] SegmentArray;
	};

	[Serializable]
	public class ChipUIRenderingDefinitionWell
	{
		[Serializable]
		public enum WellType
		{
			Sample = 0,
			Reagent = 1
		};

		public ChipUIRenderingDefinitionWell()
		{

		}

		public WellType type;
		/// <summary>
		/// The runtime formatters skip NonSerialized fields. On deserialization they come back as
		/// type defaults, not their initializers, so blockIndex becomes 0 rather than -1.
		/// </summary>
		[NonSerialized]
		public ChipDefinition.ChamberInfo.eBlockUsage Usage;
		public string sbsRowIndex = "A";
		public int sbsColIndex = 1;
		public string sbsLabel = "A1";
		public int index = 1;

		/// <summary>
		/// If an older formatter stream lacks this field, it deserializes as false, not true.
		/// </summary>
		[OptionalField]
		public bool bIsAvailableForUse = true;

		[NonSerialized]
		public int blockIndex = -1; // for internal usage
		[NonSerialized]
		public String blockTitle = String.Empty; // for stitching title
		[NonSerialized]
		public int blockXIndex = -1;
		[NonSerialized]
		public int blockYIndex = -1;
		[NonSerialized]
		public Color blockColor = Color.Empty;

		[NonSerialized]
		public DateTime LastUseDateTime = DateTime.MinValue;
	};

	[Serializable]
	public class ChipUIRenderingDefinitionGraphic
	{
		[Serializable]
		public enum Anchor
		{
			Center = 0,
			Left = 1,
			Top = 2,
			Bottom = 3,
			Right = 4,
			TopLeft = 5,
			TopRight = 6,
			BottomLeft = 7,
			BottomRight = 8
		};
		[Serializable]
		public enum GraphicType
		{
			Ellipse = 0,
			Rectangle = 1,
			RoundedRectangle = 2,
			FilledRectangle = 3,
		};

		public GraphicType type = GraphicType.Rectangle;
		public String label = "";
		public ChipUIRenderingDefinitionGraphic anchor;
		public Anchor anchorPoint;
		public Anchor anchorTo;
		public RectangleF rect;
	};

	/// <summary>
	/// Chip drawing definition: a list of wells, a list of graphics, and identifying strings. It
	/// can be saved as XML.
	/// </summary>
	[Serializable]
	public class ChipUIRenderingDefinition
	{
		private ArrayList wells = new ArrayList();
		public string SampleReagentWellLayoutID = String.Empty;
		public eContainerFormat format;
		public string Name = String.Empty;
		public string ChipDefGUID = String.Empty;
		[OptionalField]
		[XmlArrayItem( typeof( ChipUIRenderingDefinitionGraphic ) )]
		public ArrayList Graphics = new ArrayList();

		/// <summary>
		/// The property is get-only, so XmlSerializer fills it by adding to the existing list.
		/// XmlArrayItem names the element type, since ArrayList is untyped.
		/// </summary>
		[XmlArrayItem( typeof( ChipUIRenderingDefinitionWell ) )]
		public ArrayList Wells
		{
			get { return wells; }
		}
		/// <summary>
		/// Writes this object as XML, creating or overwriting the file. Any exception is shown in
		/// an error message box and returns false; success returns true.
		/// </summary>
		public bool SaveToFile( string strXMLFile )
		{
			try
			{
				using ( TextWriter writer = new StreamWriter( strXMLFile ) )
				{
					XmlSerializer Serializer = new XmlSerializer( typeof( ChipUIRenderingDefinition ) );
					Serializer.Serialize( writer, this );
					writer.Close();
				}
			}
			catch ( Exception ex )
			{
				System.Windows.Forms.MessageBox.Show( ex.Message, "File Save", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error );
				return false;
			}

			return true;
		}
	};
} // VelnoRia.DataModel
