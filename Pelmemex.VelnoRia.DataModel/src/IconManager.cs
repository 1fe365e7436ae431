/*
 * Supplies icons for sample types, detector types and classification states. Each image is loaded
 * from Resource1 on its first request and cached in a static field, so later calls return that
 * same Image instance. The string overloads parse the name into the enum and delegate, returning
 * null when parsing fails. GetClassificationImageSortingID depends on the caching: it compares a
 * bitmap against the cached instances to give four classification icons a sort id. The appType
 * argument plays no part in choosing an image.
 */
using System;
using System.Drawing;


namespace Pelmemex.VelnoRia.DataModel
{
    public class IconManager
    {
        #region Sample Type images
        /// <summary>
        /// Each cache field stays null until its image is first requested and is never reset
        /// afterwards.
        /// </summary>
        static Image rNone = null;
        static Image rBlank = null;
        static Image rControl = null;
        static Image rNAC = null;
        static Image rNTC = null;
        static Image rReference = null;
        static Image rStandard = null;
        static Image rUnknown = null;
        #endregion

        #region Detector Type Images
        static Image dNone = null;
        static Image dNRC = null;
        static Image dTest = null;
        static Image dReference = null;
        static Image dBlank = null;
        #endregion

        #region Classification images
        /// <summary>
        /// Each member selects its own cached image in GetClassificationImage; a value outside
        /// these members falls to the blank image.
        /// </summary>
        public enum eClassificationImages
        {
            eTargetHit, eTargetNoHit, eUserCallPass, eUserCallFail, eAutoCallPass, eAutoCallFail, eAutoNoCall,
            eClearUserCall, eClearAllUserCalls, eUseClassifier, eNotUseClassifier, eUserNoCall
        }

        static Image cNone = null;
        static Image cAutoPass = null;
        static Image cAutoFail = null;
        static Image cAutoNoCall = null;
        static Image cManualPass = null;
        static Image cManualNoCall = null;
        static Image cManualFail = null;
        static Image cHit = null;
        static Image cNoHit = null;
        static Image cClearUser = null;
        static Image cClearAllUser = null;
        static Image cUseClassifier = null;
        static Image cNotUseClassifier = null;

        #endregion

        #region Static methods to access images
        /// <summary>
        /// Enum.Parse is called without ignoreCase, so "Blank" parses but "blank" throws. Any parse
        /// failure, including a null string, returns null, unlike the enum overload, which returns
        /// the blank image for unmatched values.
        /// </summary>
        public static Image GetSampleTypeImage(string sampleType, VelnoRiaApplications appType)
        {
            Image icon = null;
            try
            {
                eDNASampleType eSampleType = (eDNASampleType)Enum.Parse(typeof(eDNASampleType), sampleType);
                icon = GetSampleTypeImage(eSampleType, appType);
            }
            catch (System.Exception ex)
            {
                // The exception is discarded, so icon stays null.
                ex = null;
            }
            return icon;
        }

        /// <summary>
        /// Control and Reference load the same Circle_Blue resource but are cached in separate
        /// fields; any value not listed gets Blank_16x16 cached in rNone.
        /// </summary>
        public static Image GetSampleTypeImage(eDNASampleType sampleType, VelnoRiaApplications appType)
        {
            Image icon = null;
            switch (sampleType)
            {
                case eDNASampleType.Blank:
                    if (rBlank == null)
                    {
                        rBlank = Pelmemex.VelnoRia.DataModel.Resource1.Circle_Grey_16x16;
                    }
                    icon = rBlank;
                    break;
                case eDNASampleType.Control:
                    if (rControl == null)
                    {
                        rControl = Pelmemex.VelnoRia.DataModel.Resource1.Circle_Blue_16x16;
                    }
                    icon = rControl;
                    break;
                case eDNASampleType.NAC:
                    if (rNAC == null)
                    {
                        rNAC = Pelmemex.VelnoRia.DataModel.Resource1.Circle_Orange_16x16;
                    }
                    icon = rNAC;
                    break;
                case eDNASampleType.NTC:
                    if (rNTC == null)
                    {
                        rNTC = Pelmemex.VelnoRia.DataModel.Resource1.Circle_Yellow_16x16;
                    }
                    icon = rNTC;
                    break;
                case eDNASampleType.Reference:
                    if (rReference == null)
                    {
                        rReference = Pelmemex.VelnoRia.DataModel.Resource1.Circle_Blue_16x16;
                    }
                    icon = rReference;
                    break;
                case eDNASampleType.Standard:
                    if (rStandard == null)
                    {
                        rStandard = Pelmemex.VelnoRia.DataModel.Resource1.Circle_Purple_16x16;
                    }
                    icon = rStandard;
                    break;
                case eDNASampleType.Unknown:
                    if (rUnknown == null)
                    {
                        rUnknown = Pelmemex.VelnoRia.DataModel.Resource1.Circle_Green_16x16;
                    }
                    icon = rUnknown;
                    break;
                default:
                    if (rNone == null)
                    {
                        rNone = Pelmemex.VelnoRia.DataModel.Resource1.Blank_16x16;
                    }
                    icon = rNone;
                    break;
            }
            return icon;
        }

