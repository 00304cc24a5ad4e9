/*
 * Turns plain strings into Revit ribbon item descriptions: command buttons, pulldown buttons and
 * split buttons, with tooltips, icons and contextual help. Folder paths are read from AppConfig
 * once, in the constructor. Icon names are resolved against the image folder and DLL names against
 * the DLL folder. Every builder loads its images through CreateBitmapImage, which yields null
 * instead of throwing, and attaches help through SetContextualHelp, which prefers a video link
 * over a local help file. CreatePulldownButton and CreateSplitButton also add the item to the
 * given panel and return the created control.
 */
using System;
using System.IO;
using Autodesk.Revit.UI;

namespace LanvoRo.Ribbon
{
    /// <summary>
    /// Utility class for creating Revit ribbon buttons (PushButtonData, SplitButtonData, PulldownButton) with associated properties and contextual help.
    /// </summary>
    public class RibbonUtils
    {
        private readonly string _dllFolder;
        private readonly string _imageFolder;

        /// <summary>
        /// Initializes a new instance of the RibbonUtils class, setting up the DLL and image folder paths.
        /// </summary>
        public RibbonUtils()
        {
            // Both folder strings are captured when the object is built, and every later path is
            // combined from these copies.
            _imageFolder = AppConfig.Instance.ImageFolder;
            _dllFolder = AppConfig.Instance.DllFolder;
        }

        /// <summary>
        /// Creates a PushButtonData instance for a Revit ribbon button with support for large images, tooltips, and contextual help.
        /// </summary>
        /// <param name="name">Unique identifier for the button.</param>
        /// <param name="displayName">Text displayed on the button.</param>
        /// <param name="dllName">Name of the DLL file containing the command.</param>
        /// <param name="fullClassName">Full class name of the command to execute.</param>
        /// <param name="imageName">Name of the image file for the button icon.</param>
        /// <param name="tooltip">Tooltip text displayed on hover.</param>
        /// <param name="helperPath">Path to a local help file or HTML resource.</param>
        /// <param name="longDescription">Extended description for the tooltip.</param>
        /// <param name="tooltipImageName">Name of the image file for the tooltip.</param>
        /// <param name="linkYoutube">URL to a YouTube tutorial for contextual help.</param>
        /// <returns>A configured PushButtonData instance.</returns>
        public PushButtonData CreatePushButtonData(
            string name,
            string displayName,
            string dllName,
            string fullClassName,
            string imageName,
            string tooltip,
            string helperPath = null,
            string longDescription = null,
            string tooltipImageName = null,
            string linkYoutube = null)
        {
            // If dllName is already a rooted path, Path.Combine returns it as is, so callers may
            // pass either a file name or a full path.
            string dllPath = Path.Combine(_dllFolder, dllName);

            // The same file serves as both the large and the small icon. A missing image leaves
            // both null, and the button shows without an icon.
            var button = new PushButtonData(name, displayName, dllPath, fullClassName)
            {
                ToolTip = tooltip,
                LargeImage = CreateBitmapImage(imageName),
                Image = CreateBitmapImage(imageName)
            };

            // Validate and set longDescription
            if (!string.IsNullOrEmpty(longDescription))
            {
                button.LongDescription = longDescription;
            }

            // Validate and set toolTipImage from resources/images folder if provided
            if (!string.IsNullOrEmpty(tooltipImageName))
            {
                button.ToolTipImage = CreateBitmapImage(tooltipImageName);
            }

            // Help is attached last. With neither a link nor a help path, the button gets no
            // contextual help.
            SetContextualHelp(button, helperPath, linkYoutube);

            return button;
        }

        /// <summary>
        /// Creates a PulldownButtonData instance for a Revit ribbon pulldown button with support for tooltips, images, and contextual help.
        /// </summary>
        /// <param name="name">Unique identifier for the pulldown button.</param>
        /// <param name="displayName">Text displayed on the pulldown button.</param>
        /// <param name="tooltip">Tooltip text displayed on hover.</param>
        /// <param name="imageName">Name of the image file for the button icon.</param>
        /// <param name="helperPath">Path to a local help file or HTML resource.</param>
        /// <param name="linkYoutube">URL to a YouTube tutorial for contextual help.</param>
        /// <param name="tooltipImageName">Name of the image file for the tooltip.</param>
        /// <returns>A configured PulldownButtonData instance.</returns>
        public PulldownButtonData CreatePulldownButtonData(
            string name,
            string displayName,
            string tooltip,
            string imageName,
            string helperPath = null,
            string linkYoutube = null,
            string tooltipImageName = null)
        {
            // Pulldown data names no assembly or class, so the pulldown runs no command itself and
            // only groups buttons added to it.
            var pulldownButton = new PulldownButtonData(name, displayName)
            {
                ToolTip = tooltip
            };

            // Set button image if provided
            if (!string.IsNullOrEmpty(imageName))
            {
                pulldownButton.Image = CreateBitmapImage(imageName);
                pulldownButton.LargeImage = CreateBitmapImage(imageName);
            }

            // Set toolTipImage if provided
            if (!string.IsNullOrEmpty(tooltipImageName))
            {
                pulldownButton.ToolTipImage = CreateBitmapImage(tooltipImageName);
            }

            // Set contextual help using helperPath or linkYoutube
            SetContextualHelp(pulldownButton, helperPath, linkYoutube);

            return pulldownButton;
        }

