/*
 * Shows the project's families in a grid where each row's new name can be edited, then queues the
 * renames to run inside Revit. The window is its own binding source for the prefix, suffix,
 * remove-word and add-text options, which are preloaded from a JSON file. On OK it reads the
 * edited names from the grid and captures the options into locals. It then stores a rename
 * delegate on the shared general handler and raises the external event, so the renaming runs later
 * in Revit's API context, not during the click.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.DataGridLib;
using LanvoRo.FamilyManager;
using Newtonsoft.Json;
using LanvoRo.ThisApp;
using System.IO;
using System;
using System.Windows;
using System.Windows.Controls;

namespace LanvoRo.RenameFamily
{
    /// <summary>
    /// Window for renaming Revit families in a project using a DataGrid, supporting prefix/suffix modifications and word removal.
    /// </summary>
    public partial class RenameFamilyInProjectWd : Window
    {
        private readonly ExternalEvent _generalEvent;
        private readonly GeneralExternalEventHandler _generalHandler;
        private readonly TransferFamiliesVm _viewModel;
        private readonly List<FamilyExtension> _familyExtensions;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenameFamilyInProjectWd"/> class with view model, family data, and event handlers.
        /// </summary>
        /// <param name="viewModel">The view model containing the Revit document and related data.</param>
        /// <param name="familyExtensions">The families shown in the grid.</param>
        /// <param name="generalEvent">The Revit ExternalEvent for executing renaming operations.</param>
        /// <param name="generalHandler">The handler for the ExternalEvent, encapsulating renaming logic.</param>
        public RenameFamilyInProjectWd(
            TransferFamiliesVm viewModel,
            List<FamilyExtension> familyExtensions,
            ExternalEvent generalEvent,
            GeneralExternalEventHandler generalHandler
            )
        {
            // DataContext is the window itself, so the XAML bindings reach PrefixName, SuffixName,
            // RemoveWord and AddTexts.
            InitializeComponent();
            this._viewModel = viewModel;
            this.DataContext = this;
            Icon = AppConfig.Instance.IconWindow;
            RenameFamilyInProject.Title = "RENAME FAMILY - VER: " + AppConfig.AssemVersion;

            // Saved options are loaded before the grid is filled. If the file cannot be read, they
            // stay null.
            ReadJson();

            this._familyExtensions = familyExtensions;
            // The grid rows come from the same list kept in _familyExtensions, so btnOK_Click
            // treats row r as the family at index r.
            FamilyFiles.ItemsSource = familyExtensions;

            this._generalEvent = generalEvent;
            this._generalHandler = generalHandler;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Gets or sets the prefix to be added to family names during renaming.
        /// </summary>
        public string PrefixName
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the suffix to be added to family names during renaming.
        /// </summary>
        public string SuffixName
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets the word to be removed from family names during renaming.
        /// </summary>
        public string RemoveWord
        {
            get; set;
        }

        /// <summary>
        /// Gets or sets whether to add textual modifications (prefix/suffix) to family names.
        /// </summary>
        public bool AddTexts
        {
            get; set;
        }

        /// <summary>
        /// Handles the OK button click, collecting family renaming data from the DataGrid and configuring the event handler.
        /// </summary>
        /// <param name="sender">The source of the event (Button).</param>
        /// <param name="e">The routed event arguments.</param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Collect family renaming data from DataGrid
                var familyRenameData = new List<(Family Family, string DisplayName)>();

                for (int r = 0; r < _familyExtensions.Count; r++)
                {
                    Family family = _familyExtensions[r].Family;
                    // The new name is read from the row's text box through GetCellValue. Rows
                    // where no text box comes back are left out of the batch rather than renamed
                    // to an empty name.
                    string displayName = (FamilyFiles.GetCellValue(r, 1, "FlName") as TextBox)?.Text;

                    if (displayName != null)
                    {
                        familyRenameData.Add((family, displayName));
                    }
                }

                // The options and the document are copied into locals, so the delegate, which runs
                // later, uses the values as they were at the click.
                bool isAddTexts = this.AddTexts;
                string removeWord = this.RemoveWord;
                string prefix = this.PrefixName;
                string suffix = this.SuffixName;
                var document = this._viewModel.Doc;

                // Assigning ActionToExecute replaces any delegate stored earlier on the shared
                // handler. Nothing runs until Revit processes the raised event.
                _generalHandler.ActionToExecute = (app) =>
                {
                    using (Transaction t = new Transaction(document, "Rename Families"))
                    {
                        t.Start();

                        foreach (var (family, displayName) in familyRenameData)
                        {
                            string newName = displayName; // DisplayName as the new family name

                            // Here the two options are exclusive. With AddTexts on, only the
                            // prefix and suffix are added. With it off, a non-empty RemoveWord is
                            // stripped. Example: "Door_Old" with prefix "A-", suffix "-X" and
                            // RemoveWord "_Old" becomes "A-Door_Old-X" when AddTexts is on and
                            // "Door" when it is off.
                            if (isAddTexts)
                            {
                                newName = prefix + displayName + suffix; // Apply prefix and suffix only
                            }
                            else if (!string.IsNullOrEmpty(removeWord))
                            {
                                newName = displayName.Replace(removeWord, ""); // Optional word removal
                            }

                            // Ignore exceptions and proceed with other families
                            try
                            {
                                // Families that already carry the new name are left untouched.
                                if (family.Name != newName)
                                {
                                    family.Name = newName;
                                }
                            }
                            catch (Exception) { }
                        }

                        t.Commit();
                    }
                };

                // Raise only queues the event, so the window's result is set before the renames
                // have run.
                _generalEvent.Raise();
                WriteJson();

                // Setting DialogResult closes a window shown with ShowDialog. Any exception in the
                // click, including one from here, closes the window instead.
                this.DialogResult = true;
            }
            catch (Exception)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Writes the current prefix, suffix, and remove word to a JSON configuration file.
        /// </summary>
        private void WriteJson()
        {
            // Writes the three text options under the RenameClass keys, with RemoveWord stored as
            // RemoveName, and replaces the file's previous content. AddTexts is not saved.
            var renameClass = new RenameClass();
            renameClass.PrefixName = this.PrefixName;
            renameClass.SuffixName = this.SuffixName;
            renameClass.RemoveName = this.RemoveWord;

            string json = JsonConvert.SerializeObject(renameClass, Formatting.Indented);
            File.WriteAllText(AppConfig.Instance.Paths.RenameFamilyJson, json);
        }

        /// <summary>
        /// Reads prefix, suffix, and remove word from a JSON configuration file.
        /// </summary>
        private void ReadJson()
        {
            try
            {
                // Any failure, such as a missing file, bad JSON or a null result from
                // deserializing, is swallowed and leaves the options as they were.
                string json = File.ReadAllText(AppConfig.Instance.Paths.RenameFamilyJson);
                var info = JsonConvert.DeserializeObject<RenameClass>(json);
                this.PrefixName = info.PrefixName;
                this.SuffixName = info.SuffixName;
                this.RemoveWord = info.RemoveName;
            }
            catch (Exception)
            { }
        }
    }
}
