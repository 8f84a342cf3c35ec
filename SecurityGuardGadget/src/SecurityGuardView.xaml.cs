using System.Windows.Controls;

namespace SecurityGuard
{
    /// <summary>
    /// Main page of the gadget: shows the view model's current page through the page templates.
    /// </summary>
    public partial class SecurityGuardView : UserControl
    {
        public SecurityGuardView()
        {
            InitializeComponent();
        }
    }
}
