/*
 * A list-row control that shows a file name and its path, each with a tooltip holding the same
 * full text, and takes its background from an odd or an even image brush resource so that
 * neighbouring rows alternate.
 */
using System.Windows.Controls;

namespace SecureDeleteBackground
{
    /// <summary>
    /// FailItem.xaml 的互動邏輯
    /// </summary>
    public partial class FailItem : UserControl
    {
        string m_File;
        string m_Path;
        public FailItem(string szFile, string szPath, bool isOddFailItem)
        {
            InitializeComponent();
            File.Text = szFile.ToString();
            Path.Text = szPath.ToString();
            File.ToolTip = szFile.ToString();
            Path.ToolTip = szPath.ToString();
            m_File = szFile;
            m_Path = szPath;
            // FindResource throws if the named brush is not defined in scope for this control.
            if (isOddFailItem)
            {
                Background = (System.Windows.Media.ImageBrush)FindResource("oddItemBG");
            }
            else
            {
                Background = (System.Windows.Media.ImageBrush)FindResource("evenItemBG");
            }
        }


    }
}
