/*
 * The FamManager button: opens the Family Manager as a modeless window over the active document.
 * The window's model edits go through one shared external event and its handler, created here.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.LanvoRoConnect;
using LanvoRo.ThisApp;

namespace LanvoRo.FamilyManager
{
    /// <summary>
    /// Shows the Family Manager window.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class TransferFamiliesCmd : IExternalCommand
    {
        /// <summary>
        /// Opens the Family Manager window and returns at once, leaving the window open.
        /// </summary>
        /// <param name="commandData">The Revit command data containing application and document references.</param>
        /// <param name="message">Output message to display in case of errors.</param>
        /// <param name="elements">Element set affected by the command.</param>
        /// <returns>Always Succeeded.</returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            var viewModel = new TransferFamiliesVm(uiapp.ActiveUIDocument.Document);
            var handler = new GeneralExternalEventHandler();
            var window = new TransferFamiliesWd(viewModel, ExternalEvent.Create(handler), handler);
            window.Show();

            // Store plugin usage data
            new PluginActivityService(uiapp, "FamilyManager");

            return Result.Succeeded;
        }
    }
}
