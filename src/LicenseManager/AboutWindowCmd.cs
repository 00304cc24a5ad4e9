/*
 * The About panel's Support button: shows the add-in's name and version.
 */
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.LanvoRoMessageBox;

namespace LanvoRo.LicenseManager
{
    /// <summary>
    /// Shows the add-in's information.
    /// </summary>
    [Transaction(TransactionMode.ReadOnly)]
    public class AboutWindowCmd : IExternalCommand
    {
        /// <summary>
        /// Shows the add-in's name and version.
        /// </summary>
        /// <param name="commandData">The Revit command data.</param>
        /// <param name="message">Output message to display in case of errors.</param>
        /// <param name="elements">Element set affected by the command.</param>
        /// <returns>Always Succeeded.</returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            MyMsgBox.Show(
                AppConfig.Instance.AppName + "\nVersion: " + AppConfig.AssemVersion,
                "About " + AppConfig.Instance.AppName,
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            return Result.Succeeded;
        }
    }
}
