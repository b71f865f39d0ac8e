/*
 * Adds an id, a display index and a visibility flag to GridViewColumn, and keeps a hidden column
 * collapsed by forcing its Width back to zero whenever the width changes while IsVisible is false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace Sytanex.TORTEDOR.Desktop.Helpers
{
    /// <summary>
    /// Custom columns for adding custom properties to Gridviewcolumn
    /// </summary>
    public class CustomGridViewColumn : GridViewColumn
    {
        /// <summary>
        /// Default constructor, subscribing for change events
        /// </summary>
        public CustomGridViewColumn()
        {
            DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(GridViewColumn.WidthProperty, typeof(GridViewColumn));

            if (descriptor != null)
            {
                descriptor.AddValueChanged(this, OnWidthAddValueChanged);
            }
        }
        
        /// <summary>
        /// This runs on every Width change, including user resizing. Setting IsVisible to false
        /// alone does not collapse the column; it collapses only at the next width change.
        /// </summary>
        private void OnWidthAddValueChanged(object sender, EventArgs e)
        {
           if (IsVisible==false)
            {
                this.Width = 0;
            }
        }
        public string ColumnId { get; set; }
        public int DisplayIndex { get; set; }
        public bool IsVisible { get; set; } = true;
    }
}
