/*
 * Tests of the Selection Filter below its window: the tree that ShowFilterCommand builds from a
 * selection, the check cascade of TreeNode, the search of MainViewModel and the usage record.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.LanvoRoConnect;
using LanvoRo.SelectionFilter;
using Xunit;

namespace LanvoRo.Tests
{
    public class SelectionFilterTests
    {
        private readonly Document _doc = new Document();
        private readonly Category _walls = new Category("Walls", CategoryType.Model);

        private Element Wall(params (string Name, string Value)[] parameters)
        {
            var wall = new Element(_doc, _walls);
            foreach (var (name, value) in parameters)
                wall.Parameters.Insert(new Parameter(name, StorageType.String, value));
            return wall;
        }

        /// <summary>
        /// Builds the tree over the given elements in the given order. onUpdate may be null when a
        /// test does not count update requests.
        /// </summary>
        private List<TreeNode> Build(System.Action onUpdate, params Element[] selected) =>
            new ShowFilterCommand().BuildTreeData(
                new UIDocument(_doc), selected.Select(e => e.Id).ToList(), onUpdate);

        [Fact]
        public void BuildTreeData_KeepsSharedParametersWithValues_Sorted()
        {
            var w1 = Wall(("Mark", "1"), ("Comments", "A"), ("Phase", " "));
            w1.Parameters.Insert(new Parameter("Volume", StorageType.None, "9"));
            var w2 = Wall(("Mark", "2"), ("Comments", ""), ("Phase", ""), ("Extra", "z"));
            var w3 = Wall(("Mark", "10"), ("Comments", "A"), ("Phase", ""));
            var loose = new Element(_doc, null);
            loose.Parameters.Insert(new Parameter("Length", StorageType.Double, "1200"));

            // The walls are passed in the order w3, w1, w2, and element ids inside a value node
            // come back in that order.
            var tree = Build(null, w3, loose, w1, w2);

            // Elements without a category are grouped under <None>. Angle-bracket labels sort
            // before names that start with a letter.
            Assert.Equal(new[] { "<None>", "Walls" }, tree.Select(c => c.Name));
            Assert.Equal("1200", tree[0].Children.Single().Children.Single().Name);
            var walls = tree[1];
            // Extra and Volume exist on one wall only, so they are dropped. Phase is on every wall
            // but holds only blank or space-only values, so it is dropped too.
            Assert.Equal(new[] { "Comments", "Mark" }, walls.Children.Select(p => p.Name));
            var comments = walls.Children[0];
            // The empty Comments value of w2 becomes <Empty>, and both A values share one node
            // holding w3 then w1.
            Assert.Equal(new[] { "<Empty>", "A" }, comments.Children.Select(v => v.Name));
            Assert.Equal(new[] { w3.Id, w1.Id }, comments.Children[1].ElementIds);
            // Mark values sort as text, not as numbers: 1, 10, 2.
            Assert.Equal(new[] { "1", "10", "2" }, walls.Children[1].Children.Select(v => v.Name));
            Assert.Same(walls, comments.Parent);
            Assert.Same(comments, comments.Children[0].Parent);
        }

        [Fact]
        public void TreeNode_CheckCascadesBothWays_AndRequestsOneUpdatePerUserChange()
        {
            int updates = 0;
            var tree = Build(() => updates++, Wall(("Mark", "1")), Wall(("Mark", "2")));
            var category = tree.Single();
            var mark = category.Children.Single();

            mark.Children[0].IsChecked = true;
            // With one of two values checked, both the parameter and the category turn
            // indeterminate (null).
            Assert.Null(mark.IsChecked);
            Assert.Null(category.IsChecked);

            mark.Children[1].IsChecked = true;
            Assert.True(mark.IsChecked);
            Assert.True(category.IsChecked);

            category.IsChecked = false;
            Assert.All(mark.Children, v => Assert.False(v.IsChecked));
            Assert.False(mark.IsChecked);

            category.IsChecked = false;
            // Three user changes gave three update requests. The cascaded changes to parents and
            // children add none, and setting the category to the false it already holds adds none.
            Assert.Equal(3, updates);
        }

        [Fact]
        public void SearchText_ShowsParameterMatchesWhole_ValueMatchesAlone_AndClears()
        {
            var viewModel = new MainViewModel
            {
                Categories = Build(null,
                    Wall(("Fire Rating", "1 hr"), ("Comments", "Fire door")),
                    Wall(("Fire Rating", "2 hr"), ("Comments", "Plain")))
            };
            var walls = viewModel.Categories.Single();
            // Parameters sort by name, so Comments comes before Fire Rating.
            var comments = walls.Children[0];
            var fireRating = walls.Children[1];

            // Matching ignores case. Fire Rating matches by name, so all its values show. Under
            // Comments, only the Fire door value matches and shows alone, and the category is
            // expanded.
            viewModel.SearchText = "FIRE";
            Assert.All(fireRating.Children, v => Assert.True(v.IsVisible));
            Assert.Equal(new[] { true, false }, comments.Children.Select(v => v.IsVisible));
            Assert.True(walls.IsExpanded);

            viewModel.SearchText = "nothing";
            // With no match anywhere, the whole category hides; an empty search then restores
            // every value.
            Assert.False(walls.IsVisible);

            viewModel.SearchText = "";
            Assert.True(walls.IsVisible);
            Assert.All(walls.Children.SelectMany(p => p.Children), v => Assert.True(v.IsVisible));
        }

        [Fact]
        public void PluginActivityService_AppendsOneRecord()
        {
            string log = Path.Combine(
                Path.GetDirectoryName(AppConfig.Instance.Paths.RenameFamilyJson), "PluginActivity.log");
            // Counting the lines first lets the test pass when the log already holds records from
            // earlier runs. The log sits in the folder of the rename-family JSON path.
            int before = File.Exists(log) ? File.ReadAllLines(log).Length : 0;

            new PluginActivityService(new UIApplication(new UIDocument(_doc)), "SelectionFilter");

            var lines = File.ReadAllLines(log);
            Assert.Equal(before + 1, lines.Length);
            // Each record ends with a tab followed by the name passed to the service.
            Assert.EndsWith("\tSelectionFilter", lines.Last());
        }
    }
}
