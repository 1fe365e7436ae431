/*
 * One choice within a preset filter category: OptionType is one value of the category's preset
 * property, and IsActive tells whether the user has selected it.
 */
namespace Pelmemex.Apps.VelnoriaX.Presets
{
    public class PresetFilterOption
    {
        public string OptionType { get; set; }

        public bool IsActive { get; set; }
    }
}
