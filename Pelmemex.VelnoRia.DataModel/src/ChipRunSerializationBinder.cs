using System;
using System.Runtime.Serialization;

using Pelmemex.VelnoRia.Common;

namespace Pelmemex.VelnoRia.DataModel
{
    public class ChipRunSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName.ToUpper() == "Pelmemex.VelnoRia.DataModel.ParameterCollection".ToUpper())
            {
                return typeof(ParameterCollection);
            }
            else if (typeName.ToUpper() == "Pelmemex.VelnoRia.DataModel.Range".ToUpper())
            {
                return typeof(Range);
            }
            else if (typeName.ToUpper() == "Pelmemex.VelnoRia.DataModel.Parameter".ToUpper())
            {
                return typeof(Parameter);
            }
            else
            {
                return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
            }
        }
    }
}
