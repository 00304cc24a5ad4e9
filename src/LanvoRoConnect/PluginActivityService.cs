/*
 * Records each use of a tool: creating the service appends one line, the time and the tool's
 * name, to the activity file in the add-in's application-data folder.
 */
using System;
using System.IO;
using Autodesk.Revit.UI;

namespace LanvoRo.LanvoRoConnect
{
    /// <summary>
    /// Stores one usage record of a plugin when created.
    /// </summary>
    public class PluginActivityService
    {
        /// <summary>
        /// Appends a usage record of the plugin to the activity file.
        /// </summary>
        /// <param name="uiapp">The Revit UI application the plugin ran in.</param>
        /// <param name="pluginName">The name of the plugin used.</param>
        public PluginActivityService(UIApplication uiapp, string pluginName)
        {
            string dataFolder = Path.GetDirectoryName(AppConfig.Instance.Paths.RenameFamilyJson);
            File.AppendAllText(
                Path.Combine(dataFolder, "PluginActivity.log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + pluginName + Environment.NewLine);
        }
    }
}
