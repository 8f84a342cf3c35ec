/*
 * Shared MEF-exported view for the restore-point page whose data context is the view model handed
 * in by the importing constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.Windows.Threading;
using ZENRATOR;
using SystemBacktrack.Utilities;

namespace SystemBacktrack
{
    [Export("SystemBacktrack.MainPage")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SystemBacktrackView : System.Windows.Controls.UserControl
    {
        [ImportAttribute("IMatrix", typeof(IMatrix))]
        private IMatrix _matrix { get; set; }
        
        [ImportingConstructor]
        internal SystemBacktrackView([Import("SystemBacktrack.ViewModel")] SystemBacktrackViewModel vm)
        {
            // The data context is set before InitializeComponent, so the bindings the XAML creates
            // find the view model from the start.
            this.DataContext = vm;
            InitializeComponent();            
        }       
    }
}
