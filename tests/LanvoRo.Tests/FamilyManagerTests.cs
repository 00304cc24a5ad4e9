/*
 * Tests of the Family Manager below its windows: the family tree and quick filters of
 * TransferFamiliesVm, the shared external event handler, the warning-deleting preprocessor and the
 * check cascade of the category dialog.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.CategoryFilter;
using LanvoRo.FamilyManager;
using LanvoRo.Others;
using LanvoRo.ThisApp;
using Xunit;

namespace LanvoRo.Tests
{
    public class FamilyManagerTests
    {
        private readonly Document _doc = new Document();
        private readonly TransferFamiliesVm _viewModel;

        /// <summary>
        /// A fixture with two Model categories and one Annotation category. Only the 900x2100 type
        /// of Single and the Tag type have placed instances, so Single and Tag count as used while
        /// Double and Casement do not. The tree must be loaded before any test reads
        /// AllFamiliesExtension.
        /// </summary>
        public FamilyManagerTests()
        {
            var doors = new Category("Doors", CategoryType.Model);
            var windows = new Category("Windows", CategoryType.Model);
            var tags = new Category("Door Tags", CategoryType.Annotation);
            var single = new Family(_doc, "Single", doors);
            // One placed type is enough to mark the whole family as used. The 800x2100 type below
            // stays unplaced, yet Single passes the Using filter and fails UnUsed.
            new FamilyInstance(new FamilySymbol(single, "900x2100"));
            new FamilySymbol(single, "800x2100");
            new FamilySymbol(new Family(_doc, "Double", doors), "1800x2100");
            new FamilySymbol(new Family(_doc, "Casement", windows), "600x900");
            new FamilyInstance(new FamilySymbol(new Family(_doc, "Tag", tags), "Standard"));
            _viewModel = new TransferFamiliesVm(_doc);
            _viewModel.LoadFamiliesExtension();
        }

        /// <summary>
        /// Flattens the third level of the tree (category type, then category, then family) in tree
        /// order, so the expected family names in the tests follow that order.
        /// </summary>
        private IEnumerable<FamilyExtension> Families =>
            _viewModel.AllFamiliesExtension.SelectMany(t => t.Families).SelectMany(c => c.Families);

        [Fact]
        public void LoadFamiliesExtension_BuildsFourSortedLevels()
        {
            var tree = _viewModel.AllFamiliesExtension;
            // Names sort at every level, so Annotation comes first and the Model node is at index
            // 1. Within Doors, Double sorts before Single.
            Assert.Equal(new[] { "Annotation", "Model" }, tree.Select(t => t.Name));
            var model = tree[1];
            Assert.Equal(new[] { "Doors", "Windows" }, model.Families.Select(c => c.Name));
            var doors = model.Families[0];
            Assert.Equal(new[] { "Double", "Single" }, doors.Families.Select(f => f.Name));
            var single = doors.Families[1];
            Assert.Equal("Single", single.Family.Name);
            Assert.Equal(new[] { "800x2100", "900x2100" }, single.Families.Select(s => s.CurName));
            // Type nodes at the fourth level carry a FamilySymbol but no Family, and category
            // nodes carry neither.
            Assert.All(single.Families, s => Assert.Null(s.Family));
            Assert.All(single.Families, s => Assert.NotNull(s.FamilySymbol));
            Assert.Null(doors.Family);
        }

        /// <summary>
        /// Expected lists are in tree order. For Using, Tag under Annotation comes before Single
        /// under Model; for UnUsed, Double under Doors comes before Casement under Windows.
        /// </summary>
        [Theory]
        [InlineData(FilterFamilies.Annotation, new[] { "Tag" }, new[] { "Annotation" })]
        [InlineData(FilterFamilies.Using, new[] { "Tag", "Single" }, new[] { "Annotation", "Model" })]
        [InlineData(FilterFamilies.UnUsed, new[] { "Double", "Casement" }, new[] { "Model" })]
        public void FilterFamiliesTransfer_ShowsPassingFamiliesAndTheirParents(
            FilterFamilies filter, string[] shownFamilies, string[] shownCategoryTypes)
        {
            _viewModel.FilterFamiliesTransfer(filter);

            Assert.Equal(shownFamilies, Families.Where(f => f.IsVisible).Select(f => f.Name));
            Assert.Equal(shownCategoryTypes, _viewModel.AllFamiliesExtension.Where(t => t.IsVisible).Select(t => t.Name));
            var categories = _viewModel.AllFamiliesExtension.SelectMany(t => t.Families);
            // A category is shown exactly when at least one of its families is. Under the
            // Annotation filter, both Doors and Windows are hidden.
            Assert.All(categories, c => Assert.Equal(c.Families.Any(f => f.IsVisible), c.IsVisible));
        }

        [Fact]
        public void GeneralExternalEventHandler_RunsRaisedActionThenCompletes()
        {
            var app = new UIApplication(new UIDocument(_doc));
            var handler = new GeneralExternalEventHandler();
            var steps = new List<string>();
            handler.ActionToExecute = a => steps.Add(a == app ? "action" : "wrong app");
            handler.ExecutionCompleted += (s, e) => steps.Add("completed");

            ExternalEvent.Create(handler).Raise();
            // Raise only queues the handler; nothing runs until the host loop calls ExecutePending
            // with the application.
            Assert.Empty(steps);
            ExternalEvent.ExecutePending(app);

            // The action must receive the same UIApplication that ExecutePending was given, and
            // ExecutionCompleted must fire after the action, not before.
            Assert.Equal(new[] { "action", "completed" }, steps);
        }

        [Fact]
        public void DeleteWarningSuper_DeletesWarningsAndKeepsErrors()
        {
            var error = new FailureMessageAccessor(FailureSeverity.Error, "error");
            var failures = new FailuresAccessor(new[]
            {
                new FailureMessageAccessor(FailureSeverity.Warning, "first"),
                error,
                new FailureMessageAccessor(FailureSeverity.Warning, "second")
            });

            var result = new DeleteWarningSuper().PreprocessFailures(failures);

            Assert.Equal(FailureProcessingResult.Continue, result);
            // The error is kept by reference and both warnings are removed, whether they stand
            // before or after it, and processing still reports Continue.
            Assert.Equal(new[] { error }, failures.GetFailureMessages());
        }

        [Fact]
        public void FilterNode_CategoryCheckCascadesDown_ChildNeverChangesParent()
        {
            var child = new FilterNode { Name = "Doors" };
            var other = new FilterNode { Name = "Windows" };
            var category = new FilterNode { Name = "Model", Children = { child, other } };

            category.IsChecked = false;
            Assert.False(child.IsChecked);
            Assert.False(other.IsChecked);

            // A child's check does not flow up: the category stays unchecked and the sibling is
            // untouched. This is unlike TreeNode in the Selection Filter, whose cascade runs both
            // ways.
            child.IsChecked = true;
            Assert.False(category.IsChecked);
            Assert.False(other.IsChecked);
        }
    }
}
