/*
 * Binding list of reagent mixes for editable grids, with a name-uniqueness check used before a mix
 * is added or renamed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable()]
    public class ImmunoComponentSolutionMixCollection : System.ComponentModel.BindingList<ImmunoComponentSolutionMix>
    {
        public ImmunoComponentSolutionMixCollection() : base() { }

        public ImmunoComponentSolutionMixCollection(IList<ImmunoComponentSolutionMix> mixes) : base(mixes) { }

        protected override Object AddNewCore()
        {
            return base.AddNewCore();
        }

        /// <summary>
        /// Exact, case-sensitive comparison of names; it also returns true when ic itself is
        /// already in the list.
        /// </summary>
        public bool SameNameExists(ImmunoComponentSolutionMix ic)
        {
            foreach (ImmunoComponentSolutionMix mix in this)
            {
                if (mix.SolutionMixName == ic.Name)
                    return true;
            }
            return false;
        }
    }
}
