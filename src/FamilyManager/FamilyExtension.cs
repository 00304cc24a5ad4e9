/*
 * A node of the Family Manager's tree: a category type, a category, a family or a family type.
 * Family nodes carry their Family, type nodes their FamilySymbol, and the two upper levels carry
 * neither. The same node feeds the category dialog and the rename grids, where CurName is the
 * element's name and DisplayName the new name that the user types.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.Revit.DB;

namespace LanvoRo.FamilyManager
{
    /// <summary>
    /// Represents a category type, category, family or family type in the family tree.
    /// </summary>
    public class FamilyExtension : INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes a new node with a name, which is also its current and new name.
        /// </summary>
        /// <param name="name">The name shown for the node.</param>
        public FamilyExtension(string name)
        {
            Name = name;
            CurName = name;
            DisplayName = name;
        }

        /// <summary>
        /// Initializes a new type node for a family type.
        /// </summary>
        /// <param name="familySymbol">The family type of the node.</param>
        public FamilyExtension(FamilySymbol familySymbol) : this(familySymbol.Name)
        {
            FamilySymbol = familySymbol;
        }

        /// <summary>
        /// Gets or sets the name shown in the tree.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the child nodes.
        /// </summary>
        public List<FamilyExtension> Families { get; set; } = new List<FamilyExtension>();

        /// <summary>
        /// Gets or sets the family of a family node; null on every other level.
        /// </summary>
        public Family Family { get; set; }

        /// <summary>
        /// Gets or sets the family type of a type node; null on every other level.
        /// </summary>
        public FamilySymbol FamilySymbol { get; set; }

        /// <summary>
        /// Gets or sets the element's current name.
        /// </summary>
        public string CurName { get; set; }

        /// <summary>
        /// Gets or sets the new name typed in a rename grid.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets whether the node is checked in the category dialog.
        /// </summary>
        public bool IsCategoryChecked { get; set; } = true;

        private bool _isVisible = true;

        /// <summary>
        /// Gets or sets whether the node is shown in the tree.
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        private bool _isExpanded;

        /// <summary>
        /// Gets or sets whether the node is expanded in the tree.
        /// </summary>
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
        /// Occurs when a property value changes, notifying observers.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
