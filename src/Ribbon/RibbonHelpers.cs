/*
 * Builds the add-in's ribbon at startup. It creates a tab named from AppConfig, a "Family Nexus"
 * panel with push buttons for the family manager and the selection filter commands, and an "About"
 * panel with a Support button. Each button is described through RibbonUtils, which loads icons
 * from the configured image folder and attaches help. Commands are bound by their full type names
 * inside one assembly.
 */
using Autodesk.Revit.UI;
using System;
using System.Linq;

namespace LanvoRo.Ribbon
{
    /// <summary>
    /// Helper class for creating and managing Revit ribbon panels, tabs, and buttons for the plugin.
    /// </summary>
    public static class RibbonHelpers
    {
        /// <summary>
        /// Creates a ribbon panel with buttons for plugin commands in the Revit application.
        /// </summary>
        /// <param name="app">The Revit UI controlled application to configure.</param>
        public static void CreateRibbonPanel(UIControlledApplication app)
        {
            // Create a Ribbon Utils instance
            RibbonUtils ribbonUtils = new RibbonUtils();

            // The tab and all panel lookups use the same configured name, so the panels land on
            // the tab created here.
            string tabName = AppConfig.Instance.RibbonName;

            // Create Tab
            try
            {
                // Failures when creating the tab, such as when a tab with that name already
                // exists, are swallowed. Panel creation below then still runs against the existing
                // tab.
                app.CreateRibbonTab(tabName);
            }
            catch { }

            // Create Ribbon Panel
            string panelName = "Family Nexus";
            RibbonPanel tabPanel = app.CreateRibbonPanel(tabName, panelName);

            // Create a Button
            string dllPath = System.IO.Path.Combine(AppConfig.Instance.DllFolder, AppConfig.Instance.AppName + ".dll");

            PushButtonData familyManagerButton = ribbonUtils.CreatePushButtonData(
                "FamManager",
                "Family Nexus",
                dllPath,
                "LanvoRo.FamilyManager.TransferFamiliesCmd",
                "FamilyNexus.png",
                "Manage your families",
                AppConfig.Instance.HelperPath
            );
            tabPanel.AddItem(familyManagerButton);

            // Create a Button

            PushButtonData selectionFilterButton = ribbonUtils.CreatePushButtonData(
                "SelectionFilter",
                "Selection Filter",
                dllPath,
                "LanvoRo.SelectionFilter.ShowFilterCommand",
                "SelectionFilter.png",
                "Quick filter your selection",
                AppConfig.Instance.HelperPath
            );
            tabPanel.AddItem(selectionFilterButton);

            // Create ABOUT Ribbon Panel
            RibbonPanel aboutPanel = app.GetRibbonPanels(tabName).FirstOrDefault(p => p.Name == "About");

            if (aboutPanel == null)
            {
                aboutPanel = app.CreateRibbonPanel(tabName, "About");
            }

            // The Support button gets no help path, so it has no contextual help. Any failure
            // while adding it is ignored so startup still succeeds.
            try
            {
                PushButtonData supportButton = ribbonUtils.CreatePushButtonData(
                    "InformationLanvoRo3",
                    "Support",
                    dllPath,
                    "LanvoRo.LicenseManager.AboutWindowCmd",
                    "AboutMe32x32.png",
                    "Information"
                );
                aboutPanel.AddItem(supportButton);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Initializes helper tasks for the Revit application during plugin startup.
        /// </summary>
        /// <param name="app">The Revit UI controlled application.</param>
        public static void OnStartupHelper(UIControlledApplication app)
        {
        }

        /// <summary>
        /// Cleans up helper tasks for the Revit application during plugin shutdown.
        /// </summary>
        /// <param name="app">The Revit UI controlled application.</param>
        public static void OnShutdownHelper(UIControlledApplication app)
        {
        }
    }
}
