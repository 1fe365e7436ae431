/*
 * Pairs a primary and a secondary immunoassay solution mix under one name, comment and GUID, as a
 * bindable element for data grids. Every property setter raises PropertyChanged with the
 * property's name, so grid cells stay in step with edits. BeginEdit, CancelEdit and EndEdit follow
 * the same snapshot-and-restore pattern as the solution mix: the first BeginEdit records the
 * current mixes, name and comment, and CancelEdit writes them back through the setters, raising
 * change notifications as it goes. The pair stores references to its mix objects, so edits made
 * inside a mix are seen by every pair that refers to it.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;  

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable()]
    public class ImmunoPrimarySecondaryPair : Element, IEditableObject, INotifyPropertyChanged
    {
        #region Global variables
        #region Private variables
        ImmunoComponentSolutionMix m_PrimarySolutionMix;
        ImmunoComponentSolutionMix m_oldPrimarySolutionMix;
        ImmunoComponentSolutionMix m_SecondarySolutionMix;
        ImmunoComponentSolutionMix m_oldSecondarySolutionMix;
        bool m_bEditing;
        string m_szOldName;
        string m_szComment;
        string m_szOldComment;
        string m_szGuid;
        string m_szOldGuid;
        #endregion
        #endregion
        /// <summary>
        /// A new pair starts with two fresh, blank mixes, each with its own GUID, plus a GUID of
        /// its own.
        /// </summary>
        public ImmunoPrimarySecondaryPair()
        {
            m_PrimarySolutionMix = new ImmunoComponentSolutionMix();
            m_SecondarySolutionMix = new ImmunoComponentSolutionMix();

            // Create a new unique guid for a new pair
            Guid = System.Guid.NewGuid().ToString();
        }

        #region Public methods and properties
        public string Guid
        {
            get { return m_szGuid; }
            set { m_szGuid = value; FirePropertyChangedNotification("Guid"); }
        }
        public string PrimarySecondaryPairName
        {
            get { return Name; }
            set { Name = value; FirePropertyChangedNotification("PrimarySecondaryPairName"); }
        }

        public string Comment
        {
            get { return m_szComment; }
            set { m_szComment = value; FirePropertyChangedNotification("Comment"); }
        }

        public ImmunoComponentSolutionMix Primary
        {
            get { return m_PrimarySolutionMix; }
            set { m_PrimarySolutionMix = value; FirePropertyChangedNotification("Primary"); }
        }
        public ImmunoComponentSolutionMix Secondary
        {
            get { return m_SecondarySolutionMix; }
            set { m_SecondarySolutionMix = value; FirePropertyChangedNotification("Secondary"); }
        }
        /// <summary>
        /// The open-edit check keeps the first snapshot when BeginEdit is called again before
        /// EndEdit or CancelEdit.
        /// </summary>
        public void BeginEdit()
        {
            if (m_bEditing == false)
            {
                // The snapshot holds the mix objects themselves, so CancelEdit undoes replacing
                // Primary or Secondary but not changes made inside either mix.
                m_oldPrimarySolutionMix = Primary;
                m_oldSecondarySolutionMix = Secondary;
                m_szOldName = PrimarySecondaryPairName;
                m_szOldComment = Comment;
            }
            m_bEditing = true;
        }

        /// <summary>
        /// Restores through the public setters so bound controls receive PropertyChanged for each
        /// rolled-back value; the GUID is not part of the snapshot.
        /// </summary>
        public void CancelEdit()
        {
            if (m_bEditing == true)
            {
                Primary = m_oldPrimarySolutionMix;
                Secondary = m_oldSecondarySolutionMix;
                PrimarySecondaryPairName = m_szOldName;
                Comment = m_szOldComment;
            }
            m_bEditing = false;
        }
        public void EndEdit()
        {
            m_bEditing = false;
        }
        /// <summary>
        /// Subscribers are not serialized with the pair, so handlers must be attached again after
        /// deserialization.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        // This method is called by the Set accessor of each property.
        private void FirePropertyChangedNotification(string propName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propName));
        }
        #endregion

    }
}
