/*
 * The saved Rename Family options, as they are written to and read from the JSON file.
 */
namespace LanvoRo.RenameFamily
{
    /// <summary>
    /// The JSON shape of the Rename Family options.
    /// </summary>
    public class RenameClass
    {
        /// <summary>
        /// Gets or sets the prefix added to family names.
        /// </summary>
        public string PrefixName { get; set; }

        /// <summary>
        /// Gets or sets the suffix added to family names.
        /// </summary>
        public string SuffixName { get; set; }

        /// <summary>
        /// Gets or sets the word removed from family names.
        /// </summary>
        public string RemoveName { get; set; }
    }
}
