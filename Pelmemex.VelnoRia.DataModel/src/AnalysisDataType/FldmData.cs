/*
 * Holds shared sentinel constants, a static BinaryFormatter helper that saves and loads analysis
 * objects in files, and an abstract base with common metadata for a family of array containers of
 * one to four dimensions. The array containers copy a list of sizes into m_dim in their
 * constructors, and each Init then allocates m_data from those sizes, so Init must be called
 * before m_data is used. Init returns DATA_INI_ERROR when the list is too short and OUT_OF_MEMORY
 * when allocation throws. Nested containers take their outer sizes from positions 2 and 3, or only
 * 3 for C1D2DString, and leave each inner container null.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using System.Xml.Serialization;
using Pelmemex.VelnoRia.ErrorHandle;

namespace Pelmemex.VelnoRia.DataModel.AnalysisDataType
{
    //float constant data type values used by data analysis for reference of failed data or absence of use
    public class DataAnalysisConstants
    {
        /// <summary>
        /// Being const, these values are copied into every assembly that compiles against them, so
        /// changing one takes effect elsewhere only after those assemblies are rebuilt.
        /// </summary>
        public const double INVALID_CT_VALUE = 999.0;
        public const double INVALID_N0_VALUE = -1.0;
        public const double INVALID_E_VALUE = -1.0;
    }

    #region -	FldmDataSrialization api for data serialization for analysis data types 	-

    /// <summary>
    /// create a base data type serialize/deserialize api for all data type classes
    /// </summary>
    [Serializable]
    public class FldmDataSrialization
    {
        /// <summary>
        /// Serializes one object graph into strFile with BinaryFormatter; with bAppend the bytes go
        /// after any existing content, otherwise the file is replaced. Only SerializationException
        /// becomes DATA_SERIALIZATION_FAILED; other serializer exceptions propagate to the caller.
        /// </summary>
        public static eAnalysisERROR Write<T>(string strFile, T data, bool bAppend)
        {
            // The stream is opened outside the try, so an exception while opening, such as a bad
            // path or denied access, leaves nothing to close and reaches the caller directly.
            FileStream fs = null;
            // Append mode lets several objects be stored one after another in a single file; they
            // can be read back in order by calling ReadFromStream repeatedly on one open stream.
            if (bAppend)
            {   fs = new FileStream(strFile, FileMode.Append);
            }
            else
            {   fs = new FileStream(strFile, FileMode.Create);
            }
            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                bf.Serialize(fs, data);
            }
            catch (SerializationException ex)
            {
                // The message goes only to console output; the caller sees just the error code.
                Console.WriteLine("Failed to serialize. Reason: " + ex.Message);
                return eAnalysisERROR.DATA_SERIALIZATION_FAILED;
            }
            finally
            {
                // Runs on success and on every exception, so the file handle is released before
                // the result or the exception leaves the method.
                fs.Close();
            }
            return eAnalysisERROR.NONE;
        }

        /// <summary>
        /// Deserializes the next object from the caller's already open stream and leaves that
        /// stream open, so the caller owns it and must close it. data is assigned only on success,
        /// so on DATA_DESERIALIZATION_FAILED it keeps the value passed in. A result of the wrong
        /// type raises InvalidCastException, which is not caught here.
        /// </summary>
        public static eAnalysisERROR ReadFromStream<T>(FileStream fs, ref T data)
        {
            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                // The binder is asked to map each stored type name to the type used while reading;
                // Write sets no binder, so writing records the types as they are.
                bf.Binder = new ChipRunSerializationBinder();
                data = (T)bf.Deserialize(fs);
            }
            catch (SerializationException ex)
            {
                Console.WriteLine("Failed to deserialize. Reason: " + ex.Message);
                return eAnalysisERROR.DATA_DESERIALIZATION_FAILED;
            }
            return eAnalysisERROR.NONE;
        }

        /// <summary>
        /// Opens strFile read-only, deserializes a single object through the same binder as
        /// ReadFromStream and closes the file. A missing file yields FILE_NOT_FOUND; other open
        /// failures, such as a missing directory or denied access, propagate. Any objects appended
        /// after the first one are not read.
        /// </summary>
        public static eAnalysisERROR Read<T>(string strFile, ref T data)
        {
            FileStream fs = null;
            try
            {
                // FileMode.Open never creates the file, which is what makes the FILE_NOT_FOUND
                // result possible.
                fs = new FileStream(strFile, FileMode.Open, FileAccess.Read);
            }
            catch (FileNotFoundException)
            {
                // Returns before the second try, so no stream exists and data is untouched.
                return eAnalysisERROR.FILE_NOT_FOUND;
            }

            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new ChipRunSerializationBinder();
                // Example: a file written by Write with a C2DInt can be loaded with T as C2DInt or
                // as FldmData_base, since the cast only needs the stored object to be a T or
                // derived from it.
                data = (T)bf.Deserialize(fs);
            }
            catch (SerializationException ex)
            {
                Console.WriteLine("Failed to deserialize. Reason: " + ex.Message);
                return eAnalysisERROR.DATA_DESERIALIZATION_FAILED;
            }
            finally
            {
                // Closes the file on success, on a caught failure and on any uncaught exception
                // such as a failed cast.
                fs.Close();
            }
            return eAnalysisERROR.NONE;
        }
    }

    #endregion

    #region -	Common base data type	-

    //=====================================================================
    /// <summary>
    /// Base data type class
    /// </summary>
    [Serializable]
    public abstract  class FldmData_base
    {
        /// <summary>
        /// BinaryFormatter stores these protected fields by name, so renaming or retyping one
        /// changes how files saved earlier are read back.
        /// </summary>
        protected ArrayList m_alReserved;
        protected string m_strMeasureName;		// the measure name of the data		
        /// <summary>
        /// Sizes held as boxed values; every Init here unboxes them with (Int32), so each entry
        /// must be a boxed int. The list's length decides how many sizes Init can use.
        /// </summary>
        protected ArrayList m_dim;				// allowing multi-dimentional data
        /// <summary>
        /// Stored and exposed only; no Init here reads it to pick the element type.
        /// </summary>
        protected eAnalysisDataType m_eValueType;			// indicate the value type such as double or integer, or time.
        protected string m_strCategory;			// to categorize a data for easy search  
        protected string m_strDisplay;
        protected string m_strDataSource;
        protected string m_strAlgorithmAttribute;
        protected string m_strAlgorithmVersion;

        /// <summary>
        /// Each override allocates m_data from m_dim and reports the outcome as an eAnalysisERROR
        /// instead of throwing, except when m_dim is null, because its Count is read outside the
        /// try.
        /// </summary>
        public abstract eAnalysisERROR Init();

        public string MeasureName
        {   get { return m_strMeasureName; }
            set { m_strMeasureName = value; }
        }

        /// <summary>
        /// The setter keeps the caller's list reference without copying, unlike InitDim, so later
        /// changes to that list show through; Init uses whatever list is set when it runs.
        /// </summary>
        public ArrayList Dim
        {   get { return m_dim; }
            set { m_dim = value; }
        }

        public eAnalysisDataType ValueType
        {   get { return m_eValueType; }
            set { m_eValueType = value; }
        }

        public string Category
        {   get { return m_strCategory; }
            set { m_strCategory = value; }
        }

        public string Display
        {   get { return m_strDisplay; }
            set { m_strDisplay = value; }
        }

        public string DataSource
        {   get { return m_strDataSource; }
            set { m_strDataSource = value; }
        }

        /// <summary>
        /// Backed by m_strAlgorithmAttribute; serialized data keeps the field name, not this
        /// property name.
        /// </summary>
        public string AlgorithmName
        {   get { return m_strAlgorithmAttribute; }
            set { m_strAlgorithmAttribute = value; }
        }

        public string AlgorithmVersion
        {   get { return m_strAlgorithmVersion; }
            set { m_strAlgorithmVersion = value; }
        }

        public virtual object DeepCopy(object aData)
        {
            return null;
        }

        /// <summary>
        /// Copies each element of al into a fresh list, so later changes to the caller's list do
        /// not affect m_dim. A null al throws NullReferenceException; an empty al leaves m_dim
        /// empty, and every array Init then returns DATA_INI_ERROR.
        /// </summary>
        public void InitDim(ArrayList al)
        {
            m_dim = new ArrayList();
            for (int i = 0; i < al.Count; i++)
            {
                m_dim.Add(al[i]);
            }
        }

        /// <summary>
        /// Protected so only subclasses create instances; it sets nothing, leaving m_dim null until
        /// InitDim runs.
        /// </summary>
        protected FldmData_base()
        {
        }
    }
    #endregion

    #region -	Scalar data type	-
    //=====================================================================
    //FldmDouble
    /// <summary>
    /// class FldmDouble
    /// </summary>
    [Serializable]
    public class FldmDouble : FldmData_base
    {
        public double m_data;

        /// <summary>
        /// The size list is accepted but not stored, so m_dim stays null; Init here never reads it.
        /// </summary>
        public FldmDouble(ArrayList al)
        {
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }


        /// <summary>
        /// Always succeeds; it only resets the single value to zero.
        /// </summary>
        public override eAnalysisERROR Init()
        {
            m_data = 0.0;
            return eAnalysisERROR.NONE;
        }

    }
    #endregion

    #region -	1d data type	-
    //=====================================================================
    //C1DData
    /// <summary>
    /// class C1DData
    /// </summary>
    [Serializable]
    public class C1DData<T> : FldmData_base
    {
        public T[] m_data;

        public C1DData(ArrayList a1)
        {
            InitDim(a1);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            // One size is enough and any further entries are ignored; example: m_dim {5} gives
            // m_data of length 5 holding default T values.
            if (m_dim.Count < 1) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                // (Int32) unboxes, so a boxed long or double in m_dim throws InvalidCastException,
                // and a negative size throws OverflowException; both land in the catch below.
                m_data = new T[(Int32)m_dim[0]];
            }
            catch
            {
                // The bare catch maps every exception in the try, not only OutOfMemoryException,
                // to OUT_OF_MEMORY, so bad size entries also give this code; m_data keeps its
                // previous value.
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }

    }
    #endregion

    #region -	current data type	-
    //=====================================================================
    /// <summary>
    /// C2DData
    /// </summary>
    [Serializable]
    public class C2DData<T> : FldmData_base
    {
        public T[,] m_data;

        public C2DData(ArrayList a1)
        {
            InitDim(a1);
        }
        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 2) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                // Positions 0 and 1 become the two ranks; example: m_dim {3, 4} gives a 3 by 4
                // array of 12 default T values, indexed m_data[0..2, 0..3].
                m_data = new T[(Int32)m_dim[0], (Int32)m_dim[1]];
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	2d of current data type	-
    //=====================================================================
    /// <summary>
    /// C2D2DData
    /// </summary>
    [Serializable]
    public class C2D2DData<T> : FldmData_base
    {
        public C2DData<T>[,] m_data;

        public C2D2DData(ArrayList a1)
        {
            InitDim(a1);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            // Four sizes are required although this class reads only positions 2 and 3.
            if (m_dim.Count < 4) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                // Only the outer grid is allocated; example: m_dim {8, 12, 2, 3} gives a 2 by 3
                // grid of six null C2DData<T> references, each of which must be created and
                // initialised before use.
                m_data = new C2DData<T>[(Int32)m_dim[2], (Int32)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	3d data type	-
    //=====================================================================
    /// <summary>
    /// class C3DData
    /// </summary>
    [Serializable]
    public class C3DData<T> : FldmData_base
    {
        public T[,,] m_data;

        public C3DData(ArrayList a1)
        {
            InitDim(a1);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 3) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                // Example: m_dim {2, 3, 4} gives 24 elements; a fourth entry, if present, is
                // ignored.
                m_data = new T[(Int32)m_dim[0], (Int32)m_dim[1], (Int32)m_dim[2]];
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	4d data type	-
    //=====================================================================
    /// <summary>
    /// class C4DData
    /// </summary>
    [Serializable]
    public class C4DData<T> : FldmData_base
    {
        public T[,,,] m_data;

        public C4DData(ArrayList a1)
        {
            InitDim(a1);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                // The four sizes multiply into the element count, so {2, 3, 4, 5} gives 120
                // elements; a product too large to allocate is reported as OUT_OF_MEMORY.
                m_data = new T[(Int32)m_dim[0], (Int32)m_dim[1], (Int32)m_dim[2], (Int32)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	1d bool data type	-
    //=====================================================================
    /// <summary>
    /// class C1DBool
    /// </summary>
    [Serializable]
    public class C1DBool : FldmData_base
    {
        public bool[] m_data;

        public C1DBool(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 1) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                // The size is unboxed once and reused as the loop bound.
                Int32 iCount = (Int32)m_dim[0];
                m_data = new bool[iCount];
                for (Int32 i = 0; i < iCount; i++)
                {
                    // Sets each flag to false, which a new bool array already holds, so after Init
                    // every entry reads false.
                    m_data[i] = false;
                }
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	2d bool data type	-
    //=====================================================================
    /// <summary>
    /// class C2DBool
    /// </summary>
    [Serializable]
    public class C2DBool : FldmData_base
    {
        public bool[,] m_data;

        public C2DBool(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 2) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                m_data = new bool[(Int32)m_dim[0], (Int32)m_dim[1]];
                // The loop bounds unbox m_dim on each test and so follow the same sizes used to
                // allocate; every cell ends false, as in C1DBool.
                for (Int32 i = 0; i < (Int32)m_dim[0]; i++)
                {
                    for (Int32 j = 0; j < (Int32)m_dim[1]; j++)
                    {
                        m_data[i, j] = false;
                    }
                }
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	1d string data type	-
    //=====================================================================
    /// <summary>
    /// class C1DString
    /// </summary>
    [Serializable]
    public class C1DString : FldmData_base
    {
        public string[] m_data;
        
        public C1DString(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 1) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                m_data = new string[(Int32)m_dim[0]];
                for (Int32 i = 0; i < (Int32)m_dim[0]; i++)
                {
                    // Each slot gets string.Empty, not the default null, so entries can be read
                    // without a null check right after Init.
                    m_data[i] = string.Empty;
                }
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	2d string data type	-
    //=====================================================================
    /// <summary>
    /// class C2DString
    /// </summary>
    [Serializable]
    public class C2DString : FldmData_base
    {
        public string[,] m_data;

        public C2DString(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 2) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                m_data = new string[(Int32)m_dim[0], (Int32)m_dim[1]];
                for (Int32 i = 0; i < (Int32)m_dim[0]; i++)
                {
                    for (Int32 j = 0; j < (Int32)m_dim[1]; j++)
                    {
                        // Each cell becomes string.Empty, so a freshly initialised grid has no
                        // null entries.
                        m_data[i, j] = string.Empty;
                    }
                }
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	1d of 2d string data type	-
    //=====================================================================
    /// <summary>
    /// class C1D2DString
    /// </summary>
    [Serializable]
    public class C1D2DString : FldmData_base
    {
        // Num of Tests, Num of Replicate
        public C2DString[] m_data;

        public C1D2DString(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            // Requires four sizes but reads only position 3, which sets the length; example: m_dim
            // {1, 1, 1, 7} gives seven slots.
            if (m_dim.Count < 4) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                m_data = new C2DString[(Int32)m_dim[3]];
                for (Int32 k = 0; k < (Int32)m_dim[3]; k++)
                {
                    // Each slot stays null, the array default, so every C2DString must be created
                    // and initialised before use.
                    m_data[k] = null;
                }
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	2d of 2d string data type	-
    //=====================================================================
    /// <summary>
    /// class C2D2DString
    /// </summary>
    [Serializable]
    public class C2D2DString : FldmData_base
    {
        // Num of Plate, Num of Wells
        public C2DString[,] m_data;

        public C2D2DString(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                // Positions 2 and 3 shape the outer grid; positions 0 and 1 are not read here.
                m_data = new C2DString[(Int32)m_dim[2], (Int32)m_dim[3]];
                for (Int32 i = 0; i < (Int32)m_dim[2]; i++)
                {
                    for (Int32 j = 0; j < (Int32)m_dim[3]; j++)
                    {
                        // Entries are left null, unlike the cells of C2DString, so the inner grids
                        // are created separately.
                        m_data[i, j] = null;
                    }
                }
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	2d of 2d bool data type	-
    //=====================================================================
    /// <summary>
    /// Class C2D2DBool
    /// </summary>
    [Serializable]
    public class C2D2DBool : FldmData_base
    {
        // Num of Plate, Num of Wells
        public C2DBool[,] m_data;

        public C2D2DBool(ArrayList al)
		{
            InitDim(al);
		}

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                // Same pattern as C2D2DString: a grid sized by positions 2 and 3 whose C2DBool
                // entries start null.
                m_data = new C2DBool[(Int32)m_dim[2], (Int32)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	2d int data type	-
    //=====================================================================
    /// <summary>
    /// class C2DInt
    /// </summary>
    [Serializable]
    public class C2DInt : FldmData_base
    {
        public int[,] m_data;

        public C2DInt(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 2) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                // Example: m_dim {2, 2} gives four cells, each set to 0.
                m_data = new int[(Int32)m_dim[0], (Int32)m_dim[1]];
                for (Int32 i = 0; i < (Int32)m_dim[0]; i++)
                {
                    for (Int32 j = 0; j < (Int32)m_dim[1]; j++)
                    {
                        m_data[i, j] = 0;
                    }
                }
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	2d of 2d int data type	-
    //=====================================================================
    /// <summary>
    /// class C2D2DInt
    /// </summary>
    [Serializable]
    public class C2D2DInt : FldmData_base
    {
        // Num of Plate, Num of Wells
        public C2DInt[,] m_data;

        public C2D2DInt(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                // Allocates only the outer C2DInt grid from positions 2 and 3; each entry is null
                // until filled.
                m_data = new C2DInt[(Int32)m_dim[2], (Int32)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	2d ushort data type	-
    //=====================================================================
    /// <summary>
    /// class C2DUshort
    /// </summary>
    [Serializable]
    public class C2DUshort : FldmData_base
    {
        public ushort[,] m_data;

        public C2DUshort(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 2) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                // No fill loop here; a new ushort array already holds 0 in every cell.
                m_data = new ushort[(Int32)m_dim[0], (Int32)m_dim[1]];
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	2d byte (costum color pallete) data type	-
    //=====================================================================
    /// <summary>
    /// class C2DByte
    /// </summary>
    [Serializable]
    public class C2DByte : FldmData_base
    {
        public byte[,] m_data;

        public C2DByte(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 2) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                m_data = new byte[(Int32)m_dim[0], (Int32)m_dim[1]];
                for (Int32 i = 0; i < (Int32)m_dim[0]; i++)
                {
                    for (Int32 j = 0; j < (Int32)m_dim[1]; j++)
                    {
                        // Every cell is set to 0, the same value a new byte array already holds.
                        m_data[i, j] = 0;
                    }
                }

            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	2d of 2d ushort data type	-
    //=====================================================================
    /// <summary>
    /// class C2D2DUshort
    /// </summary>
    [Serializable]
    public class C2D2DUshort : FldmData_base
    {
        // Num of Plate, Num of Wells
        public C2DUshort[,] m_data;

        public C2D2DUshort(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 4) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                // Outer grid from positions 2 and 3; each C2DUshort slot starts null.
                m_data = new C2DUshort[(Int32)m_dim[2], (Int32)m_dim[3]];
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

    #region -	1d double data type	-
    //=====================================================================
    /// <summary>
    /// class C1DDouble
    /// </summary>
    [Serializable]
    public class C1DDouble : FldmData_base
    {
        public double[] m_data;

        public C1DDouble(ArrayList al)
        {
            InitDim(al);
        }

        public override object DeepCopy(object aData)
        {
            return null;
        }

        public override eAnalysisERROR Init()
        {
            if (m_dim.Count < 1) { return eAnalysisERROR.DATA_INI_ERROR; }
            try
            {
                m_data = new double[(Int32)m_dim[0]];
                for (Int32 i = 0; i < (Int32)m_dim[0]; i++)
                {
                    // Example: m_dim {4} gives four entries, each 0.0.
                    m_data[i] = 0.0;
                }
            }
            catch
            {
                return eAnalysisERROR.OUT_OF_MEMORY;
            }
            return eAnalysisERROR.NONE;
        }
    }
    #endregion

}
