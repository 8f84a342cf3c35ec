/*
 * Walks the logical tree below an element recursively and swaps fonts by lookup: any TextBlock or
 * Control whose FontFamily is a key in the map gets the mapped family. The starting element itself
 * is never changed, only its descendants.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SystemRestriction.Utilities
{
    class FontUtility
    {
        public static void ChangeFont(object element, IReadOnlyDictionary<FontFamily, FontFamily> fonts)
        {
            IEnumerable childObjects = null;
            // A child that is not a DependencyObject, such as plain string content, ends the
            // recursion here.
            if (element is FrameworkContentElement)
            {
                childObjects = LogicalTreeHelper.GetChildren(element as FrameworkContentElement);
            }
            else if (element is FrameworkElement)
            {
                childObjects = LogicalTreeHelper.GetChildren(element as FrameworkElement);
            }
            else if (element is DependencyObject)
            {
                childObjects = LogicalTreeHelper.GetChildren(element as DependencyObject);
            }
            else
            {
                return;
            }

            foreach (var childObj in childObjects)
            {
                // TextBlock is not a Control, so it needs its own case. Other element types keep
                // their font but are still recursed into.
                if (childObj is TextBlock)
                {
                    var textblock = childObj as TextBlock;                    
                    if (fonts.ContainsKey(textblock.FontFamily))
                    {
                        // Each element is replaced at most once per call: with A mapped to B and B
                        // mapped to C, an A TextBlock ends up as B.
                        textblock.FontFamily = fonts[textblock.FontFamily];
                    }
                }
                else if (childObj is Control)
                {
                    var control = childObj as Control;
                    if (fonts.ContainsKey(control.FontFamily))
                    {
                        control.FontFamily = fonts[control.FontFamily];
                    }
                }

                // Recurses into every child, including ones whose font was just replaced, so the
                // whole subtree under element is visited.
                ChangeFont(childObj, fonts);
            }
        }
    }
}
