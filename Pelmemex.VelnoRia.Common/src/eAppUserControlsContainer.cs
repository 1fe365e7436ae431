/*
 * A serializable enum of two containers, with RunWizardTabControl as 0 and RunWizardPanel as 1.
 */
using System;

namespace Pelmemex.VelnoRia.Common
{
    [Serializable]
    public enum eAppUserControlsContainer
    {
        RunWizardTabControl = 0,
        RunWizardPanel
    }
}
