/*
 * The Family Manager's view model. It builds the family tree from the document, four levels deep:
 * category type ("Annotation", "Model"), category, family and family type, each level sorted by
 * name. Its quick filters only set IsVisible on family nodes and on the levels above them, as the
 * window's search and the category dialog do, so a reload is needed to bring back the full tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;

namespace LanvoRo.FamilyManager
{
    /// <summary>
    /// The quick filters of the Family Manager.
    /// </summary>
    public enum FilterFamilies
    {
        /// <summary>Families of annotation categories only.</summary>
        Annotation,

        /// <summary>Families with at least one placed instance.</summary>
        Using,

        /// <summary>Families with no placed instance.</summary>
        UnUsed
    }

    /// <summary>
    /// View model of the Family Manager window.
    /// </summary>
    public class TransferFamiliesVm
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TransferFamiliesVm"/> class over a document.
        /// </summary>
        /// <param name="doc">The document whose families are managed.</param>
        public TransferFamiliesVm(Document doc)
        {
            Doc = doc;
        }

        /// <summary>
        /// Gets the document whose families are managed.
        /// </summary>
        public Document Doc { get; }

        /// <summary>
        /// Gets the category type nodes at the top of the tree.
        /// </summary>
        public ObservableCollection<FamilyExtension> AllFamiliesExtension { get; } = new ObservableCollection<FamilyExtension>();

        /// <summary>
        /// Gets the nodes that the menu actions work on.
        /// </summary>
        public List<FamilyExtension> SelectedFamiliesExtension { get; } = new List<FamilyExtension>();

        /// <summary>
        /// Rebuilds the tree from the document's families.
        /// </summary>
        public void LoadFamiliesExtension()
        {
            AllFamiliesExtension.Clear();
            var families = new FilteredElementCollector(Doc).OfClass(typeof(Family)).Cast<Family>();
            foreach (var byCategoryType in families.GroupBy(f => f.FamilyCategory.CategoryType.ToString()).OrderBy(g => g.Key))
            {
                var categoryTypeNode = new FamilyExtension(byCategoryType.Key);
                foreach (var byCategory in byCategoryType.GroupBy(f => f.FamilyCategory.Name).OrderBy(g => g.Key))
                {
                    var categoryNode = new FamilyExtension(byCategory.Key);
                    foreach (var family in byCategory.OrderBy(f => f.Name))
                    {
                        var familyNode = new FamilyExtension(family.Name) { Family = family };
                        familyNode.Families.AddRange(family.GetFamilySymbolIds()
                            .Select(id => Doc.GetElement(id))
                            .OfType<FamilySymbol>()
                            .OrderBy(s => s.Name)
                            .Select(s => new FamilyExtension(s)));
                        categoryNode.Families.Add(familyNode);
                    }
                    categoryTypeNode.Families.Add(categoryNode);
                }
                AllFamiliesExtension.Add(categoryTypeNode);
            }
        }

        /// <summary>
        /// Shows only the families that pass the filter, and the levels above them.
        /// </summary>
        /// <param name="filter">The quick filter to apply.</param>
        public void FilterFamiliesTransfer(FilterFamilies filter = FilterFamilies.Annotation)
        {
            var usedFamilyIds = new HashSet<ElementId>(new FilteredElementCollector(Doc)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .Select(instance => instance.Symbol.Family.Id));

            Func<Family, bool> isShown;
            if (filter == FilterFamilies.Annotation)
                isShown = family => family.FamilyCategory.CategoryType == CategoryType.Annotation;
            else
                isShown = family => usedFamilyIds.Contains(family.Id) == (filter == FilterFamilies.Using);

            ShowFamilies(AllFamiliesExtension, isShown);
        }

        /// <summary>
        /// Sets IsVisible on the family nodes below the given nodes, and on each upper node as
        /// whether any node below it is shown.
        /// </summary>
        private static bool ShowFamilies(IEnumerable<FamilyExtension> nodes, Func<Family, bool> isShown)
        {
            bool anyVisible = false;
            foreach (var node in nodes)
            {
                node.IsVisible = node.Family != null ? isShown(node.Family) : ShowFamilies(node.Families, isShown);
                anyVisible |= node.IsVisible;
            }
            return anyVisible;
        }
    }
}
