/*
 * Lists the application's tab pages as a serializable enum numbered from tabPage_Project = 0.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
    [Serializable]
    public enum eAppTabPages
    {
        tabPage_Project = 0,
        tabPage_ChipLoading,
        tabPage_Protocol,
        tabPage_ChipRun,
        tabPage_Application
    }
}
