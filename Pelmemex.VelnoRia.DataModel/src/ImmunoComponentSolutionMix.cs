/*
 * Holds one editable immunoassay reagent mix: a name, a comment, a GUID, a component type and a
 * collection of component solutions, exposed as properties that raise PropertyChanged on every set
 * so bound controls refresh. Data-binding grids drive it through IEditableObject: BeginEdit
 * snapshots the current values, CancelEdit writes them back through the same setters (so listeners
 * see the rollback), and EndEdit just closes the edit. New mixes get a fresh GUID, while the copy
 * constructor clones each solution but keeps the source GUID. GetTypeName reports "Blank" for a
 * mix with no solutions and otherwise the name of its component type.
 */
using System;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable()]
    public class ImmunoComponentSolutionMix : Reagent, IEditableObject, INotifyPropertyChanged
    {
        #region Global variables
        #region Private variables
        ImmunoComponentSolutionCollection m_componentSolutions;
        ImmunoComponentSolutionCollection m_oldComponentSolutions;
        string m_szOldName;
        string m_szOldComment;
        string m_szProbeTypeName;
        bool m_bEditing;
        string m_szGuid;
        string m_szOldGuid;
        eImmunoComponentType m_ComponentType;
        eImmunoComponentType m_OldComponentType;
        string m_szComment = string.Empty;
        #endregion
        #endregion
        /// <summary>
        /// A new mix starts with an empty solution collection, the Blank type and its own GUID.
        /// </summary>
        public ImmunoComponentSolutionMix()
        {
            m_componentSolutions = new ImmunoComponentSolutionCollection();
            m_ComponentType = eImmunoComponentType.Blank;

            // Create a new unique guid for a new solution mix
            Guid = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Copies a mix for separate editing: every solution is rebuilt with its own copy
        /// constructor, so the two mixes hold different solution objects, but the GUID is copied as
        /// well, so both report the same identity. A null rhs.Name makes string.Copy throw
        /// ArgumentNullException; a null or empty comment becomes an empty string.
        /// </summary>
        public ImmunoComponentSolutionMix(ImmunoComponentSolutionMix rhs)
        {
            Name = string.Copy(rhs.Name);
            if (!string.IsNullOrEmpty(rhs.Comment))
                Comment = string.Copy(rhs.Comment);
            else
                Comment = string.Empty;

            Solutions = new ImmunoComponentSolutionCollection();
            foreach (object e in rhs.Solutions)
            {
                ImmunoComponentSolution solution = new ImmunoComponentSolution((ImmunoComponentSolution)e);
                Solutions.Add(solution);
            }

            // A copy must carry an existing GUID; a source with a null or empty GUID makes
            // construction fail with ArgumentException.
            if (string.IsNullOrEmpty(rhs.Guid))
                throw new ArgumentException("Rhs Guid is null");

            Guid = string.Copy(rhs.Guid);
            m_ComponentType = rhs.ImmunoSolutionMixType;
        }

        #region Public methods and properties
        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Stores the probe type name only when it is non-empty and returns whether it was stored;
        /// an empty or null name leaves the previous value in place.
        /// </summary>
        public override bool SetTypeByName(string typeName)
        {
            if (!string.IsNullOrEmpty(typeName))
            {
                m_szProbeTypeName = typeName;
                return true;
            }
            return false;
        }

        public override string GetProbeTypeName()
        {
            return m_szProbeTypeName;
        }

        /// <summary>
        /// Example: a mix whose type is set but whose collection is empty or null still reports
        /// "Blank", because the solution count is checked before the type is read.
        /// </summary>
        public override string GetTypeName()
        {
            if (m_componentSolutions == null || m_componentSolutions.Count <= 0)
                return "Blank";
            return ImmunoSolutionMixType.ToString();
        }

        public string Guid
        {
            get { return m_szGuid; }
            set { m_szGuid = value; FirePropertyChangedNotification("Guid"); }
        }

        public string SolutionMixName
        {
            get { return Name; }
            set { Name = value; FirePropertyChangedNotification("SolutionMixName"); }
        }

        public string Comment
        {
            get { return m_szComment; }
            set { m_szComment = value; FirePropertyChangedNotification("Comment"); }
        }

        public ImmunoComponentSolutionCollection Solutions
        {
            get { return m_componentSolutions; }
            set { m_componentSolutions = value; FirePropertyChangedNotification("Solutions"); }
        }

        public eImmunoComponentType ImmunoSolutionMixType
        {
            get { return m_ComponentType; }
            set { m_ComponentType = value; FirePropertyChangedNotification("ImmunoSolutionMixType"); }
        }

        /// <summary>
        /// Repeated BeginEdit calls while an edit is open keep the first snapshot, so CancelEdit
        /// always returns to the state before the edit began.
        /// </summary>
        public void BeginEdit()
        {
            if (m_bEditing == false)
            {
                // Only the reference to the solution collection is saved, so CancelEdit restores a
                // replaced collection but not additions or removals made inside the same
                // collection object.
                m_oldComponentSolutions = Solutions;
                m_szOldName = SolutionMixName;
                m_szOldComment = Comment;
                m_OldComponentType = ImmunoSolutionMixType;
            }
            m_bEditing = true;
        }

        /// <summary>
        /// Without an open edit this only clears the flag; nothing is restored.
        /// </summary>
        public void CancelEdit()
        {
            if (m_bEditing == true)
            {
                Solutions = m_oldComponentSolutions;
                SolutionMixName = m_szOldName;
                Comment = m_szOldComment;
                ImmunoSolutionMixType = m_OldComponentType;
            }
            m_bEditing = false;
        }

        /// <summary>
        /// Keeps the current values and drops the snapshot's role; the saved fields are simply
        /// overwritten by the next BeginEdit.
        /// </summary>
        public void EndEdit()
        {
            m_bEditing = false;
        }

        /// <summary>
        /// The event's backing field is left out of serialization, so a deserialized mix starts
        /// with no subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private void FirePropertyChangedNotification(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }

        /// <summary>
        /// Each reset goes through its property setter, so listeners get a change notification for
        /// the name, comment, solutions and type; the GUID is kept.
        /// </summary>
        public void Clear()
        {
            SolutionMixName = string.Empty;
            Comment = string.Empty;
            Solutions = new ImmunoComponentSolutionCollection();
            ImmunoSolutionMixType = eImmunoComponentType.Blank;
        }
        #endregion
    }
}
