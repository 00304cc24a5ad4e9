/*
 * Opens a modal filter window over the current Revit selection and turns that selection into a
 * checkable tree with category, parameter and value levels. Execute copies the picked element IDs,
 * clears the live selection and gives the IDs to both the window and BuildTreeData. Every node at
 * all three levels gets the window's UpdateSelectionRealTime as its RequestRevitUpdate callback,
 * which TreeNode invokes after a user changes a check. TreeNode keeps parent and child check
 * states consistent, and MainViewModel hides and expands nodes as the search text changes. Only
 * value nodes carry element IDs.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.LanvoRoMessageBox;
using LanvoRo.LanvoRoConnect;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace LanvoRo.SelectionFilter
{
    /// <summary>
    /// Represents the entry point for filtering Revit selections based on category and parameter criteria.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ShowFilterCommand : IExternalCommand
    {
        private UIDocument _uidoc;
        private List<TreeNode> _treeData;
        private MainViewModel _viewModel;

        /// <summary>
        /// Executes the command to filter Revit selections and display the filter window.
        /// </summary>
        /// <param name="commandData">The Revit command data containing application and document references.</param>
        /// <param name="message">Output message to display in case of errors.</param>
        /// <param name="elements">Element set affected by the command.</param>
        /// <returns>A Result indicating success or failure of the command.</returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiapp = commandData.Application;
            var uidoc = uiapp.ActiveUIDocument;
            // The IDs are copied into a list before the selection is cleared below, so the window
            // and the tree keep the original set after the live selection is emptied.
            var originalSelection = uidoc.Selection.GetElementIds().ToList();

            // With nothing selected, the command shows a notice and returns Failed without opening
            // the window. The message argument is left unchanged.
            if (originalSelection.Count == 0)
            {
                MyMsgBox.Show("Please select at least one object in Revit before using the command!", "LanvoRo Notification!", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);
                return Result.Failed;
            }

            // Deselect all elements but retain data for the window
            uidoc.Selection.SetElementIds(new List<ElementId>());

            var window = new FilterWindow
            {
                UiDoc = uidoc,
                OriginalSelection = originalSelection
            };

            // The tree is built before the window is shown, and every node is wired to the
            // window's UpdateSelectionRealTime.
            var viewModel = new MainViewModel
            {
                Categories = BuildTreeData(uidoc, originalSelection, window.UpdateSelectionRealTime)
            };

            // Automatically expand the first category if only one is available
            if (viewModel.Categories.Count == 1)
            {
                viewModel.Categories[0].IsExpanded = true;
            }

            window.DataContext = viewModel;
            // ShowDialog blocks until the window is closed. Only then is the usage service created
            // and Succeeded returned, whatever the user did in the window.
            window.ShowDialog();

            // Store plugin usage data
            new PluginActivityService(uiapp, "SelectionFilter");

            return Result.Succeeded;
        }

        /// <summary>
        /// Builds the tree structure for displaying categories and parameters in the filter window.
        /// </summary>
        /// <param name="uidoc">The active Revit UI document.</param>
        /// <param name="originalSelection">List of originally selected element IDs.</param>
        /// <param name="updateRevitAction">Action to update Revit selection when tree data changes.</param>
        /// <returns>A list of tree nodes representing the filter hierarchy.</returns>
        public List<TreeNode> BuildTreeData(UIDocument uidoc, List<ElementId> originalSelection, Action updateRevitAction)
        {
            var doc = uidoc.Document;

            // Get the actual elements from the IDs
            var elements = originalSelection
                .Select(id => doc.GetElement(id))
                .ToList();

            var result = new List<TreeNode>();

            // Elements without a category are grouped under the name "<None>". Each group becomes
            // one category node.
            var categories = elements
                .GroupBy(e => e.Category?.Name ?? "<None>");

            foreach (var catGroup in categories)
            {
                var catNode = new TreeNode
                {
                    Name = catGroup.Key,
                    RequestRevitUpdate = updateRevitAction
                };

                var catElements = catGroup.ToList();
                // Candidate parameters come only from the first element of the category. A
                // parameter that other elements have but the first one lacks never appears.
                var paramList = catElements.First().Parameters;

                foreach (Parameter sampleParam in paramList)
                {
                    // Parameters with StorageType.None hold no value and are skipped. Parameters
                    // with a blank definition name are skipped too.
                    if (sampleParam.StorageType == StorageType.None)
                        continue;

                    string paramName = sampleParam.Definition.Name;
                    if (string.IsNullOrWhiteSpace(paramName))
                        continue;

                    // A parameter is kept only when two things hold: every element in the category
                    // has a parameter with that name (found by LookupParameter), and at least one
                    // of them has a non-blank value. Example: three walls with Comments "A", blank
                    // and "A" keep a Comments node. If one wall had no Comments parameter at all,
                    // the node would be dropped.
                    bool paramExistsInAll = true;
                    bool paramHasValue = false;

                    foreach (var e in catElements)
                    {
                        var p = e.LookupParameter(paramName);
                        if (p == null)
                        {
                            paramExistsInAll = false;
                            break;
                        }

                        // AsValueString gives the formatted display text. AsString is used when it
                        // returns null.
                        string valStr = p.AsValueString() ?? p.AsString();
                        if (!string.IsNullOrWhiteSpace(valStr))
                            paramHasValue = true;
                    }

                    if (paramExistsInAll && paramHasValue)
                    {
                        var paramNode = new TreeNode
                        {
                            Name = paramName,
                            Parent = catNode,
                            RequestRevitUpdate = updateRevitAction
                        };

                        // The lookup cannot return null here, because the loop above confirmed
                        // that every element has the parameter. All blank values share the
                        // "<Empty>" group. Example: Comments values "A", blank and "A" give two
                        // value nodes, "A" with two element IDs and "<Empty>" with one.
                        var valueGroups = catElements.GroupBy(e =>
                        {
                            var p = e.LookupParameter(paramName);
                            string valStr = p.AsValueString() ?? p.AsString();
                            return string.IsNullOrWhiteSpace(valStr) ? "<Empty>" : valStr;
                        });

                        // Values are ordered as text with the default string comparer, so "10"
                        // sorts before "9".
                        foreach (var valGroup in valueGroups.OrderBy(g => g.Key))
                        {
                            // Only value nodes carry element IDs. One element appears under every
                            // parameter node it qualifies for, so it can be reached through many
                            // branches.
                            var valueNode = new TreeNode
                            {
                                Name = valGroup.Key,
                                Parent = paramNode,
                                ElementIds = valGroup.Select(e => e.Id).ToList(),
                                RequestRevitUpdate = updateRevitAction
                            };
                            paramNode.Children.Add(valueNode);
                        }

                        catNode.Children.Add(paramNode);
                    }
                }

                // A category whose parameters were all rejected gets no node. Parameter nodes are
                // sorted by name before the category is added.
                if (catNode.Children.Count > 0)
                {
                    catNode.Children = catNode.Children.OrderBy(p => p.Name).ToList();
                    result.Add(catNode);
                }
            }

            return result.OrderBy(c => c.Name).ToList();
        }
    }

    /// <summary>
    /// Represents a node in the tree view for category, parameter, or value selection.
    /// </summary>
    public class TreeNode : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the display name of the node (e.g., category, parameter, or value name).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the IDs of elements associated with this node.
        /// </summary>
        public List<ElementId> ElementIds { get; set; } = new List<ElementId>();

        /// <summary>
        /// Gets or sets the child nodes of this node.
        /// </summary>
        public List<TreeNode> Children { get; set; } = new List<TreeNode>();

        /// <summary>
        /// Gets or sets the parent node of this node.
        /// </summary>
        public TreeNode Parent { get; set; }

        /// <summary>
        /// Gets or sets whether the node is visible in the tree view.
        /// </summary>
        private bool _isVisible = true;

        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        /// <summary>
        /// Gets or sets whether the node is expanded in the tree view.
        /// </summary>
        private bool _isExpanded;

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        /// <summary>
        /// Gets or sets whether the node is checked (included in the filter).
        /// </summary>
        private bool? _isChecked = false;

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                // The setter maps null to false, so a user click can only check or uncheck. The
                // mixed null state is produced only by VerifyCheckState.
                bool? newVal = value == true ? true : false;
                if (_isChecked != newVal)
                {
                    SetCheckState(newVal, true, true);
                    // RequestRevitUpdate is invoked once, on the node the user changed, after all
                    // descendants and ancestors have been updated. The cascaded SetCheckState
                    // calls never invoke it.
                    RequestRevitUpdate?.Invoke();
                }
            }
        }

        /// <summary>
        /// Sets the check state of the node and optionally updates child and parent nodes.
        /// </summary>
        /// <param name="value">The new check state value.</param>
        /// <param name="updateChildren">Whether to update child nodes.</param>
        /// <param name="updateParent">Whether to update parent nodes.</param>
        public void SetCheckState(bool? value, bool updateChildren, bool updateParent)
        {
            // Returning on an unchanged value ends both recursions. A child already in the target
            // state is not visited again, and the upward walk stops at the first ancestor whose
            // state does not change.
            if (_isChecked == value) return;
            _isChecked = value;
            OnPropertyChanged(nameof(IsChecked));

            // Only true or false is pushed down, so a mixed state never overwrites children.
            // updateParent is false so that children do not make this node re-verify once per
            // child.
            if (updateChildren && _isChecked.HasValue)
            {
                foreach (var child in Children) child.SetCheckState(_isChecked, true, false);
            }
            if (updateParent && Parent != null) Parent.VerifyCheckState();
        }

        /// <summary>
        /// Verifies and updates the check state of the node based on its children.
        /// </summary>
        public void VerifyCheckState()
        {
            // The result is the state shared by all children, or null when they differ or when
            // there are no children. Example: a parameter node with three values, two of them
            // checked, becomes null. Checking the third makes it true, and its category becomes
            // true if all sibling parameters are true.
            bool? state = null;
            if (Children.Count > 0)
            {
                state = Children[0].IsChecked;
                for (int i = 1; i < Children.Count; i++)
                {
                    if (state != Children[i].IsChecked)
                    {
                        state = null;
                        break;
                    }
                }
            }
            // updateChildren is false so that a computed state never overwrites the children it
            // was derived from.
            SetCheckState(state, false, true);
        }

        /// <summary>
        /// Occurs when a property value changes, notifying observers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets or sets the action to update the Revit selection when the check state changes.
        /// </summary>
        public Action RequestRevitUpdate { get; set; }
    }

    /// <summary>
    /// View model for the main filter window, managing filter data and search functionality.
    /// </summary>
    public class MainViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets or sets the list of tree nodes representing categories, parameters, and values.
        /// </summary>
        public List<TreeNode> Categories { get; set; }

        private string _searchText;

        /// <summary>
        /// Gets or sets the search text for filtering tree nodes.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged(nameof(SearchText));
                // ApplySearch runs on every change of SearchText, so each keystroke re-evaluates
                // the whole tree.
                ApplySearch();
            }
        }

        /// <summary>
        /// Applies the search filter to tree nodes, updating visibility and expansion states.
        /// </summary>
        private void ApplySearch()
        {
            // Matching is a case-insensitive substring test that uses current-culture lowercasing.
            // A null or empty search becomes "", which every name contains, so clearing the search
            // shows all nodes again.
            string lowerSearch = SearchText?.ToLower() ?? "";

            foreach (var catNode in Categories)
            {
                bool anyParamVisible = false;
                foreach (var paramNode in catNode.Children)
                {
                    // A matching parameter name makes all of its values visible. Otherwise a value
                    // is shown only if its own text matches. Example: "fire" shows every value
                    // under "Fire Rating", but under "Comments" it shows only a value such as
                    // "Fire door".
                    bool nameMatches = paramNode.Name.ToLower().Contains(lowerSearch);
                    bool anyValueVisible = false;

                    foreach (var valueNode in paramNode.Children)
                    {
                        bool valMatches = valueNode.Name.ToLower().Contains(lowerSearch);
                        if (nameMatches || valMatches)
                        {
                            valueNode.IsVisible = true;
                            anyValueVisible = true;
                        }
                        else
                        {
                            valueNode.IsVisible = false;
                        }
                    }

                    // Category names are never tested, so a category is visible only through its
                    // parameters. Visibility changes never touch IsChecked.
                    paramNode.IsVisible = nameMatches || anyValueVisible;

                    if (paramNode.IsVisible)
                    {
                        anyParamVisible = true;
                        // Nodes are expanded only while search text is present, and nothing here
                        // collapses them once the search is cleared.
                        if (!string.IsNullOrEmpty(lowerSearch))
                        {
                            catNode.IsExpanded = true;
                            paramNode.IsExpanded = true;
                        }
                    }
                }

                catNode.IsVisible = anyParamVisible;
            }
        }

        /// <summary>
        /// Occurs when a property value changes, notifying observers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
