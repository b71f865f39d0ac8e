using System.Windows;
using System.Windows.Controls;

namespace Sytanex.TORTEDOR.Desktop.Helpers
{
    /// <summary>
    /// A grid column whose width stays FixedWidth: the operator cannot drag it wider or narrower.
    /// </summary>
    public class FixedWidthColumn : CustomGridViewColumn
    {
        private double _fixedWidth;

        static FixedWidthColumn()
        {
            WidthProperty.OverrideMetadata(typeof(FixedWidthColumn),
                new FrameworkPropertyMetadata(null, (column, width) => ((FixedWidthColumn)column)._fixedWidth));
        }

        public double FixedWidth
        {
            get { return _fixedWidth; }
            set
            {
                _fixedWidth = value;
                CoerceValue(WidthProperty);
            }
        }

        /// <summary>
        /// Whether a click on the header may sort by the column; the calls list sorts by none.
        /// </summary>
        public bool IsSortable { get; set; }
    }
}
