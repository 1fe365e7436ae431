/*
 * Holds one filter's settings as a serializable value type whose public fields default to zero,
 * false or null until they are set.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
    [Serializable]
    public struct FilterTypeParameters
    {
        public string Name;
        public string Alias;
        public int Position;
        public int IOCode;
        public double Wavelength;
        public double Bandwidth;
        public double Attenuation;
        public bool UserSelectable;
    }
}
