/*
 * Builds a two-level checkbox tree, categories above their families, from the extensions passed
 * in, and seeds each box from IsCategoryChecked. The dialog writes nothing back itself; after
 * ShowDialog returns true, the caller reads FilterItems and copies the checks onto each
 * OriginalExtension.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using LanvoRo.FamilyManager;

namespace LanvoRo.CategoryFilter
{
    public class FilterNode : INotifyPropertyChanged
    {
        public string Name { get; set; }
        public FamilyExtension OriginalExtension { get; set; }
        /// <summary>
        /// Defaults to true, so an initializer that sets true changes nothing and raises no
        /// notification.
        /// </summary>
        private bool _isChecked = true;

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // The cascade runs only on an actual change and only downward: checking a category
                // sets all its children, but a child's change never updates its parent. In the
                // constructor's initializers IsChecked is set before any child is added, so
                // nothing cascades there.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged();
                    // When a category is checked/unchecked, cascade it to children
                    foreach (var child in Children)
                    {
                        child.IsChecked = value;
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public ObservableCollection<FilterNode> Children { get; set; } = new ObservableCollection<FilterNode>();
    }

    public partial class CategoryFilterWd : Window
    {
        public ObservableCollection<FilterNode> FilterItems { get; set; } = new ObservableCollection<FilterNode>();
        public CategoryFilterWd(System.Collections.Generic.IEnumerable<FamilyExtension> originalFamilies)
        {
            InitializeComponent();
            Icon = AppConfig.Instance.IconWindow;
            // Build Tree: Layer 1 (Category)
            foreach (var family in originalFamilies)
            {
                // Each top-level extension becomes a category node and each entry in its Families
                // becomes a child node; deeper levels are not copied.
                var node = new FilterNode
                {
                    Name = family.Name, // e.g. "Annotation" or "Model"
                    OriginalExtension = family,
                    IsChecked = family.IsCategoryChecked
                };

                // Layer 2 (Families inside Category)
                foreach (var childFam in family.Families)
                {
                    var childNode = new FilterNode
                    {
                        Name = childFam.Name, // e.g. "Data", "Line" or "Door", "Window"
                        OriginalExtension = childFam,
                        IsChecked = childFam.IsCategoryChecked
                    };
                    node.Children.Add(childNode);
                }

                FilterItems.Add(node);
            }

            FilterTreeView.ItemsSource = FilterItems;
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the dialog and makes ShowDialog return this value.
            DialogResult = true;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
