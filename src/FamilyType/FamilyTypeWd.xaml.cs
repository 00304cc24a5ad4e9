/*
 * Shows family types in a grid where each row's new name can be edited. On OK the renames of the
 * types whose name changed are stored as one transaction on the shared general handler, and the
 * external event is raised, so they run later in Revit's API context, as the Rename Family window
 * does for families.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.FamilyManager;
using LanvoRo.ThisApp;

namespace LanvoRo.FamilyType
{
    /// <summary>
    /// Window for renaming family types.
    /// </summary>
    public partial class FamilyTypeWd : Window
    {
        private readonly Document _doc;
        private readonly List<FamilyExtension> _familyExtensions;
        private readonly ExternalEvent _generalEvent;
        private readonly GeneralExternalEventHandler _generalHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="FamilyTypeWd"/> class with the type nodes to show.
        /// </summary>
        /// <param name="doc">The document of the types.</param>
        /// <param name="familyExtensions">The type nodes shown in the grid.</param>
        /// <param name="generalEvent">The Revit ExternalEvent for executing the renames.</param>
        /// <param name="generalHandler">The handler for the ExternalEvent.</param>
        public FamilyTypeWd(
            Document doc,
            List<FamilyExtension> familyExtensions,
            ExternalEvent generalEvent,
            GeneralExternalEventHandler generalHandler)
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;
            FamilyTypes.Title = "FAMILY TYPES - VER: " + AppConfig.AssemVersion;
            _doc = doc;
            _familyExtensions = familyExtensions;
            TypeFiles.ItemsSource = familyExtensions;
            _generalEvent = generalEvent;
            _generalHandler = generalHandler;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            var renames = _familyExtensions
                .Where(ext => ext.DisplayName != ext.CurName)
                .Select(ext => (Symbol: ext.FamilySymbol, NewName: ext.DisplayName))
                .ToList();
            var document = _doc;

            _generalHandler.ActionToExecute = (app) =>
            {
                using (Transaction t = new Transaction(document, "Rename Types"))
                {
                    t.Start();
                    foreach (var (symbol, newName) in renames)
                    {
                        // A refused name leaves that type as it is; the others are still renamed.
                        try
                        {
                            symbol.Name = newName;
                        }
                        catch (Exception) { }
                    }
                    t.Commit();
                }
            };
            _generalEvent.Raise();
            DialogResult = true;
        }
    }
}
