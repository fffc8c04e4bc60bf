using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BradeLia.UI.Extensions
{
    /// <summary>
    /// provides extension methods to figure out parent/child visual tree relationships
    /// </summary>
    static class DependencyObjectExtensions
    {

        /// <summary>
        /// return type of child matching search criteria. Goes down the visual tree
        /// use instead of FindChild if looking for a child with a specific object type. For instance GetChildOfType<FrameworkElement>()
        /// </summary>
        /// <typeparam name="T">The type of child to look for</typeparam>
        /// <param name="depObj">The object whose children are searched</param>
        /// <returns></returns>
        public static T GetChildOfType<T>(this DependencyObject depObj)
            where T : DependencyObject
        {
            // Depth-first: a type match is searched inside the first child's subtree before the
            // later siblings are checked.
            if (depObj == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);
                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }


        /// <summary>
        /// Breadth-first and lazy: the nearest matches come first, and every descendant is queued
        /// whether or not it matches.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                throw new ArgumentNullException("parent");
            var queue = new Queue<DependencyObject>(new[] { parent });
            while (queue.Any())
            {
                DependencyObject reference = queue.Dequeue();
                int count = VisualTreeHelper.GetChildrenCount(reference);
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(reference, i);
                    T childType = child as T;
                    if (childType != null)
                    yield return (T)child;
                    queue.Enqueue(child);
                }
            }
        }


        public static T FindClickedParent<T>(this MouseEventArgs e)
            where T : DependencyObject
        {
            var clicked = e.OriginalSource as DependencyObject;
            if (clicked == null)
                return null;

            return clicked.FindParent<T>();
        }

        public static T FindParent<T>(this DependencyObject dependencyObject) where T : DependencyObject
        {
            if (dependencyObject == null) { return null; }

            return findParent<T>(dependencyObject);
        }

        public static IBIMProSettingsListBoxOperator FindSettingsOperatorParent(this DependencyObject dependencyObject)
        {
            if (dependencyObject == null) { return null; }

            return findParent<IBIMProSettingsListBoxOperator>(dependencyObject);
        }

        // Private method doing the actual work. Doesn't have a constraint as the IBIM interface is not a dependencyObject

        private static T findParent<T>(this DependencyObject dependencyObject) where T : class
        {
            var visual = dependencyObject as Visual;
            if (visual == null) { return null; }

            DependencyObject parent = VisualTreeHelper.GetParent(visual);
            if (parent == null) { return null; }

            // Recursion depth equals the tree depth between the start and the match.
            return parent as T ?? findParent<T>(parent);
        }


        /// <summary>
        /// return UIElement based on parent name
        /// </summary>
        /// <param name="child"></param>
        /// <param name="parentName"></param>
        /// <returns></returns>
        public static UIElement FindParent(this DependencyObject child, string parentName)
        {
            if (child == null)
                return null;

            UIElement foundParent = null;
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null)
                return null;

            int count = 0;
            do
            {
                // Parents that are not FrameworkElements are skipped; the search stops
                // after 100 levels.
                FrameworkElement parentElement = parentObject as FrameworkElement;
                if (parentElement != null && parentElement.Name == parentName)
                {
                    if (parentObject is UIElement)
                    {
                        foundParent = parentObject as UIElement;
                        break;
                    }
                }
                // proceed with next level
                parentObject = VisualTreeHelper.GetParent(parentObject);
                count++;

            } while (parentObject != null && count < 100);

            return foundParent;
        }

        /// <summary>
        /// Detaches child only when parent is a Panel, Decorator, ContentPresenter or
        /// ContentControl that holds it; any other parent is left unchanged.
        /// </summary>
        public static void RemoveChild(this DependencyObject parent, UIElement child)
        {
            var panel = parent as Panel;
            if (panel != null)
            {
                panel.Children.Remove(child);
                return;
            }

            var decorator = parent as Decorator;
            if (decorator != null)
            {
                if (decorator.Child == child)
                    decorator.Child = null;
                return;
            }

            var contentPresenter = parent as ContentPresenter;
            if (contentPresenter != null)
            {
                if (contentPresenter.Content == child)
                    contentPresenter.Content = null;
                return;
            }

            var contentControl = parent as ContentControl;
            if (contentControl != null)
            {
                if (contentControl.Content == child)
                    contentControl.Content = null;
                return;
            }
        }



        /// <summary>
        /// Finds controls in XAML by their unique names.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="element"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T FindChild<T>(this DependencyObject element, string name)
            where T : Visual
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                // Children that are not FrameworkElements, e.g. a bare Visual, are not matched
                // by name but are still searched.
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                T result = child as T;
                FrameworkElement childElement = child as FrameworkElement;
                if (result != null && childElement != null && childElement.Name == name)
                    return result;
                result = FindChild<T>(child, name);
                if (result != null)
                    return result;
            }
            return null;
        }
    }
}
