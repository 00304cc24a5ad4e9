/*
 * Shows the project's families as a searchable tree in a modeless window and turns menu, button
 * and double-click actions into Revit model changes. Actions that edit the model store a lambda in
 * the shared handler's ActionToExecute and call Raise on the external event, so the edit runs
 * later inside Revit's API context rather than in the click handler. When the handler reports
 * completion, the tree is reloaded from the view model, except after a placement. Search and the
 * category dialog only change IsVisible and IsExpanded on the view model's FamilyExtension nodes,
 * which the XAML binds to item visibility and expansion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.FamilyType;
using LanvoRo.LanvoRoConnect;
using LanvoRo.Others;
using LanvoRo.RenameFamily;
using LanvoRo.WPF;

namespace LanvoRo.FamilyManager
{
    public partial class TransferFamiliesWd : Window
    {
        private readonly TransferFamiliesVm _viewModel;
        private readonly ExternalEvent _generalEvent;
        private readonly ThisApp.GeneralExternalEventHandler _generalHandler;
        /// <summary>
        /// Set after a placement request is raised; OnExecutionCompleted reads it once to skip the
        /// reload for that run and resets it to false.
        /// </summary>
        private bool _isPlaced = false;

        public TransferFamiliesWd(TransferFamiliesVm viewModel, ExternalEvent generalEvent, ThisApp.GeneralExternalEventHandler generalHandler)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            Icon = AppConfig.Instance.IconWindow;
            WindowTitle.Text = "FAMILY MANAGER - VER: " + AppConfig.AssemVersion;
            _generalEvent = generalEvent;
            _generalHandler = generalHandler;
            // The same event and handler are passed on to the type and rename dialogs, so
            // completions of their actions also arrive here and reload the tree.
            _generalHandler.ExecutionCompleted += OnExecutionCompleted;
        }

        /// <summary>
        /// External event handler for Modeless. Execute after event get executed
        /// </summary>
        private void OnExecutionCompleted(object sender, EventArgs e)
        {
            // Skip the reload after placing a family
            if (_isPlaced)
            {
                _isPlaced = false;
            }
            else
            {
                // Runs the reload and clears the selection on the window's dispatcher thread,
                // because both touch WPF controls and bound collections.
                Dispatcher.Invoke(() =>
                {
                    LoadFamiliesExtension();
                    _viewModel.SelectedFamiliesExtension.Clear();
                });
            }
        }
        /// <summary>
        /// Returns a new list copied from the view model's selection, so callers can filter it with
        /// LINQ without touching the bound collection; with one item it takes First, with none or
        /// two or more it copies all of them in order, so an empty selection gives an empty list.
        /// </summary>
        private List<FamilyExtension> GetSelectedExtensions()
        {
            List<FamilyExtension> list = new List<FamilyExtension>();
            if (_viewModel.SelectedFamiliesExtension.Count == 1)
            {
                list.Add(_viewModel.SelectedFamiliesExtension.First());
            }
            else
            {
                foreach (var familiesExtension in _viewModel.SelectedFamiliesExtension)
                {
                    list.Add(familiesExtension);
                }
            }
            return list;
        }

        /// <summary>
        /// Makes the tree's selected node the view model's selection, which the menu actions read.
        /// </summary>
        private void FamiliesTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            _viewModel.SelectedFamiliesExtension.Clear();
            if (e.NewValue is FamilyExtension selected)
            {
                _viewModel.SelectedFamiliesExtension.Add(selected);
            }
        }

        /// <summary>
        /// Selects the node pressed with the right button before its context menu opens, so the
        /// menu acts on that node. The press reaches the innermost node first and stops there.
        /// </summary>
        private void FamiliesTreeViewItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((TreeViewItem)sender).IsSelected = true;
            e.Handled = true;
        }

        private void MenuManageTypes_Click(object sender, RoutedEventArgs e)
        {
            // Each selected family is expanded into one FamilyExtension per FamilySymbol id it
            // reports; ids that don't resolve to a FamilySymbol in the document are skipped, so
            // the type dialog receives type nodes only.
            var familyExtensions = GetSelectedExtensions().Where(ext => ext.Family != null).ToList();
            List<FamilyExtension> familyTypes = new List<FamilyExtension>();
            foreach (var familyExtension in familyExtensions)
            {
                var family = familyExtension.Family;
                foreach (var symId in family.GetFamilySymbolIds())
                {
                    if (_viewModel.Doc.GetElement(symId) is FamilySymbol symbol)
                    {
                        familyTypes.Add(new FamilyExtension(symbol));
                    }
                }
            }

            // ShowDialog blocks this window until the type dialog closes; any model edits the
            // dialog makes go through the shared external event.
            var wd = new FamilyType.FamilyTypeWd(_viewModel.Doc, familyTypes, _generalEvent, _generalHandler);
            wd.ShowDialog();
        }
        private void ReNameTypes_Click(object sender, RoutedEventArgs e)
        {
            // Selected type nodes are passed straight to the same dialog that Manage Types uses,
            // without expanding anything.
            var extensions = GetSelectedExtensions().Where(ext => ext.FamilySymbol != null).ToList();

            var wd = new FamilyType.FamilyTypeWd(_viewModel.Doc, extensions, _generalEvent, _generalHandler);
            wd.ShowDialog();
        }

        private void RenameFamily_Click(object sender, RoutedEventArgs e)
        {
            var extensions = GetSelectedExtensions().Where(ext => ext.Family != null).ToList();

            var wd = new RenameFamilyInProjectWd(_viewModel, extensions, _generalEvent, _generalHandler);
            wd.ShowDialog();
        }

        private void MenuDelete_Click(object sender, RoutedEventArgs e)
        {
            // Filter selection to only Families
            var extensions = GetSelectedExtensions().Where(ext => ext.Family != null).ToList();
            if (extensions == null || extensions.Count == 0) return;

            // A single family is deleted without a prompt; only batches of two or more ask for
            // confirmation.
            if (extensions.Count > 1)
            {
                var msgBox = LanvoRoMessageBox.MyMsgBox.Show(
                    $"Delete {extensions.Count} family element(s)?",
                    string.Empty,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Warning);
                if (msgBox == MessageBoxResult.No) return;
            }

            // Ids are collected now, on the UI thread, so the lambda carries only ElementIds and
            // does not read the selection when it runs later.
            List<ElementId> idsToDelete = new List<ElementId>();
            foreach (var ext in extensions)
            {
                if (ext.Family != null)
                {
                    idsToDelete.Add(ext.Family.Id);
                }
            }

            var doc = _viewModel.Doc;
            // One transaction holds all deletes; each Delete is wrapped on its own so a failing id
            // is skipped and the rest are still committed together.
            _generalHandler.ActionToExecute = (app) =>
            {
                using (Transaction t = new Transaction(doc, "Delete Families"))
                {
                    t.Start();
                    foreach (var id in idsToDelete)
                    {
                        try
                        {
                            doc.Delete(id);
                        }
                        catch (Exception)
                        {
                            // Ignore errors for individual deletes
                        }
                    }
                    t.Commit();
                }
            };
            // Raise only queues the request; the tree refresh comes from OnExecutionCompleted once
            // the action has run.
            _generalEvent.Raise();
        }

        private void MenuFindInView_Click(object sender, RoutedEventArgs e)
        {
        }

        private void MenuDuplicate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Filter selection to only FamilySymbols (Types)
                var extensions = GetSelectedExtensions().Where(ext => ext.FamilySymbol != null).ToList();
                if (extensions.Count == 0) return;

                if (extensions.Count > 1)
                {
                    var msgBox = LanvoRoMessageBox.MyMsgBox.Show(
                        $"Duplicate {extensions.Count} Types?", 
                        string.Empty, 
                        MessageBoxButton.YesNo, 
                        MessageBoxImage.Warning);
                    if (msgBox == MessageBoxResult.No) return;
                }

                var idsToDuplicate = extensions.Select(ex => ex.FamilySymbol.Id).ToList();
                _generalHandler.ActionToExecute = (app) =>
                {
                    List<FamilyExtension> newFams = new List<FamilyExtension>();
                    // Names of every FamilySymbol in the document are read once, inside the
                    // action, and serve as the set of taken names for the whole batch.
                    var currentTypeNames = new FilteredElementCollector(_viewModel.Doc)
                        .OfClass(typeof(FamilySymbol))
                        .WhereElementIsElementType()
                        .Select(x => x.Name)
                        .ToList();

                    using (Transaction t = new Transaction(_viewModel.Doc, "Duplicate Family Type"))
                    {
                        t.Start();
                        // Attach the failure preprocessor
                        FailureHandlingOptions options = t.GetFailureHandlingOptions();
                        options.SetFailuresPreprocessor(new DeleteWarningSuper());
                        t.SetFailureHandlingOptions(options);

                        foreach (var id in idsToDuplicate)
                        {
                            if (!(_viewModel.Doc.GetElement(id) is FamilySymbol originalSymbol)) continue;

                            // Picks the lowest free numeric suffix: for base "600x900" with
                            // "600x900 1" and "600x900 2" already taken, the loop stops at
                            // "600x900 3".
                            string baseName = originalSymbol.Name;
                            int i = 1;
                            string newTypeName = $"{baseName} {i}";

                            while (currentTypeNames.Contains(newTypeName))
                            {
                                i++;
                                newTypeName = $"{baseName} {i}";
                            }

                            // A failed Duplicate leaves the name unused and the loop moves to the
                            // next id; the transaction still commits the other duplicates.
                            try
                            {
                                var newFamSym = (FamilySymbol)originalSymbol.Duplicate(newTypeName);
                                // Recording the new name means a second selected type with the
                                // same base name gets the next suffix instead of the same one.
                                currentTypeNames.Add(newTypeName);
                                newFams.Add(new FamilyExtension(newFamSym));
                            }
                            catch (Exception)
                            {
                                // ignore error
                            }
                        }

                        t.Commit();
                    }
                };
                _generalEvent.Raise();
            }
            catch (Exception ex)
            {
                // Only exceptions thrown while preparing and raising the request land here; the
                // lambda runs later, outside this try.
                new ShowError(ex).Show();
            }
        }

        private void DeleteType_Click(object sender, RoutedEventArgs e)
        {
            // Filter selection to only Family Types
            var extensions = GetSelectedExtensions().Where(ext => ext.FamilySymbol != null).ToList();
            if (extensions == null || extensions.Count == 0) return;

            if (extensions.Count > 1)
            {
                var msgBox = LanvoRoMessageBox.MyMsgBox.Show(
                    $"Delete {extensions.Count} family type(s)?", 
                    string.Empty, 
                    MessageBoxButton.YesNo, 
                    MessageBoxImage.Warning);
                if (msgBox == MessageBoxResult.No) return;
            }

            // Same flow as MenuDelete_Click but with FamilySymbol ids: one type is deleted without
            // a prompt, a failing id is skipped, and the rest commit in one transaction.
            List<ElementId> idsToDelete = new List<ElementId>();
            foreach (var ext in extensions)
            {
                if (ext.FamilySymbol != null)
                {
                    idsToDelete.Add(ext.FamilySymbol.Id);
                }
            }

            var doc = _viewModel.Doc;
            _generalHandler.ActionToExecute = (app) =>
            {
                using (Transaction t = new Transaction(doc, "Delete Families"))
                {
                    t.Start();
                    foreach (var id in idsToDelete)
                    {
                        try
                        {
                            doc.Delete(id);
                        }
                        catch (Exception)
                        {
                            // Ignore errors for individual deletes
                        }
                    }
                    t.Commit();
                }
            };
            _generalEvent.Raise();
        }

        /// <summary>
        /// Strips diacritics so search compares base letters. Đ and đ are replaced first because
        /// they are separate letters, not a base letter plus a mark; FormD then splits accented
        /// characters into base plus combining marks, NonSpacingMark characters are dropped, and
        /// the rest is recomposed, so "Đèn" becomes "Den". Null or whitespace input is returned
        /// unchanged.
        /// </summary>
        private static string RemoveVietnameseSigns(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return text;
            text = text.Replace("Đ", "D").Replace("đ", "d");
            string normalizedString = text.Normalize(NormalizationForm.FormD);
            var sb = new StringBuilder();
            foreach (char c in normalizedString)
            {
                var unicodeCategory = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c);
                if (unicodeCategory != System.Globalization.UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(c);
                }
            }
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var rawInput = SearchBox.Text.Trim();
            // The keyword and every node name go through the same accent stripping and ToLower, so
            // typing "cua" matches "Cửa".
            var cleanInput = RemoveVietnameseSigns(rawInput).ToLower();
            FilterTree(_viewModel.AllFamiliesExtension, cleanInput);
        }

        /// <summary>
        /// Recursively sets IsVisible on every node and returns whether any node at this level is
        /// visible. A node shows if its name contains the keyword, if an ancestor matched
        /// (forceVisible) or if a descendant matched; with "door", a category "Doors" shows all its
        /// children, while a category "Model" shows only because its child "Door A" matched. An
        /// empty keyword makes every node visible.
        /// </summary>
        private bool FilterTree(IEnumerable<FamilyExtension> items, string keywordUnsign, bool forceVisible = false)
        {
            if (items == null) return false;
            bool anyVisible = false;
            foreach (var item in items)
            {
                string itemNameUnsign = RemoveVietnameseSigns(item.Name ?? "").ToLower();
                bool isMatch = string.IsNullOrEmpty(keywordUnsign) || itemNameUnsign.Contains(keywordUnsign);
                bool isAncestorMatch = isMatch || forceVisible;
                bool hasChildMatch = FilterTree(item.Families, keywordUnsign, isAncestorMatch);
                // This overwrites any IsVisible that the category dialog set, for every node
                // reached.
                item.IsVisible = isMatch || forceVisible || hasChildMatch;
                if (item.IsVisible)
                {
                    anyVisible = true;
                    // A node expands only to reveal a matching descendant; a node that matched by
                    // itself keeps its current expansion.
                    if (!string.IsNullOrEmpty(keywordUnsign) && hasChildMatch)
                    {
                        item.IsExpanded = true;
                    }
                }
            }
            return anyVisible;
        }

        private void BtnClearSearch_Click(object sender, RoutedEventArgs e)
        {
            // Setting the text raises TextChanged, which reruns FilterTree with an empty keyword
            // and makes every node visible.
            SearchBox.Text = string.Empty;
            SearchBox.Focus();
        }

        private void SearchBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter clears the search instead of confirming it; Handled stops the key from being
            // routed further.
            if (e.Key == Key.Enter)
            {
                SearchBox.Text = string.Empty;
                e.Handled = true;
            }
        }

        private void btnPlaceFamily_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only type nodes are placed, meaning a node with a FamilySymbol but no Family;
            // double-clicking a family or category node does nothing here.
            if (!(FamiliesTreeView.SelectedItem is FamilyExtension selectedExtension)) return;

            if (selectedExtension.FamilySymbol != null && selectedExtension.Family == null)
            {
                var symbolToPlace = selectedExtension.FamilySymbol;
                // The window is hidden so the user can pick a point in the model, and the lambda
                // shows it again after the prompt ends.
                Hide();
                _generalHandler.ActionToExecute = (app) =>
                {
                    var uiDoc = app.ActiveUIDocument;
                    var doc = uiDoc.Document;

                    // Ensure Symbol is Activated before placement
                    if (!symbolToPlace.IsActive)
                    {
                        // Activation gets its own committed transaction because
                        // PromptForFamilyInstancePlacement has to run with no transaction open.
                        using (Transaction t = new Transaction(doc, "Activate Family Symbol"))
                        {
                            t.Start();
                            symbolToPlace.Activate();
                            doc.Regenerate();
                            t.Commit();
                        }
                    }

                    try
                    {
                        // Prompt for placement
                        uiDoc.PromptForFamilyInstancePlacement(symbolToPlace);
                    }
                    catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                    {
                        // User pressed Escape
                    }
                    catch (Exception ex)
                    {
                        LanvoRoMessageBox.MyMsgBox.Show(ex.Message, "LanvoRo Notification!", MessageBoxButton.OK, MessageBoxImage.None);
                    }

                    // Show and Activate go through the dispatcher so the window comes back on its
                    // own thread after a placement, a cancel or an error.
                    Dispatcher.Invoke(() =>
                    {
                        Show();
                        Activate();
                    });
                };

                _generalEvent.Raise();
                e.Handled = true;
                // The action runs only when Revit processes the queued event, so setting the flag
                // here still comes before the completion that reads it.
                _isPlaced = true;
            }
        }

        /// <summary>
        /// Default Filter: Only show Annotations DataContext.
        /// </summary>
        private void Annotation_Filter(object sender, RoutedEventArgs e)
        {
            // Calls FilterFamiliesTransfer with its default argument, while the Using and Unused
            // buttons pass an explicit FilterFamilies value.
            _viewModel.FilterFamiliesTransfer();
        }

        private void Using_Filter(object sender, RoutedEventArgs e)
        {
            _viewModel.FilterFamiliesTransfer(FilterFamilies.Using);
        }

        private void UnUsed_Filter(object sender, RoutedEventArgs e)
        {
            _viewModel.FilterFamiliesTransfer(FilterFamilies.UnUsed);
        }

        private void Reload_Click(object sender, RoutedEventArgs e)
        {
            LoadFamiliesExtension();
        }

        private void LoadFamiliesExtension()
        {
            // The waiting window is owned by and centered on this window; Owner requires a window
            // that has already been shown, so this can only run from Loaded onward.
            var status = new WaitingWindow();
            status.Owner = this;
            status.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            status.Show();
            // When the box held text, clearing it raises TextChanged first, so FilterTree runs
            // with an empty keyword over the current list before the view model reloads it.
            SearchBox.Text = string.Empty;
            // The load runs synchronously on the UI thread, and the waiting window is closed as
            // soon as it returns.
            _viewModel.LoadFamiliesExtension();
            status.Close();
        }

        private void BtnAdvancedFilter_Click(object sender, RoutedEventArgs e)
        {
            var filterWd = new CategoryFilter.CategoryFilterWd(_viewModel.AllFamiliesExtension);
            filterWd.Owner = this;
            // Only an OK result writes back; Cancel leaves every extension unchanged, because the
            // dialog edits its own FilterNode copies.
            if (filterWd.ShowDialog() == true)
            {
                foreach (var cat in filterWd.FilterItems)
                {
                    bool isCatVisible = false;
                    // Checks are copied onto the original extensions so the next dialog opens with
                    // the same state.
                    cat.OriginalExtension.IsCategoryChecked = cat.IsChecked;
                    foreach (var fam in cat.Children)
                    {
                        FamilyExtension ext = fam.OriginalExtension;
                        ext.IsCategoryChecked = fam.IsChecked;
                        ext.IsVisible = fam.IsChecked;
                        if (ext.IsVisible)
                        {
                            isCatVisible = true;
                        }
                    }

                    // A category stays visible only if at least one child is checked, whatever its
                    // own check says; a category with no children is hidden.
                    cat.OriginalExtension.IsVisible = isCatVisible;
                }
            }
        }

        #region Event
        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The window has no system chrome, so this border acts as the title bar: a
            // double-click toggles maximize, and a single press starts DragMove, which needs the
            // left button held, as it is here. Passing null is fine because BtnMaximize_Click
            // reads neither argument.
            if (e.ClickCount == 2)
            {
                BtnMaximize_Click(sender, null);
            }
            else
            {
                DragMove();
            }
        }

        private void BtnMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BtnMaximize_Click(object sender, RoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        private void TransferFamiliesWd_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The first load happens here rather than in the constructor, so the waiting window
            // can take this shown window as its Owner.
            LoadFamiliesExtension();
        }
    }
}
