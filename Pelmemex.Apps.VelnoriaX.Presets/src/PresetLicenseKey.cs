/*
 * Names a preset's license type; only Type is saved to XML.
 */
using System.Xml.Serialization;

namespace Pelmemex.Apps.VelnoriaX.Presets
{
    public class PresetLicenseKey
    {
        public string Type { get; set; }

        [XmlIgnore]
        public bool IsEnabled { get; set; } = false;
        
    }
}
