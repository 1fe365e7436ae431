/*
 * Binding list of primary/secondary antibody pairs, so grids can add, remove and edit pairs with
 * change notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable()]
    public class ImmunoPrimarySecondaryPairCollection : System.ComponentModel.BindingList<ImmunoPrimarySecondaryPair>
    {
        public ImmunoPrimarySecondaryPairCollection() : base() { }

        public ImmunoPrimarySecondaryPairCollection(IList<ImmunoPrimarySecondaryPair> pair) : base(pair) { }

        protected override Object AddNewCore()
        {
            return base.AddNewCore();
        }
    }
}
