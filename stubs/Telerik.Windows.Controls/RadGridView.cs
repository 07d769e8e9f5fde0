// Stand-in for the Telerik control suite (no registry serves it): the grid view, a plain WPF DataGrid whose cells are GridViewCells.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    ///     A plain WPF <see cref="DataGrid" />. Its rows hold <see cref="GridViewCell" />s, so a column's
    ///     CellStyle may target telerik:GridViewCell.
    /// </summary>
    public class RadGridView : DataGrid
    {
        public RadGridView()
        {
            // The row template below has no row header.
            HeadersVisibility = DataGridHeadersVisibility.Column;

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetBinding(Border.BackgroundProperty, new Binding("Background") { RelativeSource = RelativeSource.TemplatedParent });
            border.AppendChild(new FrameworkElementFactory(typeof(GridViewCellsPresenter)));
            var rowStyle = new Style(typeof(DataGridRow));
            rowStyle.Setters.Add(new Setter(TemplateProperty, new ControlTemplate(typeof(DataGridRow)) { VisualTree = border }));
            Resources.Add(typeof(DataGridRow), rowStyle);
        }

        /// <summary>Raised for each column the grid generates from its items.</summary>
        public event EventHandler<GridViewColumnEventArgs> GeneratingColumn;

        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            base.OnAutoGeneratingColumn(e);
            if (!e.Cancel && GeneratingColumn != null)
                GeneratingColumn(this, new GridViewColumnEventArgs(e.Column));
        }

        private class GridViewCellsPresenter : DataGridCellsPresenter
        {
            protected override DependencyObject GetContainerForItemOverride()
            {
                return new GridViewCell();
            }
        }
    }

    /// <summary>The column a grid view event is about.</summary>
    public class GridViewColumnEventArgs : EventArgs
    {
        public GridViewColumnEventArgs(DataGridColumn column)
        {
            Column = column;
        }

        public DataGridColumn Column { get; private set; }
    }
}
