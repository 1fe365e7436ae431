using System;

namespace Pelmemex.VelnoRia.DataModel
{
    /// <summary>
    /// One component solution of an immunoassay reagent mix: its name and concentration.
    /// </summary>
    [Serializable()]
    public class ImmunoComponentSolution : Element
    {
        public double Concentration;

        public ImmunoComponentSolution()
        {
        }

        public ImmunoComponentSolution(ImmunoComponentSolution rhs)
        {
            Name = rhs.Name;
            ReferenceID = rhs.ReferenceID;
            Barcode = rhs.Barcode;
            Description = rhs.Description;
            Concentration = rhs.Concentration;
        }
    }
}
