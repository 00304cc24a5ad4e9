/*
 * Holds the add-in's settings in one place: the ribbon tab's name, the add-in's own assembly name
 * and folder, the image folder beside it, the window icon and the paths of the files that the
 * add-in keeps in the user's application-data folder. Everything is worked out from the add-in's
 * assembly, so the settings follow the DLL wherever Revit loads it from.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LanvoRo
{
    /// <summary>
    /// Settings of the add-in, read through <see cref="Instance"/>.
    /// </summary>
    public class AppConfig
    {
        private static readonly Assembly AddInAssembly = typeof(AppConfig).Assembly;

        /// <summary>
        /// Gets the one settings object.
        /// </summary>
        public static AppConfig Instance { get; } = new AppConfig();

        /// <summary>
        /// Gets the version of the add-in's assembly, shown in window titles.
        /// </summary>
        public static string AssemVersion => AddInAssembly.GetName().Version.ToString();

        /// <summary>
        /// Gets the name of the add-in's ribbon tab.
        /// </summary>
        public string RibbonName => "LanvoRo";

        /// <summary>
        /// Gets the add-in assembly's own name, without ".dll".
        /// </summary>
        public string AppName => AddInAssembly.GetName().Name;

        /// <summary>
        /// Gets the folder that holds the add-in's DLL.
        /// </summary>
        public string DllFolder => Path.GetDirectoryName(AddInAssembly.Location);

        /// <summary>
        /// Gets the folder of the ribbon images, beside the DLL.
        /// </summary>
        public string ImageFolder => Path.Combine(DllFolder, "Images");

        /// <summary>
        /// Gets the path of the buttons' help file; no help file ships, so there is none.
        /// </summary>
        public string HelperPath => null;

        /// <summary>
        /// Gets the icon of the add-in's windows.
        /// </summary>
        public ImageSource IconWindow => new BitmapImage(new Uri(Path.Combine(ImageFolder, "AboutMe32x32.png")));

        /// <summary>
        /// Gets the paths of the files that the add-in keeps for the user.
        /// </summary>
        public AppPaths Paths { get; } = new AppPaths();

        /// <summary>
        /// Paths of the files in the add-in's application-data folder.
        /// </summary>
        public class AppPaths
        {
            /// <summary>
            /// Creates the add-in's application-data folder when it is missing.
            /// </summary>
            public AppPaths()
            {
                string dataFolder = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AddInAssembly.GetName().Name);
                Directory.CreateDirectory(dataFolder);
                RenameFamilyJson = Path.Combine(dataFolder, "RenameFamily.json");
            }

            /// <summary>
            /// Gets the file of the saved Rename Family options.
            /// </summary>
            public string RenameFamilyJson { get; }
        }
    }
}
