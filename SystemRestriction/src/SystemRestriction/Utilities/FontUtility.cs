using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SystemRestriction.Utilities
{
    /// <summary>
    /// Walks the logical tree, not the visual tree, so elements that exist only inside control
    /// templates are not reached.
    /// </summary>
    class FontUtility
    {
        /// <summary>
        /// Only a TextBlock or Control whose current FontFamily is a key in fonts is changed; other
        /// elements are left as they are.
        /// </summary>
        public static void ChangeFont(object obj, IReadOnlyDictionary<FontFamily, FontFamily> fonts)
        {
            IEnumerable childenObjects = null;
            if (obj is FrameworkContentElement)
            {
                childenObjects = LogicalTreeHelper.GetChildren(obj as FrameworkContentElement);
            }
            else if (obj is FrameworkElement)
            {
                childenObjects = LogicalTreeHelper.GetChildren(obj as FrameworkElement);
            }
            else if (obj is DependencyObject)
            {
                childenObjects = LogicalTreeHelper.GetChildren(obj as DependencyObject);
            }
            else
            {
                return;
            }

            foreach (var childObj in childenObjects)
            {
                if (childObj is TextBlock)
                {
                    var textblock = childObj as TextBlock;                    
                    if (fonts.ContainsKey(textblock.FontFamily))
                    {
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
                // whole subtree under obj is visited.
                ChangeFont(childObj, fonts);
            }
        }
    }
}
