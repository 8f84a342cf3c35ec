/*
 * Builds the view model for this button control after InitializeComponent, and the view model sets
 * itself as the control's DataContext.
 */
using System.Windows;
using System.Windows.Controls;

namespace SystemBacktrack
{
    /// <summary>
    /// CreateSystemRestoreBtn.xaml の相互作用ロジック
    /// </summary>
    public partial class CreateSystemRestoreBtn : UserControl
    {
        #region Public properties

        public CreateSystemRestoreBtnViewModel _vm;

        #endregion

        public CreateSystemRestoreBtn()
        {
            InitializeComponent();
            _vm = new CreateSystemRestoreBtnViewModel(this);
        }
    }
}
