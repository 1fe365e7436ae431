/*
 * A serializable on/off simulation switch; its default value 0 means Simulation_Off.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
    [Serializable]
    public enum eSimulationMode
    {
        Simulation_Off = 0,
        Simulation_On
    }

}
