// Stand-in for the ComponentOne WPF controls: the panel that places dock panes at their sides.
using System;
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.Docking
{
    /// <summary>
    /// The items panel of C1DockControl and C1DockGroup. In the order of its children, each child
    /// is placed against the side its Dock names, in the space the earlier children left; the last
    /// visible child fills what is left. Along its side a pane takes its DockWidth or DockHeight,
    /// and any other child its desired size.
    /// </summary>
    internal sealed class DockLayoutPanel : Panel
    {
        internal static readonly ItemsPanelTemplate Template = CreateTemplate();

        protected override Size MeasureOverride(Size constraint)
        {
            UIElementCollection children = InternalChildren;
            int fillIndex = GetFillIndex(children);
            double usedWidth = 0;
            double usedHeight = 0;
            double maxWidth = 0;
            double maxHeight = 0;

            for (int i = 0; i < children.Count; i++)
            {
                UIElement child = children[i];
                if (child == null)
                {
                    continue;
                }
                Size available = new Size(
                    Math.Max(0, constraint.Width - usedWidth),
                    Math.Max(0, constraint.Height - usedHeight));
                Size size = MeasureChild(child, available, i == fillIndex);
                if (IsHorizontalSide(child))
                {
                    maxHeight = Math.Max(maxHeight, usedHeight + size.Height);
                    usedWidth += size.Width;
                }
                else
                {
                    maxWidth = Math.Max(maxWidth, usedWidth + size.Width);
                    usedHeight += size.Height;
                }
            }
            return new Size(Math.Max(maxWidth, usedWidth), Math.Max(maxHeight, usedHeight));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElementCollection children = InternalChildren;
            int fillIndex = GetFillIndex(children);
            double left = 0;
            double top = 0;
            double right = 0;
            double bottom = 0;
            for (int i = 0; i < children.Count; i++)
            {
                UIElement child = children[i];
                if (child == null)
                {
                    continue;
                }
                double remainingWidth = Math.Max(0, finalSize.Width - left - right);
                double remainingHeight = Math.Max(0, finalSize.Height - top - bottom);
                if (i == fillIndex)
                {
                    child.Arrange(new Rect(left, top, remainingWidth, remainingHeight));
                    continue;
                }
                Size size = GetSideSize(child);
                switch (GetDock(child))
                {
                    case Dock.Left:
                        double leftWidth = Math.Min(size.Width, remainingWidth);
                        child.Arrange(new Rect(left, top, leftWidth, remainingHeight));
                        left += leftWidth;
                        break;
                    case Dock.Right:
                        double rightWidth = Math.Min(size.Width, remainingWidth);
                        child.Arrange(new Rect(finalSize.Width - right - rightWidth, top, rightWidth, remainingHeight));
                        right += rightWidth;
                        break;
                    case Dock.Top:
                        double topHeight = Math.Min(size.Height, remainingHeight);
                        child.Arrange(new Rect(left, top, remainingWidth, topHeight));
                        top += topHeight;
                        break;
                    default:
                        double bottomHeight = Math.Min(size.Height, remainingHeight);
                        child.Arrange(new Rect(left, finalSize.Height - bottom - bottomHeight, remainingWidth, bottomHeight));
                        bottom += bottomHeight;
                        break;
                }
            }
            return finalSize;
        }

        /// <summary>
        /// The index of the last visible child, which fills the space left; -1 when there is none.
        /// </summary>
        private static int GetFillIndex(UIElementCollection children)
        {
            int index = children.Count - 1;
            while (index >= 0 && (children[index] == null || children[index].Visibility == Visibility.Collapsed))
            {
                index--;
            }
            return index;
        }

        /// <summary>
        /// Measures a child in the space left for it and returns the size it asks for at its side.
        /// The child that fills the rest is measured in all of that space.
        /// </summary>
        private static Size MeasureChild(UIElement child, Size available, bool fills)
        {
            if (IsFullSizePane(child, out C1DockTabControl pane))
            {
                Size size = new Size(Math.Min(pane.DockWidth, available.Width), Math.Min(pane.DockHeight, available.Height));
                if (fills)
                {
                    pane.Measure(available);
                }
                else
                {
                    pane.Measure(IsHorizontalSide(pane)
                        ? new Size(size.Width, available.Height)
                        : new Size(available.Width, size.Height));
                }
                return size;
            }
            // A collapsed child measures to nothing.
            child.Measure(available);
            return child.DesiredSize;
        }

        /// <summary>
        /// The size a measured child takes at its side: DockWidth and DockHeight for a pane at full
        /// size, the desired size for anything else.
        /// </summary>
        private static Size GetSideSize(UIElement child)
        {
            if (IsFullSizePane(child, out C1DockTabControl pane))
            {
                return new Size(pane.DockWidth, pane.DockHeight);
            }
            return child.DesiredSize;
        }

        /// <summary>
        /// True for a visible pane.
        /// </summary>
        private static bool IsFullSizePane(UIElement child, out C1DockTabControl pane)
        {
            pane = child as C1DockTabControl;
            return pane != null && pane.Visibility != Visibility.Collapsed;
        }

        private static Dock GetDock(UIElement child)
        {
            if (child is C1DockTabControl pane)
            {
                return pane.Dock;
            }
            if (child is C1DockGroup group)
            {
                return group.Dock;
            }
            return Dock.Left;
        }

        private static bool IsHorizontalSide(UIElement child)
        {
            Dock dock = GetDock(child);
            return dock == Dock.Left || dock == Dock.Right;
        }

        private static ItemsPanelTemplate CreateTemplate()
        {
            ItemsPanelTemplate template = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(DockLayoutPanel)));
            template.Seal();
            return template;
        }
    }
}
