/*
 * Extends AssayClassifiers with optional string settings for an adaptive assay reference library
 * and a fixed title. OptionalField lets serialized data lacking these fields still load, leaving
 * them null.
 */
using System;
using System.Runtime.Serialization;

namespace Pelmemex.VelnoRia.DataModel
{
    [Serializable()]
    public class AdaptiveAssayClassifiers : AssayClassifiers
    {
        [OptionalField]
        public string PanelName;
        [OptionalField]
        public string AdaptiveAssayReferenceLibraryLocation;
        [OptionalField]
        public string PanelDescriptions;
        [OptionalField]
        public string AssayNamesWithSNPID;
        [OptionalField]
        public string NormalizationMethod;

        public override string ClassifierTitle()
        {
            return "Adaptive Assay Reference Library";
        }
    }
}
