/*
 * Swaps fonts across the logical tree below an object, using a map from old to new font family.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SystemBacktrack.Utilities
{
    /// <summary>
    /// The walk is recursive, and only the descendants of the starting object are changed, never
    /// the object itself.
    /// </summary>
    class FontUtility
    {
        public static void ChangeFont(object obj, IReadOnlyDictionary<FontFamily, FontFamily> fonts)
        {
            System.Collections.IEnumerable childrens = null;

            // Anything that is not a DependencyObject, such as a string child in the logical tree,
            // ends the recursion here.
            if(obj is FrameworkContentElement)
            {
                childrens = LogicalTreeHelper.GetChildren(obj as FrameworkContentElement);
            }
            else if(obj is FrameworkElement)
            {
                childrens = LogicalTreeHelper.GetChildren(obj as FrameworkElement);
            }
            else if(obj is DependencyObject)
            {
                childrens = LogicalTreeHelper.GetChildren(obj as DependencyObject);
            }
            else
            {
                return;
            }

            foreach(var child in childrens)
            {
                if(child is TextBlock)
                {
                    TextBlock textBlock = child as TextBlock;
                    // Only an exact key match is replaced. Families not in the map stay as they
                    // are.
                    if(fonts.ContainsKey(textBlock.FontFamily))
                    {
                        textBlock.FontFamily = fonts[textBlock.FontFamily];
                    }
                }
                else if(child is Control)
                {
                    Control control = child as Control;
                    if(fonts.ContainsKey(control.FontFamily))
                    {
                        control.FontFamily = fonts[control.FontFamily];
                    }
                }

                // The walk recurses into every child, whatever its type, so nested panels and
                // content are reached too.
                ChangeFont(child, fonts);
            }
        }
    }
}
