/*
 * Reads the controls inside a DataGrid's template cells. A row that scrolling has not made yet is
 * brought into view first, so its cells exist before they are searched.
 */
using System.Windows.Controls;

namespace LanvoRo.DataGridLib
{
    /// <summary>
    /// Extensions for reading DataGrid cells.
    /// </summary>
    public static class DataGridExtensions
    {
        /// <summary>
        /// Returns the element with the given name inside the template of a cell.
        /// </summary>
        /// <param name="grid">The grid.</param>
        /// <param name="row">The index of the row.</param>
        /// <param name="column">The index of the column.</param>
        /// <param name="elementName">The x:Name of the element in the cell template.</param>
        /// <returns>The element, or null when the cell has no element of that name.</returns>
        public static object GetCellValue(this DataGrid grid, int row, int column, string elementName)
        {
            var rowContainer = grid.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
            if (rowContainer == null)
            {
                grid.UpdateLayout();
                grid.ScrollIntoView(grid.Items[row]);
                rowContainer = grid.ItemContainerGenerator.ContainerFromIndex(row) as DataGridRow;
            }

            var presenter = grid.Columns[column].GetCellContent(rowContainer) as ContentPresenter;
            if (presenter == null) return null;
            presenter.ApplyTemplate();
            return presenter.ContentTemplate.FindName(elementName, presenter);
        }
    }
}
