/*
 * Gives user controls shared helpers: a toolbar refresh handed to the event manager, upward walks
 * of the visual tree that find an ancestor of a given type or the enclosing ListViewItem, and hit
 * tests that find which ListView row lies under a point. The hit tests take a position callback,
 * so callers can pass the GetPosition of whichever mouse or drag event they handle. The point is
 * measured relative to each row container and checked against that row's descendant bounds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Sytanex.TORTEDOR.EventManagers.Classes;
using EventManager = Sytanex.TORTEDOR.EventManagers.Classes.EventManager;

namespace Sytanex.TORTEDOR.Desktop.Controls
{
    //-----------------------------------------------------
    public class BaseControl : UserControl
    {
        //-----------------------------------------------------
        public BaseControl()
        {

        }

        //-----------------------------------------------------
        protected void UpdateToolbar()
        {
            EventManager.UpdateToolbar();
        }

        //-----------------------------------------------------
        protected T FindUpVisualTree<T>(DependencyObject initial) where T : DependencyObject
        {
            DependencyObject current = initial;
            DependencyObject last = null;

            while (current != null)
            {
                // VisualTreeHelper.GetParent accepts only Visual or Visual3D, so a non-visual
                // element such as a content element ends the walk with null.
                if (!(current is Visual || current is Visual3D))
                    return null;

                last = current;

                current = VisualTreeHelper.GetParent(current);

                // The start element itself is never tested; only its ancestors are.
                var temp = current as T;

                if (temp != null) return temp;
            }

            // When the root is reached without a match and the root is a Window, that window's
            // owner is offered instead, so a control in an owned window can still find a T that
            // owns it.
            var win = last as Window;

            return win != null ? win.Owner as T : null;
        }

        //-----------------------------------------------------
        protected ListViewItem GetListViewItem(DependencyObject source)
        {
            DependencyObject result = source;

            // Comparing GetType matches ListViewItem exactly, not subclasses; the walk also stops
            // at the root or at a non-visual element, where the cast then yields null.
            while (result.GetType() != typeof(ListViewItem) && (result is Visual || result is Visual3D))
            {
                DependencyObject parent = VisualTreeHelper.GetParent(result);

                if (parent == null)
                {
                    break;
                }

                result = parent;
            }

            return result as ListViewItem;
        }

        #region MouseOverOnTarget

        protected delegate Point GetPositionDelegate(IInputElement element);

        //-----------------------------------------------------
        protected bool IsMouseOverTarget(Visual target , GetPositionDelegate getPosition)
        {
            if (target != null)
            {
                // Descendant bounds are in the target's own coordinates, which is why the position
                // is requested relative to the target.
                var bounds = VisualTreeHelper.GetDescendantBounds(target);
                var mousePos = getPosition((IInputElement) target);
                return bounds.Contains(mousePos);
            }

            return false;
        }

        //-----------------------------------------------------
        protected T GetCurrentItem<T>(ListView listView, GetPositionDelegate getPosition) where T : class
        {
            for (int i = 0; i < listView.Items.Count; ++i)
            {
                // ContainerFromIndex gives null for rows whose container has not been generated,
                // as under virtualization; IsMouseOverTarget returns false for null, so such rows
                // are skipped.
                var item = listView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;

                if (IsMouseOverTarget(item , getPosition))
                {
                    return listView.Items[i] as T;
                }
            }

            return null;
        }

        //-----------------------------------------------------
        protected ListViewItem GetCurrentListViewItem(ListView listView, GetPositionDelegate getPosition)
        {
            for (int i = 0; i < listView.Items.Count; ++i)
            {
                // Same scan as GetCurrentItem, but it returns the container rather than the data
                // item; the first row whose bounds hold the point wins.
                var item = listView.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;

                if (IsMouseOverTarget(item, getPosition))
                {
                    return item;
                }
            }

            return null;
        }

        #endregion

    }
}
