/*
 * Declares a store that exposes a ParameterCollection and can load it from a file path or save it
 * to one.
 */
namespace Pelmemex.VelnoRia.Common
{
    public interface IParameterStore
    {
        ParameterCollection Params
        {
            get;
            set;
        }

        void LoadParametersFromFile(string filePath);

        void SaveParametersToFile(string filePath);
    }

}
