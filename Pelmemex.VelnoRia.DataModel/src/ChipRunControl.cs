/*
 * Holds one current ChipRun and exposes its settings through pass-through properties, alongside
 * controller-level flags (saved, busy, caching, single probe type, barcode-as-name) and a
 * non-serialized template run. CreateChipRun, called by the constructor, supplies a fresh run with
 * an empty image list. LoadSerialization replaces the run from a file, and WriteSerialization
 * saves it and records whether the save worked. Insert appends images while holding a lock on the
 * run's image list. GetSingleton hands out one shared instance and ReleaseSingleton drops it, so
 * every GetSingleton caller works on the same current run until release.
 */
using System;
using Pelmemex.VelnoRia.DataModel;
using Pelmemex.VelnoRia.DataModel.Images;
using System.Collections;

namespace Pelmemex.VelnoRia.DataModel
{
    
    [Serializable]
    public class ChipRunControl
    {
        #region private data member
        /// <summary>
        /// The run that every pass-through property reads and writes. The properties dereference it
        /// without a null check, so they throw after a LoadSerialization that returned false, until
        /// CreateChipRun or a successful load sets it again.
        /// </summary>
        protected ChipRun        m_ObjCurrentChipRun;

        /// <summary>
        /// Set only by CreateChipRun, which sets it false, and by WriteSerialization, which stores
        /// the result of the save.
        /// </summary>
        protected bool           m_bIsCurrentChipRunSaved;
        protected string         m_StrError;

        private bool m_bNeedToDoCaching;


        /// <summary>
        /// Excluded from binary serialization, so a deserialized controller has no template until
        /// one is assigned.
        /// </summary>
        [NonSerialized]
        private ChipRun m_ChipRunTemplate;

        #endregion

        #region private methods for class ChipRunControl
        /// <summary>
        /// Starts with a new empty run rather than null, so the pass-through properties work right
        /// after construction.
        /// </summary>
        public ChipRunControl()
        {

            CreateChipRun();

        }

        #endregion

        #region public methods for class ChipRunControl


        public bool IsCurrentChipRunSaved
        {
            get
            {
                return m_bIsCurrentChipRunSaved;
            }
        }

        public string ErrorString
        {
            get
            {
                return m_StrError;
            }
        }

        public Pelmemex.VelnoRia.DataModel.Images.CameraBase CCDCamera
        {
            get
            {
                return m_ObjCurrentChipRun.CCDCamera;
            }
            set
            {
                m_ObjCurrentChipRun.CCDCamera = value;
            }
        }
        public ChipDefinition chipDefinition
        {
            get
            {
                return m_ObjCurrentChipRun.chipDefinition;
            }
            set
            {
                m_ObjCurrentChipRun.chipDefinition = value;
            }
        }
        

        public DateTime StartTime
        {
            get
            {
                return m_ObjCurrentChipRun.StartTime;
            }
            set
            {
                m_ObjCurrentChipRun.StartTime = value;
            }
        }
        public DateTime EndTime
        {
            get
            {
                return m_ObjCurrentChipRun.EndTime;
            }
            set
            {
                m_ObjCurrentChipRun.EndTime = value;
            }
        }

        public Dye PassiveReferenceDye
        {
            get
            {
                return m_ObjCurrentChipRun.PassiveReferenceDye;
            }
            set
            {
                m_ObjCurrentChipRun.PassiveReferenceDye = value;
            }
        }
        public ProbeType[] probeTypeArray
        {
            get
            {
                return m_ObjCurrentChipRun.probeTypeArray;
            }
            set
            {
                m_ObjCurrentChipRun.probeTypeArray = value;
            }
        }
        public string SystemID
        {
            get
            {
                return m_ObjCurrentChipRun.SystemID;
            }
            set
            {
                m_ObjCurrentChipRun.SystemID = value;
            }   
        }
        public string ThermoCyclerID
        {
            get
            {
                return m_ObjCurrentChipRun.ThermoCyclerID;
            }
            set
            {
                m_ObjCurrentChipRun.ThermoCyclerID = value;
            }
        }
        /// <summary>
        /// Reads the run's own counter, which Insert increments alongside adding to the list; it
        /// does not read the list's Count.
        /// </summary>
        public int NumOfImageData
        {
            get
            {
                return m_ObjCurrentChipRun.iNumOfImageData;
            }
        }

        public string Barcode
        {
            get
            {
                return m_ObjCurrentChipRun.Barcode;
            }
            set
            {
                m_ObjCurrentChipRun.Barcode = value;
            }
        }

        public string Name
        {
            get
            {
                return m_ObjCurrentChipRun.Name;
            }
            set
            {
                m_ObjCurrentChipRun.Name = value;
            }
        }
        public string Description
        {
            get
            {
                return m_ObjCurrentChipRun.Description;
            }
            set
            {
                m_ObjCurrentChipRun.Description = value;
            }
        }

        
        public VelnoRiaApplications ApplicationType
        {
            get
            {
                return m_ObjCurrentChipRun.ApplicationType;
            }
            set
            {
                m_ObjCurrentChipRun.ApplicationType = value;
            }

        }

        /// <summary>
        /// Unlike the properties, this guards against a null current run and answers false.
        /// </summary>
        public bool IsApplicationTypeAllowed(VelnoRiaApplications ApplicationType)
        {
            return (m_ObjCurrentChipRun != null) && m_ObjCurrentChipRun.IsApplicationTypeAllowed(ApplicationType);
        }