        /// <summary>
        /// Same parse-then-delegate pattern as GetSampleTypeImage(string, ...): a name that does
        /// not match exactly gives null.
        /// </summary>
        public static Image GetDetectorTypeImage(string detectorType, VelnoRiaApplications appType)
        {
            Image icon = null;
            try
            {
                eDetectorType eDetector = (eDetectorType)Enum.Parse(typeof(eDetectorType), detectorType);
                icon = GetDetectorTypeImage(eDetector, appType);
            }
            catch (System.Exception ex)
            {
                ex = null;
            }
            return icon;
        }

        /// <summary>
        /// NRC, Test, Reference and Blank each have their own square icon; any other value gets the
        /// blank image cached in dNone.
        /// </summary>
        public static Image GetDetectorTypeImage(eDetectorType detectorType, VelnoRiaApplications appType)
        {
            Image icon = null;
            switch (detectorType)
            {
                case eDetectorType.NRC:
                    if (dNRC == null)
                    {
                        dNRC = Pelmemex.VelnoRia.DataModel.Resource1.Square_Yellow_16x16;
                    }
                    icon = dNRC;
                    break;
                case eDetectorType.Test:
                    if (dTest == null)
                    {
                        dTest = Pelmemex.VelnoRia.DataModel.Resource1.Square_Green_16x16;
                    }
                    icon = dTest;
                    break;
                case eDetectorType.Reference:
                    if (dReference == null)
                    {
                        dReference = Pelmemex.VelnoRia.DataModel.Resource1.Square_Blue_16x16;
                    }
                    icon = dReference;
                    break;
                case eDetectorType.Blank:
                    if (dBlank == null)
                    {
                        dBlank = Pelmemex.VelnoRia.DataModel.Resource1.Square_Grey_16x16;
                    }
                    icon = dBlank;
                    break;
                default:
                    if (dNone == null)
                    {
                        dNone = Pelmemex.VelnoRia.DataModel.Resource1.Blank_16x16;
                    }
                    icon = dNone;
                    break;
            }
            return icon;
        }

