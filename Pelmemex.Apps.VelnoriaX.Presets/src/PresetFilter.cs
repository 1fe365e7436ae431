/*
 * Represents one filter category for choosing presets, holding its options and a label that
 * reflects the current choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Pelmemex.Apps.VelnoriaX.Presets
{
    public class PresetFilter
    {

        #region Public Property
        public List<PresetFilterOption> OptionList { get; set; } = new List<PresetFilterOption>();

        public string CategoryName { get; set; }

        /// <summary>
        /// Shows the first active option's OptionType; with none active it falls back to the
        /// category name split into words.
        /// </summary>
        public string DisplayName
        {
            get
            {
                if (ActiveOptionsList.Any())
                {
                    return ActiveOptionsList[0].OptionType;
                }
                else
                    return SplitUppercase(CategoryName);
            }
        }


        public List<PresetFilterOption> ActiveOptionsList
        {
            get => OptionList.Where(option => option.IsActive).ToList();
        }

        #endregion

        #region Methods

        private string SplitUppercase(string input)
        {
            // Puts a space before each uppercase letter that starts a new word, so ApplicationType
            // becomes Application Type and IFCFormat becomes IFC Format.
            var regex = new Regex(@"(?<=[A-Z])(?=[A-Z][a-z])|(?<=[^A-Z])(?=[A-Z])");
            return regex.Replace(input, " ");
        }

        #endregion
    }
}
