/*
 * Lists the results a paste handler can report; eSuccess is 0 and the failure cases count up from
 * 1 in declaration order.
 */
namespace Pelmemex.VelnoRia.Common.CopyPasteManager
{
    public enum PasteHandlerResult
    {
        eSuccess = 0,
        eFail,
        eNoClipboardText,
        eFailedFitTest,
        eUserCancel,
        eNoDetectedBlocks,
        eFailedTypeCast,
        eNoData,
    }
}
