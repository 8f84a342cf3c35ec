/*
 * Code-behind for one restore-point entry, which passes its index, date, time and description to a
 * view model that binds itself as the DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SystemBacktrack
{
    /// <summary>
    /// RestorePointModule.xaml の相互作用ロジック
    /// </summary>
    public partial class RestorePointModule : UserControl
    {
        #region Public properties

        public RestorePointModulePageViewModel _vm;

        #endregion

        public RestorePointModule(int Index, string Date, string RestoreTime, string RestoreDescription)
        {
            InitializeComponent();
            _vm = new RestorePointModulePageViewModel(this, Index, Date, RestoreTime, RestoreDescription);
        }
    }
}
