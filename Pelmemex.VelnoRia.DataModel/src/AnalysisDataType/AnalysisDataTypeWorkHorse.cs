/*
 * Serializable containers hold analysis results as fixed-rank arrays of numbers, flags, points and
 * per-box measurement records, each sized from a dimension list. Every FldmData_base container
 * here takes that list in its constructor and hands it to InitDim. Only a later Init call
 * allocates m_data from m_dim and returns a status: eER_OK on success, eER_NOTINITIALIZED when the
 * type's dimension check fails, or eER_CANNOTALLOCATER when allocation throws. Nested containers
 * allocate only their outer array, so callers must create and Init each inner element themselves.
 * While C2D2DBoxData is being saved, its nested box grid is swapped for the flat parallel arrays
 * of C2D2DBoxDataSerialization, and the grid is rebuilt after loading.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.Serialization;
using Pelmemex.VelnoRia.DataModel.Images;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.DataModel.AnalysisDataType
{
    /// <summary>
    /// Types can be used for storing analysis data.
    /// </summary>
    //--------- 2D types, can be used to store single channel images
    [Serializable]
    public class C2DDouble : FldmData_base
    {
        /// <summary>
        /// Indexed [x, y], with x below m_dim[0] and y below m_dim[1]; stays null until Init
        /// succeeds.
        /// </summary>
        public double[,] m_data;

        public override object DeepCopy(object b) { return null; }

        /// <summary>
        /// Only records the dimensions through InitDim; nothing is allocated until Init is called.
        /// </summary>
        public C2DDouble(ArrayList al)
        {
            InitDim(al);
        }

        public override eAnalysisERROR Init()
        {
            // Needs two dimension entries; with fewer, m_data keeps its previous value and the
            // caller gets eER_NOTINITIALIZED.
            if (m_dim.Count < 2)
            {
                return eAnalysisERROR.eER_NOTINITIALIZED;
            }

            try
            {
                // A negative size or an out-of-memory failure throws here, and the catch below
                // reports it as eER_CANNOTALLOCATER without assigning m_data.
                m_data = new double[(int)m_dim[0], (int)m_dim[1]];
                for (int x = 0; x < (int)m_dim[0]; x++)
                {
                    for (int y = 0; y < (int)m_dim[1]; y++)
                    {
                        m_data[x, y] = 0.0;
                    }
                }
            }
            catch { return (eAnalysisERROR.eER_CANNOTALLOCATER); }

            return eAnalysisERROR.eER_OK;
        }
    }

    [Serializable]
    public class C2D2DDouble : FldmData_base
    {
        /// <summary>
        /// Outer grid of inner 2D double arrays; Init creates only the grid, and every cell stays
        /// null until the caller builds and inits a C2DDouble for it.
        /// </summary>
        public C2DDouble[,] m_data;

        public C2D2DDouble(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            // Requires four dimension entries but sizes the outer grid from entries 2 and 3 only;
            // entries 0 and 1 are not used here.
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                m_data = new C2DDouble[(int)m_dim[2], (int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    };

    [Serializable]
    public class C2DPoint : FldmData_base
    {
        public Point[,] m_data;

        public C2DPoint(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 2)
            {
                return eAnalysisERROR.eER_NOTINITIALIZED;
            }

            try
            {
                m_data = new Point[(int)m_dim[0], (int)m_dim[1]];
                for (int x = 0; x < (int)m_dim[0]; x++)
                {
                    for (int y = 0; y < (int)m_dim[1]; y++)
                    {
                        // Point is a struct, and an array element access yields the element
                        // itself, so these assignments change the stored point rather than a copy.
                        m_data[x, y].X = 0;
                        m_data[x, y].Y = 0;
                    }
                }
            }
            catch { return (eAnalysisERROR.eER_CANNOTALLOCATER); }

            return (eAnalysisERROR.eER_OK);
        }
    }

    //--------- 2D types related with box of an assay
    [Serializable]
    public class CBoxData
    {
        //members to be saved
        public bool bwellfound;
        /// <summary>
        /// Per-box record of one flag and twelve ushort values; every field is a value type, so the
        /// copy constructor below yields an independent copy.
        /// </summary>
        public ushort quality;
        public ushort wellx;
        public ushort welly;
        public ushort bkgndx;
        public ushort bkgndy;
        public ushort ave;
        public ushort median;
        public ushort stderrWell;
        public ushort aveBg;
        public ushort stderrBg;
        public ushort min;
        public ushort max;

        public CBoxData()
        {
            bwellfound = false;
            wellx = 0;
            welly = 0;
            bkgndx = 0;
            bkgndy = 0;
            quality = 0;
            ave = 0;
            median = 0;
            stderrWell = 0;
            aveBg = 0;
            stderrBg = 0;
            min = 0;
            max = 0;
        }

        /// <summary>
        /// Copies all thirteen fields one by one and throws NullReferenceException when bd is null.
        /// A field added to the class must also be added here, in C2D2DBoxDataSerialization and in
        /// Size.
        /// </summary>
        public CBoxData(CBoxData bd)
        {
            bwellfound = bd.bwellfound;
            wellx = bd.wellx;
            welly = bd.welly;
            bkgndx = bd.bkgndx;
            bkgndy = bd.bkgndy;
            quality = bd.quality;
            ave = bd.ave;
            median = bd.median;
            stderrWell = bd.stderrWell;
            aveBg = bd.aveBg;
            stderrBg = bd.stderrBg;
            min = bd.min;
            max = bd.max;
        }

        /// <summary>
        /// Only the seven statistics are multiplied by dScaler, and the cast back to ushort
        /// truncates toward zero; quality, the four position fields and bwellfound are left alone.
        /// For example, dScaler 1.5 turns ave 1001 into 1501.5, stored as 1501, and 0.5 turns 3
        /// into 1. A product that does not truncate into 0 to 65535 gives an unspecified value
        /// under the default unchecked conversion.
        /// </summary>
        public void ScaleIntensity(double dScaler)
        {
            ave = (ushort)(dScaler * ave);
            median = (ushort)(dScaler * median);
            stderrWell = (ushort)(dScaler * stderrWell);
            aveBg = (ushort)(dScaler * aveBg);
            stderrBg = (ushort)(dScaler * stderrBg);
            min = (ushort)(dScaler * min);
            max = (ushort)(dScaler * max);
        }

        /// <summary>
        /// Adds one bool of 1 byte to twelve ushort fields of 2 bytes each, so 1 + 24 = 25. This is
        /// a sum of field sizes, not the size of the managed object, and it ignores padding.
        /// </summary>
        public static int Size()
        {
            return (sizeof(bool) + sizeof(UInt16) * 12);
        }
    }

    [Serializable]
    public class CTwoDyeBoxData : CBoxData
    {
        public ushort aveSecondDye;
        public ushort stderrWellSecondDye;
        public double percentSpeckleInPrimaryWell;
        public double percentSpeckleInSecondDyeWell;

        /// <summary>
        /// The implicit base() call zeroes the inherited fields before the four extra fields are
        /// set.
        /// </summary>
        public CTwoDyeBoxData()
        {
            aveSecondDye = 0;
            stderrWellSecondDye = 0;
            percentSpeckleInPrimaryWell = 0;
            percentSpeckleInSecondDyeWell = 0;
        }

        /// <summary>
        /// Casting bd to CBoxData selects the base copy constructor, which copies the thirteen
        /// inherited fields before the four extra ones are copied here.
        /// </summary>
        public CTwoDyeBoxData(CTwoDyeBoxData bd)
            : base((CBoxData)bd)
        {
            aveSecondDye = bd.aveSecondDye;
            stderrWellSecondDye = bd.stderrWellSecondDye;
            percentSpeckleInPrimaryWell = bd.percentSpeckleInPrimaryWell;
            percentSpeckleInSecondDyeWell = bd.percentSpeckleInSecondDyeWell;
        }

        /// <summary>
        /// Adds the extra fields' sizes to the base count: 2 + 2 + 8 + 8 = 20, for a total of 25 +
        /// 20 = 45. The 'new' modifier hides CBoxData.Size, so the value returned depends on the
        /// type named in the call.
        /// </summary>
        public static new int Size()
        {
            return (CBoxData.Size() + 20);
        }
    }

    [Serializable]
    public class C2DBoxData : FldmData_base
    {
        /// <summary>
        /// Cells are null after Init; each needs a CBoxData assigned before use.
        /// </summary>
        public CBoxData[,] m_data;

        public C2DBoxData(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        /// <summary>
        /// Walks this object's own dimensions, so Init must already have allocated m_data, and
        /// bd.m_data must be at least as large. Each cell gets a new CBoxData copied from bd, so
        /// later edits to one side do not reach the other. A null cell in bd throws
        /// NullReferenceException, which is not caught here; otherwise the result is eER_OK.
        /// </summary>
        public eAnalysisERROR CopyToThis(C2DBoxData bd)
        {
            for (int i = 0; i < (int)m_dim[0]; i++)
            {
                for (int j = 0; j < (int)m_dim[1]; j++)
                {
                    m_data[i, j] = new CBoxData(bd.m_data[i, j]);
                }
            }
            return eAnalysisERROR.eER_OK;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 2)
            {
                return eAnalysisERROR.eER_NOTINITIALIZED;
            }

            try
            {
                // Allocates only the cell references; no CBoxData objects are created.
                m_data = new CBoxData[(int)m_dim[0], (int)m_dim[1]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    [Serializable]
    public class C2DTwoDyeBoxData : FldmData_base
    {
        public CTwoDyeBoxData[,] m_data;

        public C2DTwoDyeBoxData(ArrayList al)
        {
            InitDim(al);
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 2)
            {
                return eAnalysisERROR.eER_NOTINITIALIZED;
            }

            try
            {
                // As in C2DBoxData, only the references are allocated, and every cell starts null.
                m_data = new CTwoDyeBoxData[(int)m_dim[0], (int)m_dim[1]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    [Serializable]
    public class C2D2DBoxData : FldmData_base
    {
        /// <summary>
        /// FileName, DyeName, Index and PassiveReference are plain get/set wrappers over these four
        /// fields; Index starts at -1 until it is set.
        /// </summary>
        private string m_strFileName = string.Empty;
        private string m_strDyeName = string.Empty;
        private int m_iIndexInChipRun = -1;
        private bool m_bReferenceDye = false;
        /// <summary>
        /// Outer grid of inner box grids; it is nulled only while a save is in progress, as
        /// described at the serialization hooks below.
        /// </summary>
        public C2DBoxData[,] m_data;

        /// <summary>
        /// [OptionalField] lets streams written without this field still load; for those streams,
        /// m_data is read directly and the OnDeserialized hook leaves it as it is.
        /// </summary>
        [OptionalField]
        private C2D2DBoxDataSerialization m_serization_data = null;
        /// <summary>
        /// Holds the live grid while m_data is nulled for saving; NonSerialized keeps it out of the
        /// stream, so the grid is not written twice.
        /// </summary>
        [NonSerialized] private C2DBoxData[,] m_tmp_data = null;

        public string FileName
        {
            get { return m_strFileName; }
            set { m_strFileName = value; }
        }

        public string DyeName
        {
            get { return m_strDyeName; }
            set { m_strDyeName = value; }
        }

        public int Index
        {
            get { return m_iIndexInChipRun; }
            set { m_iIndexInChipRun = value; }
        }

        public bool PassiveReference
        {
            get { return m_bReferenceDye; }
            set { m_bReferenceDye = value; }
        }

        public C2D2DBoxData(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Requires four entries and sizes the outer grid from entries 2 and 3; every
                // C2DBoxData cell stays null until the caller creates and inits one.
                m_data = new C2DBoxData[(int)m_dim[2], (int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }

        /// <summary>
        /// Runs after the formatter has filled the fields. When the flat form was saved, m_data was
        /// written as null, so the grid is rebuilt from the flat form and the flat form is dropped;
        /// if rebuilding fails, m_data stays null.
        /// </summary>
        [OnDeserialized]
        private void RestoreMDataAfterOpen(StreamingContext sc)
        {
            if (null != m_serization_data && null == m_data)
            {
                m_data = m_serization_data.ReconstructC2D2DBoxData();
                m_serization_data = null;
            }
        }

        /// <summary>
        /// Runs before the formatter reads the fields. The live grid is parked in m_tmp_data, the
        /// flat form is built, and m_data is nulled so only the parallel arrays are written. If no
        /// flat form can be built (null grid, empty grid, null [0, 0] entry or a caught exception),
        /// m_data is kept and written as the nested grid instead.
        /// </summary>
        [OnSerializing]
        private void CreateSerializedDataBeforeStartSaving(StreamingContext sc)
        {
            m_tmp_data = m_data;
            // An existing flat form is reused as it is rather than rebuilt from m_data.
            if (null == m_serization_data)
                m_serization_data = C2D2DBoxDataSerialization.CreateC2D2DBoxDataSerialization(m_data);
            if (null != m_serization_data)
                m_data = null;
        }

        [OnSerialized]
        private void DestroySerializationDataAfterSaving(StreamingContext sc)
        {
            // Undoes the swap made before saving: the live grid returns from m_tmp_data and both
            // helper fields are cleared.
            m_data = m_tmp_data;
            m_serization_data = null;
            m_tmp_data = null;
        }
    }

    [Serializable]
    public class C2D2DBoxDataSerialization
    {
        /// <summary>
        /// Flattened copy of a nested box grid: the four sizes plus one array per CBoxData field.
        /// Every array holds nDim1*nDim2*nDim3*nDim4 values in the same order, so an index k picks
        /// the same box in each array.
        /// </summary>
        private int nDim1, nDim2, nDim3, nDim4;
        private bool[] bwellfound;
        private ushort[] quality;
        private ushort[] wellx;
        private ushort[] welly;
        private ushort[] bkgndx;
        private ushort[] bkgndy;
        private ushort[] ave;
        private ushort[] median;
        private ushort[] stderrWell;
        private ushort[] aveBg;
        private ushort[] stderrBg;
        private ushort[] min;
        private ushort[] max;

        /// <summary>
        /// Inner sizes are read from BoxData2D[0, 0] alone, so every inner grid is taken to have
        /// that size. A smaller inner grid makes indexing throw, a larger one loses its extra
        /// cells, and a null BoxData2D[i, j] throws at .m_data. CreateC2D2DBoxDataSerialization
        /// catches these exceptions and returns null.
        /// </summary>
        public C2D2DBoxDataSerialization(C2DBoxData[,] BoxData2D)
        {
            nDim1 = BoxData2D.GetLength(0);
            nDim2 = BoxData2D.GetLength(1);
            nDim3 = BoxData2D[0, 0].m_data.GetLength(0);
            nDim4 = BoxData2D[0, 0].m_data.GetLength(1);
            // For example, sizes 2, 3, 4 and 5 give an nTotal of 120 slots per field array.
            int nTotal = nDim1 * nDim2 * nDim3 * nDim4;

            bwellfound = new bool[nTotal];
            quality = new ushort[nTotal];
            wellx = new ushort[nTotal];
            welly = new ushort[nTotal];
            bkgndx = new ushort[nTotal];
            bkgndy = new ushort[nTotal];
            ave = new ushort[nTotal];
            median = new ushort[nTotal];
            stderrWell = new ushort[nTotal];
            aveBg = new ushort[nTotal];
            stderrBg = new ushort[nTotal];
            min = new ushort[nTotal];
            max = new ushort[nTotal];

            // k runs in row-major order over i, j, m, n, so box (i, j, m, n) lands at ((i*nDim2 +
            // j)*nDim3 + m)*nDim4 + n. With sizes 2, 3, 4, 5, box (1, 2, 3, 4) lands at ((1*3 +
            // 2)*4 + 3)*5 + 4 = 119, the last slot.
            int k = 0;
            for (int i = 0; i < nDim1; ++i)
            {
                for (int j = 0; j < nDim2; ++j)
                {
                    CBoxData[,] curBoxData = BoxData2D[i, j].m_data;
                    for (int m = 0; m < nDim3; ++m)
                    {
                        for (int n = 0; n < nDim4; ++n)
                        {
                            // A null inner grid or null box leaves slot k at false and zeros, and
                            // k still advances, so later boxes keep their positions.
                            if (null != curBoxData && null != curBoxData[m, n])
                            {
                                bwellfound[k] = curBoxData[m, n].bwellfound;
                                quality[k] = curBoxData[m, n].quality;
                                wellx[k] = curBoxData[m, n].wellx;
                                welly[k] = curBoxData[m, n].welly;
                                bkgndx[k] = curBoxData[m, n].bkgndx;
                                bkgndy[k] = curBoxData[m, n].bkgndy;
                                ave[k] = curBoxData[m, n].ave;
                                median[k] = curBoxData[m, n].median;
                                stderrWell[k] = curBoxData[m, n].stderrWell;
                                aveBg[k] = curBoxData[m, n].aveBg;
                                stderrBg[k] = curBoxData[m, n].stderrBg;
                                min[k] = curBoxData[m, n].min;
                                max[k] = curBoxData[m, n].max;
                            }
                            k++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the nested grid in the same i, j, m, n order used when flattening, creating
        /// every C2DBoxData through the usual constructor-then-Init path. Boxes that were null when
        /// saved come back as CBoxData objects holding false and zeros. On any exception, the error
        /// is traced and null is returned.
        /// </summary>
        public C2DBoxData[,] ReconstructC2D2DBoxData()
        {
            C2DBoxData[,] RC2DBoxData = null;
            try
            {
                RC2DBoxData = new C2DBoxData[nDim1, nDim2];
                ArrayList boxDim = new ArrayList();
                // Every inner grid is built from this one two-entry dimension list of nDim3 and
                // nDim4.
                boxDim.Add(nDim3);
                boxDim.Add(nDim4);
                int k = 0;
                for (int i = 0; i < nDim1; ++i)
                {
                    for (int j = 0; j < nDim2; ++j)
                    {
                        RC2DBoxData[i, j] = new C2DBoxData(boxDim);
                        // Init's status is not checked; if Init fails, m_data is null and the
                        // guard below skips that grid's cells.
                        RC2DBoxData[i, j].Init();
                        CBoxData[,] curBoxData = RC2DBoxData[i, j].m_data;
                        for (int m = 0; m < nDim3; ++m)
                        {
                            for (int n = 0; n < nDim4; ++n)
                            {
                                if (null != curBoxData)
                                {
                                    curBoxData[m, n] = new CBoxData();
                                    curBoxData[m, n].bwellfound = bwellfound[k];
                                    curBoxData[m, n].quality = quality[k];
                                    curBoxData[m, n].wellx = wellx[k];
                                    curBoxData[m, n].welly = welly[k];
                                    curBoxData[m, n].bkgndx = bkgndx[k];
                                    curBoxData[m, n].bkgndy = bkgndy[k];
                                    curBoxData[m, n].ave = ave[k];
                                    curBoxData[m, n].median = median[k];
                                    curBoxData[m, n].stderrWell = stderrWell[k];
                                    curBoxData[m, n].aveBg = aveBg[k];
                                    curBoxData[m, n].stderrBg = stderrBg[k];
                                    curBoxData[m, n].min = min[k];
                                    curBoxData[m, n].max = max[k];
                                }
                                // k advances even when cells are skipped, which keeps the flat
                                // index aligned with the loop position.
                                k++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The failure is written both to a TraceSource named Serialization and to the
                // Trace listeners.
                TraceSource tr_src = new TraceSource("Serialization");
                string strLog = "Error to reconstruct C2D2DBoxData  \nException: " + ex.Message;
                tr_src.TraceInformation(strLog);
                tr_src.Flush();
                Trace.WriteLine(strLog);
                RC2DBoxData = null;
            }
            return RC2DBoxData;
        }

        /// <summary>
        /// Returns null instead of throwing when there is nothing to flatten or flattening fails;
        /// the OnSerializing hook treats null as the signal to write m_data unchanged.
        /// </summary>
        public static C2D2DBoxDataSerialization CreateC2D2DBoxDataSerialization(C2DBoxData[,] BoxData)
        {
            if (null == BoxData)
                return null;
            // A Length of 0 means an outer size is zero, and checking it first keeps the [0, 0]
            // lookups in range; those lookups guard the constructor, which reads its inner sizes
            // from that entry.
            if (BoxData.Length == 0 || null == BoxData[0, 0] || null == BoxData[0, 0].m_data)
                return null;

            C2D2DBoxDataSerialization BoxData2DSer = null;
            try
            {
                BoxData2DSer = new C2D2DBoxDataSerialization(BoxData);
            }
            catch (Exception ex)
            {
                TraceSource tr_src = new TraceSource("Serialization");
                string strLog = "Error to create C2D2DBox Serialization Data  \nException: " + ex.Message;
                tr_src.TraceInformation(strLog);
                tr_src.Flush();
                Trace.WriteLine(strLog);
                BoxData2DSer = null;
            }
            return BoxData2DSer;
        }
    }

    [Serializable]
    public class C2D2DTwoDyeBoxData : FldmData_base
    {
        public C2DTwoDyeBoxData[,] m_data;

        public C2D2DTwoDyeBoxData(ArrayList al)
        {
            InitDim(al);
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Requires four entries and sizes the outer grid from entries 2 and 3; cells stay
                // null until created.
                m_data = new C2DTwoDyeBoxData[(int)m_dim[2], (int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    //--------- 4D types related with box of an assay
    [Serializable]
    public class C4DBoxData : FldmData_base
    {
        public CBoxData[,,,] m_data;

        public C4DBoxData(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // All four m_dim entries size the array; cells are null references until assigned.
                m_data = new CBoxData[(int)m_dim[0], (int)m_dim[1], (int)m_dim[2], (int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    [Serializable]
    public class C4DTwoDyeBoxData : FldmData_base
    {
        public CTwoDyeBoxData[,,,] m_data;

        public C4DTwoDyeBoxData(ArrayList al)
        {
            InitDim(al);
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                m_data = new CTwoDyeBoxData[(int)m_dim[0], (int)m_dim[1], (int)m_dim[2], (int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    //-------- 4d types 
    [Serializable]
    public class C4DBool : FldmData_base
    {
        public bool[,,,] m_data;

        public C4DBool(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Elements start false, as in any new bool array.
                m_data = new bool[(int)m_dim[0], (int)m_dim[1], (int)m_dim[2], (int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    [Serializable]
    public class C4DInt : FldmData_base
    {
        public int[,,,] m_data;

        public C4DInt(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Elements start at 0, as in any new int array.
                m_data = new int[(int)m_dim[0], (int)m_dim[1], (int)m_dim[2], (int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    //------- 3d types
    [Serializable]
    public class C3DDouble : FldmData_base
    {
        public double[,,] m_data;

        public C3DDouble(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Needs four entries, but the three sizes come from entries 0, 1 and 3; entry 2
                // does not affect the shape.
                m_data = new double[(int)m_dim[0], (int)m_dim[1], (int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    [Serializable]
    public class C3DBool : FldmData_base
    {
        public bool[,,] m_data;

        public C3DBool(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Same shape rule as C3DDouble: sizes come from entries 0, 1 and 3.
                m_data = new bool[(int)m_dim[0], (int)m_dim[1], (int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    [Serializable]
    public class C3DByte : FldmData_base
    {
        public byte[,,] m_data;

        public C3DByte(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Same shape rule as C3DDouble: sizes come from entries 0, 1 and 3, and bytes
                // start at 0.
                m_data = new byte[(int)m_dim[0], (int)m_dim[1], (int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    //------- 4d types

    [Serializable]
    public class C4DDouble : FldmData_base
    {
        public double[,,,] m_data;

        public C4DDouble(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                m_data = new double[(int)m_dim[0], (int)m_dim[1], (int)m_dim[2], (int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    [Serializable]
    public class C4DPoint : FldmData_base
    {
        public Point[,,,] m_data;

        public C4DPoint(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Point is a struct, so every element starts as (0, 0) without a loop.
                m_data = new Point[(int)m_dim[0], (int)m_dim[1], (int)m_dim[2], (int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    [Serializable]
    public class CRippedImage
    {
        /// <summary>
        /// Groups an image, its file name and its box results; the class only stores the three
        /// references that the properties expose.
        /// </summary>
        BMImage bmImage;
        string fileName;
        C2DBoxData boxData;
        public CRippedImage()
        {
        }
        //properties
        public BMImage Image
        {
            get { return bmImage; }
            set { bmImage = value; }
        }
        public string FileName
        {
            get { return fileName; }
            set { fileName = value; }
        }
        public C2DBoxData BoxData
        {
            get { return boxData; }
            set { boxData = value; }
        }
    }

    [Serializable]
    public class C1DRippedImage : FldmData_base
    {
        public CRippedImage[] m_data;

        public C1DRippedImage(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Checks for four entries yet sizes the array from entry 0 alone; the elements are
                // null references.
                m_data = new CRippedImage[(int)m_dim[0]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    [Serializable]
    public class C1D2DBool : FldmData_base
    {
        public C2DBool[] m_data;

        public C1D2DBool(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Sized from entry 3 only; each C2DBool element is null until it is created.
                m_data = new C2DBool[(int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }

    }

    [Serializable]
    public class C1DInt : FldmData_base
    {
        public int[] m_data;

        public C1DInt(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 1)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Needs only one dimension entry, unlike the nested containers around it.
                m_data = new int[(int)m_dim[0]];
                for (int x = 0; x < (int)m_dim[0]; x++)
                {
                    m_data[x] = 0;
                }
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }

    }

    [Serializable]
    public class C1D1DInt : FldmData_base
    {
        public C1DInt[] m_data;

        public C1D1DInt(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Sized from entry 3 only; each C1DInt element is null until the caller creates
                // and inits it.
                m_data = new C1DInt[(int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }

    }

    [Serializable]
    public class C1D1DDouble : FldmData_base
    {
        public C1DDouble[] m_data;

        public C1D1DDouble(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                m_data = new C1DDouble[(int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }

    }

    [Serializable]
    public class C1D2DInt : FldmData_base
    {
        public C2DInt[] m_data;

        public C1D2DInt(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                m_data = new C2DInt[(int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }

    }

    [Serializable]
    public class C1DByte : FldmData_base
    {
        public byte[] m_data;

        public C1DByte(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 1)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }
            try
            {
                // Reads the size once and reuses it as the loop bound.
                int nDim = (int)m_dim[0];
                m_data = new byte[nDim];

                for (int x = 0; x < nDim; x++)
                {
                    m_data[x] = 0;
                }
            }
            catch { return (eAnalysisERROR.eER_CANNOTALLOCATER); }

            return (eAnalysisERROR.eER_OK);
        }
    }

    [Serializable]
    public class C1D2DByte : FldmData_base
    {
        public C2DByte[] m_data;

        public C1D2DByte(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return (eAnalysisERROR.eER_NOTINITIALIZED);
            }

            try
            {
                // Sized from entry 3 only; each C2DByte element is null until it is created.
                m_data = new C2DByte[(int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }

    }

    [Serializable]
    public class C1D2DDouble : FldmData_base
    {
        public C2DDouble[] m_data;

        public C1D2DDouble(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }
        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4)
            {
                return eAnalysisERROR.eER_NOTINITIALIZED;
            }

            try
            {
                // Sized from entry 3 only; each C2DDouble element is null until it is created.
                m_data = new C2DDouble[(int)m_dim[3]];
            }
            catch { return eAnalysisERROR.eER_CANNOTALLOCATER; }

            return eAnalysisERROR.eER_OK;
        }
    }

    [Serializable]
    public class ClustersInSingleSNP
    {
        /// <summary>
        /// Plain data holder; arrays start null and numbers start at zero until assigned.
        /// </summary>
        public double[][] m_clusterCenter = null;
        public int[] m_clusterAlleleIdentification = null;
        public int[] m_pointLabels = null; //the label includes noise cluster
        public double m_clusteringConfidence;
        public double[] m_autoCallConfidence = null;
        public int m_numAutoClusters;

        //------------------------ Copy Number---------------------
        public int m_numberOfPointsXX;
        public int m_numberOfPointsXY;
        public int m_numberOfPointsYY;

        public double[] m_majorAxisXX;
        public double[] m_minorAxisXX;

        public double[] m_majorAxisXY;
        public double[] m_minorAxisXY;

        public double[] m_majorAxisYY;
        public double[] m_minorAxisYY;

        public double[] m_predictedCenterXX;
        public double[] m_predictedCenterXY;
        public double[] m_predictedCenterYY;

        public ClustersInSingleSNP()
        {
        }
    }

    [Serializable]
    public class C2DClusterModel : FldmData_base
    {
        public ClustersInSingleSNP[] m_data;

        public C2DClusterModel(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object b) { return null; }

        public override eAnalysisERROR Init()
        {
            try
            {
                // No count check precedes this line, so a missing or unreadable m_dim[0] ends in
                // the catch as eER_CANNOTALLOCATER, never eER_NOTINITIALIZED.
                m_data = new ClustersInSingleSNP[(int)m_dim[0]];
            }
            catch { return (eAnalysisERROR.eER_CANNOTALLOCATER); }

            return (eAnalysisERROR.eER_OK);
        }
    }
}
