/*
 * Stand-in for Revit's API (RevitAPIUI.dll), not Revit itself: the ribbon that an add-in builds at
 * startup. Tabs, panels and items are only kept, so that the host can list them and run the
 * command that a push button names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    /// <summary>
    /// The session as an add-in sees it at startup and shutdown.
    /// </summary>
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> _tabs = new Dictionary<string, List<RibbonPanel>>();

        /// <summary>
        /// Gets the names of the tabs made, in the order made.
        /// </summary>
        public IEnumerable<string> RibbonTabNames => _tabs.Keys;

        /// <summary>
        /// Adds a tab; a name already in use is refused.
        /// </summary>
        public void CreateRibbonTab(string tabName)
        {
            if (_tabs.ContainsKey(tabName))
                throw new Exceptions.ArgumentException("The tab \"" + tabName + "\" already exists.");
            _tabs.Add(tabName, new List<RibbonPanel>());
        }

        /// <summary>
        /// Adds a panel to a tab that exists; a panel name already on the tab is refused.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            var panels = _tabs[tabName];
            if (panels.Any(p => p.Name == panelName))
                throw new Exceptions.ArgumentException("The panel \"" + panelName + "\" already exists.");
            var panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }

        /// <summary>
        /// Returns the panels of a tab.
        /// </summary>
        public List<RibbonPanel> GetRibbonPanels(string tabName) => _tabs[tabName].ToList();
    }

    /// <summary>
    /// A panel of ribbon items on a tab.
    /// </summary>
    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Adds the item that the data describes and returns it.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item;
            if (itemData is PushButtonData pushButtonData)
                item = new PushButton { AssemblyName = pushButtonData.AssemblyName, ClassName = pushButtonData.ClassName };
            else if (itemData is SplitButtonData)
                item = new SplitButton();
            else
                item = new PulldownButton();
            item.Name = itemData.Name;
            item.ItemText = itemData.Text;
            item.ToolTip = itemData.ToolTip;
            _items.Add(item);
            return item;
        }

        public IList<RibbonItem> GetItems() => _items.ToList();
    }

    /// <summary>
    /// An item on a panel.
    /// </summary>
    public class RibbonItem
    {
        public string Name { get; internal set; }

        public string ItemText { get; internal set; }

        public string ToolTip { get; internal set; }
    }

    /// <summary>
    /// A button that runs a command class from an assembly.
    /// </summary>
    public class PushButton : RibbonItem
    {
        public string AssemblyName { get; internal set; }

        public string ClassName { get; internal set; }
    }

    /// <summary>
    /// A button that drops down a list of buttons.
    /// </summary>
    public class PulldownButton : RibbonItem
    {
    }

    /// <summary>
    /// A pulldown whose current button can be run at once.
    /// </summary>
    public class SplitButton : PulldownButton
    {
    }

    /// <summary>
    /// The kind of a contextual help target.
    /// </summary>
    public enum ContextualHelpType
    {
        Url,
        ChmFile
    }

    /// <summary>
    /// The help that F1 opens over a ribbon item.
    /// </summary>
    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        public ContextualHelpType HelpType { get; }

        public string HelpPath { get; }
    }

    /// <summary>
    /// Describes a ribbon item before it is added.
    /// </summary>
    public class RibbonItemData
    {
        private ContextualHelp _contextualHelp;

        protected RibbonItemData(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; }

        public string Text { get; set; }

        public string ToolTip { get; set; }

        public string LongDescription { get; set; }

        public ImageSource ToolTipImage { get; set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
            _contextualHelp = contextualHelp;
        }

        public ContextualHelp GetContextualHelp() => _contextualHelp;
    }

    /// <summary>
    /// Describes a button with its images.
    /// </summary>
    public class ButtonData : RibbonItemData
    {
        protected ButtonData(string name, string text) : base(name, text) { }

        public ImageSource Image { get; set; }

        public ImageSource LargeImage { get; set; }
    }

    /// <summary>
    /// Describes a push button and the command it runs.
    /// </summary>
    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; }

        public string ClassName { get; }
    }

    /// <summary>
    /// Describes a pulldown button.
    /// </summary>
    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    /// <summary>
    /// Describes a split button.
    /// </summary>
    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
    }
}
