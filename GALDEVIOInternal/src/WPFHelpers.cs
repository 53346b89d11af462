using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace GALDEVIOInternal
{
    public class WPFHelpers
    {


        /// <summary>
        /// Returns startObject itself if it already matches type, otherwise the nearest visual
        /// ancestor that does, or null when the root is passed.
        /// </summary>
        public static DependencyObject GetDependencyObjectFromVisualTree(DependencyObject startObject, Type type)
        {
            //Walk the visual tree to get the parent(ItemsControl) 
            //of this control
            DependencyObject parent = startObject;
            while (parent != null)
            {
                if (type.IsInstanceOfType(parent))
                {
                    break;
                }
                else
                {
                    //use the VisualTreeHelper to find the parent from the current control.
                    parent = VisualTreeHelper.GetParent(parent);
                }
            }

            return parent;

        }
        //returns the first found childitem given parent object
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            // Reached when obj has no children or no descendant of the requested type.
            return null;
        }
    }

}
