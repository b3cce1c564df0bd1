// Stand-in for Xceed's DataGrid for WPF, which no package registry serves: the members that the
// status window uses, handing on to WPF's own DataGrid.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/datagrid", "Xceed.Wpf.DataGrid")]

namespace Xceed.Wpf.DataGrid
{
    /// <summary>
    /// Holds the key that the program sets at start; the stand-in checks nothing with it.
    /// </summary>
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }

    public class DataGridControl : System.Windows.Controls.DataGrid
    {
        /// <summary>
        /// A new current item is brought into view, so the window can follow the newest row.
        /// </summary>
        static DataGridControl()
        {
            CurrentItemProperty.OverrideMetadata(typeof(DataGridControl), new FrameworkPropertyMetadata((d, e) =>
            {
                if (e.NewValue != null)
                    ((DataGridControl)d).ScrollIntoView(e.NewValue);
            }));
        }

        public bool AutoCreateColumns
        {
            get { return AutoGenerateColumns; }
            set { AutoGenerateColumns = value; }
        }

        public bool ReadOnly
        {
            get { return IsReadOnly; }
            set { IsReadOnly = value; }
        }

        /// <summary>
        /// Rows are DataRow, so an ItemContainerStyle that targets DataRow applies.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new DataRow();
        }
    }

    public class DataRow : DataGridRow
    {
    }

    public class Column : DataGridTextColumn
    {
        private string fieldName;

        /// <summary>
        /// The item's property that the column shows.
        /// </summary>
        public string FieldName
        {
            get { return fieldName; }
            set
            {
                fieldName = value;
                Binding = new Binding(value);
            }
        }

        public object Title
        {
            get { return Header; }
            set { Header = value; }
        }
    }
}