        /// <summary>
        /// The Tag of each image is set only on first load, to a label string, or to null for the
        /// two clear actions. Because the image is shared through the cache, the Tag lives on that
        /// single instance, and a caller that changes it changes it for every later caller.
        /// </summary>
        public static Image GetClassificationImage(IconManager.eClassificationImages classificationType, VelnoRiaApplications appType)
        {
            Image icon = null;
            switch (classificationType)
            {
                case IconManager.eClassificationImages.eAutoCallFail:
                    if (cAutoFail == null)
                    {
                        cAutoFail = Pelmemex.VelnoRia.DataModel.Resource1.flag_red;
                        // The auto and user fail icons both carry the Tag "Flag", and both pass
                        // icons carry "Pass", so a Tag alone does not tell auto calls from user
                        // calls.
                        cAutoFail.Tag = "Flag";
                    }
                    icon = cAutoFail;
                    break;
                case IconManager.eClassificationImages.eAutoCallPass:
                    if (cAutoPass == null)
                    {
                        cAutoPass = Pelmemex.VelnoRia.DataModel.Resource1.Pass;
                        cAutoPass.Tag = "Pass";
                    }
                    icon = cAutoPass;
                    break;
                case IconManager.eClassificationImages.eTargetHit:
                    if (cHit == null)
                    {
                        // The hit and no-hit icons get the Tags "Hit" and "No Hit".
                        cHit = Pelmemex.VelnoRia.DataModel.Resource1.Target_Hit2;
                        cHit.Tag = "Hit";
                    }
                    icon = cHit;
                    break;
                case IconManager.eClassificationImages.eTargetNoHit:
                    if (cNoHit == null)
                    {
                        cNoHit = Pelmemex.VelnoRia.DataModel.Resource1.Target_NoHit;
                        cNoHit.Tag = "No Hit";
                    }
                    icon = cNoHit;
                    break;
                case IconManager.eClassificationImages.eUserCallFail:
                    if (cManualFail == null)
                    {
                        cManualFail = Pelmemex.VelnoRia.DataModel.Resource1.pawn_glass_white_red_flag;
                        cManualFail.Tag = "Flag";
                    }
                    icon = cManualFail;
                    break;
                case IconManager.eClassificationImages.eUserCallPass:
                    if (cManualPass == null)
                    {
                        cManualPass = Pelmemex.VelnoRia.DataModel.Resource1.pawn_check;
                        cManualPass.Tag = "Pass";
                    }
                    icon = cManualPass;
                    break;
                case IconManager.eClassificationImages.eUserNoCall:
                    if (cManualNoCall == null)
                    {
                        cManualNoCall = Pelmemex.VelnoRia.DataModel.Resource1.pawn_glass_white_forbidden;
                        // The auto and user no-call icons share the Tag "No Call".
                        cManualNoCall.Tag = "No Call";
                    }
                    icon = cManualNoCall;
                    break;
                case IconManager.eClassificationImages.eAutoNoCall:
                    if (cAutoNoCall == null)
                    {
                        cAutoNoCall = Pelmemex.VelnoRia.DataModel.Resource1.forbidden;
                        cAutoNoCall.Tag = "No Call";
                    }
                    icon = cAutoNoCall;
                    break;
                case IconManager.eClassificationImages.eClearUserCall:
                    if (cClearUser == null)
                    {
                        cClearUser = Pelmemex.VelnoRia.DataModel.Resource1.pawn_glass_white;
                        cClearUser.Tag = null;
                    }
                    icon = cClearUser;
                    break;
                case IconManager.eClassificationImages.eClearAllUserCalls:
                    if (cClearAllUser == null)
                    {
                        cClearAllUser = Pelmemex.VelnoRia.DataModel.Resource1.pawn_glass_white_all;
                        cClearAllUser.Tag = null;
                    }
                    icon = cClearAllUser;
                    break;
                case IconManager.eClassificationImages.eUseClassifier:
                    if (cUseClassifier == null)
                    {
                        cUseClassifier = Pelmemex.VelnoRia.DataModel.Resource1.database4;
                        // The classifier icons carry descriptive Tag text instead of a short call
                        // label.
                        cUseClassifier.Tag = "Kmean and Assay Reference Library";
                    }
                    icon = cUseClassifier;
                    break;
                case IconManager.eClassificationImages.eNotUseClassifier:
                    if (cNotUseClassifier == null)
                    {
                        cNotUseClassifier = Pelmemex.VelnoRia.DataModel.Resource1.cluster1;
                        cNotUseClassifier.Tag = "Kmean only";
                    }
                    icon = cNotUseClassifier;
                    break;
                default:
                    if (cNone == null)
                    {
                        // The classification default also uses Blank_16x16 but caches it in its
                        // own field, cNone.
                        cNone = Pelmemex.VelnoRia.DataModel.Resource1.Blank_16x16;
                    }
                    icon = cNone;
                    break;
            }
            return icon;
        }

        /// <summary>
        /// Image does not override Equals, so this is a reference comparison: only the exact cached
        /// instance returned by GetClassificationImage matches, not a bitmap with the same pixels.
        /// Calling GetClassificationImage here also loads and caches any of these images not yet
        /// loaded.
        /// </summary>
        public static bool GetClassificationImageSortingID(Bitmap bmp, ref int sorting_id)
        {
            bool returnStatus = false;
            // Reset before any check, so a null bitmap or an unmatched one leaves -1 with a false
            // result.
            sorting_id = -1;

            if (bmp == null)
            {
                return false;
            }

            // Sort order: user pass 0, user fail 1, auto pass 2, auto fail 3; other classification
            // icons get no id.
            if (bmp.Equals(GetClassificationImage(IconManager.eClassificationImages.eUserCallPass, VelnoRiaApplications.DID)))
            {
                sorting_id = 0;
                returnStatus = true;
            }
            else if (bmp.Equals(GetClassificationImage(IconManager.eClassificationImages.eUserCallFail, VelnoRiaApplications.DID)))
            {
                sorting_id = 1;
                returnStatus = true;
            }
            else if (bmp.Equals(GetClassificationImage(IconManager.eClassificationImages.eAutoCallPass, VelnoRiaApplications.DID)))
            {
                sorting_id = 2;
                returnStatus = true;
            }
            else if (bmp.Equals(GetClassificationImage(IconManager.eClassificationImages.eAutoCallFail, VelnoRiaApplications.DID)))
            {
                sorting_id = 3;
                returnStatus = true;
            }

            return returnStatus;
        }

        #endregion
    }
}
