/*
 * The Selection Filter's window: a search box over the category, parameter and value tree that
 * ShowFilterCommand builds. Every check the user changes calls UpdateSelectionRealTime, which
 * makes Revit's selection the elements of the checked value nodes at once.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace LanvoRo.SelectionFilter
{
    /// <summary>
    /// Window showing the filter tree of a <see cref="MainViewModel"/>.
    /// </summary>
    public partial class FilterWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FilterWindow"/> class.
        /// </summary>
        public FilterWindow()
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;
        }

        /// <summary>
        /// Gets or sets the document whose selection the window sets.
        /// </summary>
        public UIDocument UiDoc { get; set; }

        /// <summary>
        /// Gets or sets the ids that were selected when the command started.
        /// </summary>
        public List<ElementId> OriginalSelection { get; set; }

        /// <summary>
        /// Sets Revit's selection to the elements of every checked value node, each once.
        /// </summary>
        public void UpdateSelectionRealTime()
        {
            var ids = ((MainViewModel)DataContext).Categories
                .SelectMany(category => category.Children)
                .SelectMany(parameter => parameter.Children)
                .Where(value => value.IsChecked == true)
                .SelectMany(value => value.ElementIds)
                .Distinct()
                .ToList();
            UiDoc.Selection.SetElementIds(ids);
        }
    }
}
