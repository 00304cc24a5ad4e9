/*
 * Renames a batch of families in one Revit transaction when run through an external event. Callers
 * set Doc, FamilyRenameData and the text options before raising the event. Execute builds each new
 * name from the pair's DisplayName and raises RenameCompleted once the transaction has committed.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace LanvoRo.RenameFamily
{
    /// <summary>
    /// Handler for renaming Revit families using ExternalEvent, applying name transformations based on specified rules.
    /// </summary>
    public class RenameFamilyHandler : IExternalEventHandler
    {
        /// <summary>
        /// Gets or sets the Revit document containing the families to rename.
        /// </summary>
        public Document Doc { get; set; }

        /// <summary>
        /// Gets or sets the list of family-name pairs to rename in the document.
        /// </summary>
        public List<(Family Family, string DisplayName)> FamilyRenameData { get; set; }

        /// <summary>
        /// Gets or sets whether to add prefix and suffix texts to the family names.
        /// </summary>
        public bool AddTexts { get; set; }

        /// <summary>
        /// Gets or sets the word to remove from family names when AddTexts is true.
        /// </summary>
        public string RemoveWord { get; set; }

        /// <summary>
        /// Gets or sets the prefix to add to family names when AddTexts is true.
        /// </summary>
        public string PrefixName { get; set; }

        /// <summary>
        /// Gets or sets the suffix to add to family names when AddTexts is true.
        /// </summary>
        public string SuffixName { get; set; }

        /// <summary>
        /// Occurs when the family renaming operation is completed.
        /// </summary>
        public event EventHandler RenameCompleted;

        /// <summary>
        /// Executes the family renaming operation within a Revit transaction.
        /// </summary>
        /// <param name="app">The Revit UI application context.</param>
        public void Execute(UIApplication app)
        {
            // A null or empty batch returns before any transaction is opened, and RenameCompleted
            // is not raised.
            if (FamilyRenameData == null || FamilyRenameData.Count == 0)
                return;

            using (Transaction t = new Transaction(Doc, "Rename Families"))
            {
                t.Start();

                foreach (var (family, displayName) in FamilyRenameData)
                {
                    // Each family has its own try, so a rename that throws leaves that family
                    // unchanged and the loop goes on with the rest.
                    try
                    {
                        string newFamilyName = displayName;

                        // RemoveWord, the prefix and the suffix apply only when AddTexts is true,
                        // and removal comes first. Example: "Door_Old" with RemoveWord "_Old",
                        // prefix "A-" and suffix "-X" becomes "A-Door-X". Every case-sensitive
                        // occurrence of the word is removed.
                        if (AddTexts)
                        {
                            // Remove RemoveWord if specified
                            if (!string.IsNullOrEmpty(RemoveWord))
                            {
                                newFamilyName = newFamilyName.Replace(RemoveWord, string.Empty);
                            }

                            // Apply prefix and suffix
                            newFamilyName = PrefixName + newFamilyName + SuffixName;
                        }

                        // The ordinal comparison skips families whose name already matches
                        // exactly. A change in letter case alone still counts as different and is
                        // written.
                        if (!family.Name.Equals(newFamilyName, StringComparison.Ordinal))
                        {
                            family.Name = newFamilyName;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // All renames that succeeded are committed together as one undo step.
                t.Commit();
            }

            RenameCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the name of the external event handler.
        /// </summary>
        /// <returns>The name of the handler.</returns>
        public string GetName() => "Rename Family Handler";
    }
}