        /// <summary>
        /// Creates a PulldownButton instance in a specified ribbon panel with support for tooltips, images, and contextual help.
        /// </summary>
        /// <param name="ribbonPanel">The ribbon panel to add the pulldown button to.</param>
        /// <param name="name">Unique identifier for the pulldown button.</param>
        /// <param name="displayName">Text displayed on the pulldown button.</param>
        /// <param name="tooltip">Tooltip text displayed on hover.</param>
        /// <param name="imageName">Name of the image file for the button icon.</param>
        /// <param name="tooltipImageName">Name of the image file for the tooltip.</param>
        /// <param name="helperPath">Path to a local help file or HTML resource.</param>
        /// <param name="linkYoutube">URL to a YouTube tutorial for contextual help.</param>
        /// <returns>A configured PulldownButton instance.</returns>
        public PulldownButton CreatePulldownButton(
            RibbonPanel ribbonPanel,
            string name,
            string displayName,
            string tooltip,
            string imageName,
            string tooltipImageName = null,
            string helperPath = null,
            string linkYoutube = null)
        {
            // Arguments are reordered to match CreatePulldownButtonData, where helperPath and
            // linkYoutube come before tooltipImageName.
            var pulldownButtonData = CreatePulldownButtonData(
                name, displayName, tooltip, imageName, helperPath, linkYoutube, tooltipImageName);
            // AddItem returns the created RibbonItem. The as-cast yields the PulldownButton that
            // further buttons can be added to.
            return ribbonPanel.AddItem(pulldownButtonData) as PulldownButton;
        }

        /// <summary>
        /// Creates a SplitButton instance in a specified ribbon panel with support for tooltips and contextual help.
        /// </summary>
        /// <param name="ribbonPanel">The ribbon panel to add the split button to.</param>
        /// <param name="name">Unique identifier for the split button.</param>
        /// <param name="displayName">Text displayed on the split button.</param>
        /// <param name="tooltip">Tooltip text displayed on hover.</param>
        /// <param name="helperPath">Path to a local help file or HTML resource.</param>
        /// <param name="linkYoutube">URL to a YouTube tutorial for contextual help.</param>
        /// <returns>A configured SplitButton instance.</returns>
        public SplitButton CreateSplitButton(
            RibbonPanel ribbonPanel,
            string name,
            string displayName,
            string tooltip,
            string helperPath = null,
            string linkYoutube = null)
        {
            // Only a tooltip and help are set here. The split button has no member buttons until
            // they are added to the returned SplitButton.
            var splitButtonData = new SplitButtonData(name, displayName)
            {
                ToolTip = tooltip
            };

            SetContextualHelp(splitButtonData, helperPath, linkYoutube);

            return ribbonPanel.AddItem(splitButtonData) as SplitButton;
        }

        /// <summary>
        /// Sets contextual help for a ribbon item using a YouTube link or local help file.
        /// </summary>
        /// <param name="itemData">The ribbon item data to configure with contextual help.</param>
        /// <param name="helperPath">Path to a local help file or HTML resource.</param>
        /// <param name="linkYoutube">URL to a YouTube tutorial.</param>
        private void SetContextualHelp(RibbonItemData itemData, string helperPath, string linkYoutube)
        {
            // A non-empty video link wins. The help path is used only when the link is null or
            // empty, and it is passed as a CHM file. With both empty, the item is left unchanged.
            if (!string.IsNullOrEmpty(linkYoutube))
            {
                itemData.SetContextualHelp(new ContextualHelp(ContextualHelpType.Url, linkYoutube));
            }
            else if (!string.IsNullOrEmpty(helperPath))
            {
                itemData.SetContextualHelp(new ContextualHelp(ContextualHelpType.ChmFile, helperPath));
            }
        }

        /// <summary>
        /// Creates a BitmapImage for a ribbon button or tooltip, handling missing files gracefully.
        /// </summary>
        /// <param name="imageName">Name of the image file to load.</param>
        /// <returns>A BitmapImage instance, or null if the image is invalid or missing.</returns>
        private System.Windows.Media.Imaging.BitmapImage CreateBitmapImage(string imageName)
        {
            // Empty names and missing files return null. A path or URI that cannot be built is
            // caught and also returns null, so a bad image never stops ribbon creation.
            if (string.IsNullOrEmpty(imageName)) return null;

            try
            {
                string imagePath = Path.Combine(_imageFolder, imageName);
                if (!File.Exists(imagePath)) return null;

                // The Uri is built as absolute. If _imageFolder is relative, the combined path is
                // rejected here and the catch returns null.
                var uri = new Uri(imagePath, UriKind.Absolute);
                return new System.Windows.Media.Imaging.BitmapImage(uri);
            }
            catch
            {
                return null;
            }
        }
    }
}
