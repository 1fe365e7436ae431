using System;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Serializable bindable list used by the assay reference library.
    /// </summary>
    [Serializable]
    public class BindingListView<T> : BindingList<T>
    {
    }
}