        /// <summary>
        /// Returns false when there is no current run; otherwise the result comes from the run's
        /// own initialisation.
        /// </summary>
        public bool InitChipRunApplicationType()
        {
            bool bRet = true;
            if (m_ObjCurrentChipRun == null)
            {
                return (false);
            }
            // Captured before the run's initialisation, so the code knows whether the caller had
            // already picked a type.
            bool bAppTypeSelected = VelnoRiaApplications.None != m_ObjCurrentChipRun.ApplicationType;
            bRet = m_ObjCurrentChipRun.InitChipRunApplicationType();
            // SingleProbeType is derived from the type the run chose only when no type was
            // selected beforehand; an already selected type leaves the flag as it was. For
            // example, if a run at None has a type picked during initialisation and
            // ApplicationTypeAllowSingleColor accepts that type, the flag becomes true.
            if (!bAppTypeSelected)
            {
                if (ChipRun.ApplicationTypeAllowSingleColor(m_ObjCurrentChipRun.ApplicationType))
                {
                    m_bSingleProbeType = true;
                }
                else
                {
                    m_bSingleProbeType = false;
                }
            }
            return bRet;
        }



        public Pelmemex.VelnoRia.DataModel.Protocol.Templates.ProtocolModelTemplate ModelProtocol
        {
            get
            {
                return this.m_ObjCurrentChipRun.ModelProtocol;
            }
            set
            {
                m_ObjCurrentChipRun.ModelProtocol = value;
            }
        }

        public bool NeedToDoCaching
        {
            get
            {
                return m_bNeedToDoCaching;
            }
            set
            {
                m_bNeedToDoCaching = value;
            }
        }

        private String m_ProjectPath = "";
        public String ProjectPath
        {
            get
            {
                return m_ProjectPath;
            }
            set
            {
                m_ProjectPath = value;
            }
        }
        /// <summary>
        /// Defaults to true until InitChipRunApplicationType or the SingleProbeType setter changes
        /// it.
        /// </summary>
        private bool m_bSingleProbeType = true;

        #region public methods for CreationChiprun, store and load chiprun data related


        /// <summary>
        /// Replaces the current run outright, dropping any images it held, and marks it unsaved;
        /// always returns true.
        /// </summary>
        public bool CreateChipRun()
        {
            m_ObjCurrentChipRun = new ChipRun();
            // Insert locks on this list and appends to it, so the list must exist before any image
            // is inserted.
            m_ObjCurrentChipRun.ImageDataArrayList = new ArrayList();
            m_bIsCurrentChipRunSaved = false;
            return (true);
        }

        public ChipRun GetCurrentChipRun()
        {
             return (m_ObjCurrentChipRun);
        }


        public bool WriteSerialization(string strFileName)
        {
            // A failed save clears the saved flag even if an earlier save had succeeded.
            bool bSuccess = ChipRun.SaveAs(m_ObjCurrentChipRun,strFileName);
            m_bIsCurrentChipRunSaved  = bSuccess;
            return (bSuccess);
        }
        public bool LoadSerialization(string strFileName )
        {
            // On failure the current run becomes null and the previous run is lost.
            m_ObjCurrentChipRun = ChipRun.Open(strFileName, true);
            return (m_ObjCurrentChipRun != null);
        }

        public bool Insert(Pelmemex.VelnoRia.DataModel.Images.BMImage bmImage)
        {
            // Locking the list keeps the append and the counter increment together when images
            // arrive from several threads.
            lock (m_ObjCurrentChipRun.ImageDataArrayList)
            {
               m_ObjCurrentChipRun.ImageDataArrayList.Add(bmImage);
               m_ObjCurrentChipRun.iNumOfImageData++;
            }

            return (true);

        }


        #endregion


        private bool m_bBusy;
        public bool Busy
        {
            get
            {
                return (m_bBusy);
            }
            set
            {
                m_bBusy = value;
            }
        }

        #endregion
        
        private bool m_bUseBarcodeAsExperimentName = true;

        public bool SingleProbeType
        {
            get
            {
                return m_bSingleProbeType;
            }
            set
            {
                m_bSingleProbeType = value;
            }
        }

        public bool UseBarcodeAsExperimentName
        {
            get { return m_bUseBarcodeAsExperimentName; }
            set { m_bUseBarcodeAsExperimentName = value; }
        }

        #region Singleton object

        /// <summary>
        /// Typed as object and cast on return. It is null until the first GetSingleton call, and
        /// again after ReleaseSingleton.
        /// </summary>
        private static object instance = null;
        
        private static object syncLock = new Object();


        public static ChipRunControl GetSingleton()
        {
            // The first check avoids taking the lock once the instance exists. The second check,
            // inside the lock, stops two threads that both saw null from each building a
            // controller.
            if (instance == null)
                lock (syncLock)
                {
                    if (instance == null)
                        instance = new ChipRunControl();
                }
            return (ChipRunControl) instance;
        }

        /// <summary>
        /// The next GetSingleton builds a new controller with a fresh empty run; callers still
        /// holding the old reference keep using it.
        /// </summary>
        public static void ReleaseSingleton()
        {
            lock (syncLock)
            {
                instance = null;
            }
        }

        #endregion



        public ChipRun ChipRunTemplate
        {
            get { return m_ChipRunTemplate; }
            set { m_ChipRunTemplate = value; }
        }
    }
}
