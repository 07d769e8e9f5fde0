// Stand-in for the Telerik control suite (no registry serves it): a grid view cell, the plain WPF DataGridCell.
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>The cell of a <see cref="RadGridView" />; XAML styles target it (Background, MouseDoubleClick).</summary>
    public class GridViewCell : DataGridCell { }
}
