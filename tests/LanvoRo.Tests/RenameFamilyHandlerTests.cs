/*
 * Tests of RenameFamilyHandler, the public external event handler that renames a batch of
 * families in one transaction.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using LanvoRo.RenameFamily;
using Xunit;

namespace LanvoRo.Tests
{
    public class RenameFamilyHandlerTests
    {
        private readonly Document _doc = new Document();
        private readonly Category _doors = new Category("Doors", CategoryType.Model);
        private readonly UIApplication _app;

        public RenameFamilyHandlerTests()
        {
            _app = new UIApplication(new UIDocument(_doc));
        }

        /// <summary>
        /// Builds a handler bound to the test document with the given family and display-name
        /// pairs. Its RenameCompleted subscriber checks that the transaction is already closed when
        /// completion is raised.
        /// </summary>
        private RenameFamilyHandler Handler(params (Family, string)[] batch)
        {
            var handler = new RenameFamilyHandler { Doc = _doc, FamilyRenameData = new List<(Family, string)>(batch) };
            handler.RenameCompleted += (s, e) => Assert.False(_doc.IsModifiable);
            return handler;
        }

        [Fact]
        public void Execute_RemovesWordThenAddsPrefixAndSuffix_WhenAddTexts()
        {
            var oldDoor = new Family(_doc, "OldDoor", _doors);
            var gate = new Family(_doc, "Gate", _doors);
            var handler = Handler((oldDoor, "OldDoorOld"), (gate, "Gate"));
            handler.AddTexts = true;
            handler.RemoveWord = "Old";
            handler.PrefixName = "Old-";
            handler.SuffixName = "-X";

            // Trace: the word Old is removed first, giving Door, and then the prefix and suffix
            // are added, giving Old-Door-X. The prefix's own Old survives because removal came
            // before it.
            handler.Execute(_app);

            Assert.Equal("Old-Door-X", oldDoor.Name);
            Assert.Equal("Old-Gate-X", gate.Name);
        }

        [Fact]
        public void Execute_WithoutAddTexts_UsesDisplayNamesAlone_AndRefusedRenameLeavesOthersDone()
        {
            var first = new Family(_doc, "First", _doors);
            var second = new Family(_doc, "Second", _doors);
            var third = new Family(_doc, "Third", _doors);
            bool completed = false;
            var handler = Handler((first, "Second"), (second, "Renamed_Old"), (third, "Third"));
            handler.RemoveWord = "_Old";
            handler.PrefixName = "A-";
            handler.RenameCompleted += (s, e) => completed = true;

            // With AddTexts off, RemoveWord and PrefixName are ignored. The batch runs in list
            // order, so when First's turn comes, Second still holds that name and the rename is
            // refused. The second family then takes Renamed_Old verbatim, and completion is still
            // raised.
            handler.Execute(_app);

            Assert.Equal("First", first.Name);
            Assert.Equal("Renamed_Old", second.Name);
            Assert.Equal("Third", third.Name);
            Assert.True(completed);
        }

        [Fact]
        public void Execute_EmptyBatch_DoesNothingAndRaisesNoCompletion()
        {
            var handler = Handler();
            bool completed = false;
            handler.RenameCompleted += (s, e) => completed = true;

            handler.Execute(_app);
            // A null batch, like an empty one, returns without throwing and without raising
            // completion.
            handler.FamilyRenameData = null;
            handler.Execute(_app);

            Assert.False(completed);
        }
    }
}
