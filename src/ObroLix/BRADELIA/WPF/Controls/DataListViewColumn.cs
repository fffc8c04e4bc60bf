/*
 * A grid view column that sorts its parent DataListView by its ColName when the header is clicked,
 * and shows a horizontal resize cursor while the mouse is over the header's gripper. The header is
 * built in code, and its Loaded and Click events are routed to handlers in this class. Each click
 * flips the column's own SortDirection, replaces the list's sort descriptions with a single one,
 * and gives the header an arrow template. The parent's CurrentSortedColumn is shared by all
 * columns. It lets the newly sorted header widen by 20 units for the arrow, and the previously
 * sorted one lose its arrow and those 20 units.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ObroLix.BRADELIA.WPF.Controls;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// Column for DataListView, works like any GridViewColumn but with drag to resize and click to 
    /// sort functionality
    /// </summary>
    class DataListViewColumn : GridViewColumn, IEquatable<DataListViewColumn>
    {
        #region Properties

        public string ColName { get; set; }
        DataListView ParentListView { get; set; }
        GridViewColumnHeader ColumnHeader { get; set; }
        /// <summary>
        /// Starts at the enum default, Ascending, so the first click on a column sorts it
        /// Descending.
        /// </summary>
        ListSortDirection SortDirection { get; set; }

        #endregion
        #region Constructors

        /// <summary>
        /// Only non-editable map items get a DisplayMemberBinding on the column name. Editable
        /// columns are left without one here.
        /// </summary>
        internal DataListViewColumn(ColumnMapItem mapItem, DataListView parentListView)
        {
            ParentListView = parentListView;
            ColumnHeader = new GridViewColumnHeader
            {
                FontSize = 12,
                FontWeight = FontWeights.DemiBold,
                Padding = new Thickness(8, 0, 8, 0)
            };
            ColName = mapItem.ColumnName;
            ColumnHeader.Content = mapItem.ColumnHeader;
            ColumnHeader.Loaded += (sender, e) => gridViewColumnHeader_Loaded(sender, e);
            ColumnHeader.Click += (sender, e) => listViewHeader_Click(sender, e);
            if (!mapItem.IsEditable)
            {
                // The binding path is the column name, the same name used as the sort property in
                // listViewHeader_Click.
                DisplayMemberBinding = new System.Windows.Data.Binding(mapItem.ColumnName);
            }

            Header = ColumnHeader;
        }
        /// <summary>
        /// The header text falls back to columnName when columnHeader is null or empty. This
        /// constructor never sets a DisplayMemberBinding.
        /// </summary>
        internal DataListViewColumn(string columnName, DataListView parentListView, string columnHeader = null)
        {
            ParentListView = parentListView;
            ColumnHeader = new GridViewColumnHeader
            {
                FontSize = 12,
                FontWeight = FontWeights.DemiBold,
                Padding = new Thickness(8, 0, 8, 0)
            };
            ColName = columnName;
            ColumnHeader.Content = string.IsNullOrEmpty(columnHeader) ? columnName: columnHeader;
            ColumnHeader.Loaded += (sender, e) => gridViewColumnHeader_Loaded(sender, e);
            ColumnHeader.Click += (sender, e) => listViewHeader_Click(sender, e);
            Header = ColumnHeader;
        }

        #endregion
        #region Subscribed to Events

        /// <summary>
        /// Runs on Loaded because the header's template parts can be looked up only once the
        /// template is applied. If no PART_HeaderGripper Thumb is found, no cursor handling is
        /// wired, and any exception is swallowed.
        /// </summary>
        private void gridViewColumnHeader_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                GridViewColumnHeader header = sender as GridViewColumnHeader;
                Thumb columnHeaderGripper = header.Template.FindName("PART_HeaderGripper", header) as Thumb;
                if (columnHeaderGripper != null)
                {
                    columnHeaderGripper.MouseEnter += (sender2, e2) => headerGripper_MouseEnter(sender2, e2, true);
                    columnHeaderGripper.MouseLeave += (sender2, e2) => headerGripper_MouseEnter(sender2, e2, false);
                }
                
            }
            catch (Exception) { }

        }

        /// <summary>
        /// One handler serves both enter and leave through the flag. Mouse.OverrideCursor is
        /// application-wide, so leaving must reset it to null.
        /// </summary>
        private void headerGripper_MouseEnter(object sender, MouseEventArgs e, bool enter)
        {
            try
            {
                if (enter)
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeWE;
                }
                else
                {
                    Mouse.OverrideCursor = null;
                }
                
            }
            catch (Exception) { }
        }
        public virtual void listViewHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Toggle: Ascending becomes Descending and anything else becomes Ascending. For
                // example, the second click on the same column sorts Ascending.
                ListSortDirection direction = SortDirection == ListSortDirection.Ascending ?
                    ListSortDirection.Descending : ListSortDirection.Ascending;
                SortDirection = direction;
                ParentListView.Items.SortDescriptions.Clear();
                ParentListView.Items.SortDescriptions.Add(new SortDescription(ColName, direction));
                // The arrow points up for Ascending and down for Descending.
                ColumnHeader.Column.HeaderTemplate = Arrow(SortDirection == ListSortDirection.Ascending);
                // Another header was sorted before, so its arrow is removed and its column shrinks
                // by the 20 units it gained when it was sorted.
                if (ParentListView.CurrentSortedColumn != null && this.ColumnHeader != ParentListView.CurrentSortedColumn)
                {
                    ParentListView.CurrentSortedColumn.Column.HeaderTemplate = null;
                    ParentListView.CurrentSortedColumn.Column.Width = ParentListView.CurrentSortedColumn.Width - 20;
                }
                // Widen only when this header was not already the sorted one, so repeated clicks
                // on the same column do not keep growing it. For example, an actual width of 100
                // becomes 120.
                if (ParentListView.CurrentSortedColumn != this.ColumnHeader)
                {  
                    this.ColumnHeader.Column.Width = ColumnHeader.ActualWidth + 20;
                }
                ParentListView.CurrentSortedColumn = this.ColumnHeader;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds a header template: a DockPanel holding the header content, through a path-less
        /// binding, followed by a black triangle 10 wide and 5 tall. The "up" geometry puts its
        /// apex at y=0 on top, and the "down" geometry puts its apex at y=5 at the bottom.
        /// </summary>
        private DataTemplate Arrow(bool Up)
        {
            DataTemplate template1 = new DataTemplate();
            String arrow = Up ? "M 5,5 15,5 10,0 5,5" : "M 5,0 10,5 15,0 5,0";

            FrameworkElementFactory factory0 = new FrameworkElementFactory(typeof(DockPanel));

            FrameworkElementFactory factory1 = new FrameworkElementFactory(typeof(TextBlock));
            factory1.SetValue(FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
            factory1.SetValue(TextBlock.TextProperty, new System.Windows.Data.Binding());

            FrameworkElementFactory factory2 = new FrameworkElementFactory(typeof(Path));
            factory2.SetValue(FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
            factory2.SetValue(Shape.FillProperty, Brushes.Black);
            factory2.SetValue(Path.DataProperty, System.Windows.Media.Geometry.Parse(arrow));

            factory0.AppendChild(factory1);
            factory0.AppendChild(factory2);

            template1.VisualTree = factory0;

            return template1;
        }
        #endregion
        #region IEquatable

        /// <summary>
        /// Equality is by ColName and ParentListView only. A null other matches only when both of
        /// these are null.
        /// </summary>
        public bool Equals(DataListViewColumn other)
        {
            if (other?.ColName == ColName && other?.ParentListView == ParentListView )
            {
                return true;
            }
            return false;
        }
        #endregion
    }

}
