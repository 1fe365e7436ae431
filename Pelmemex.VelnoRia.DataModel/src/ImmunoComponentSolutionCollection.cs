using System;
using System.ComponentModel;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// Binding list of the component solutions of one immunoassay reagent mix.
    /// </summary>
    [Serializable()]
    public class ImmunoComponentSolutionCollection : BindingList<ImmunoComponentSolution>
    {
    }
}
