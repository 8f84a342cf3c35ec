/*
 * Builds the introduction page and, before it is shown, asks the gadget whether the USB drive is
 * locked; a locked drive shows a warning and disables the Next button.
 */
using ZENRATOR;
using SecurityFlash.Customs;
using System.CodeDom.Compiler;
using System.Windows;
using System.Xml.Linq;

namespace SecurityFlash.Pages
{
    /// <summary>
    /// IntroductionPageView.xaml 的互動邏輯
    /// </summary>
    public partial class IntroductionPageView
    {
        #region Fields

        private IntroductionPageViewModel _vm;

        #endregion Fields

        #region Constructors
        public IntroductionPageView(SecurityFlashGadget sfGadget)
        {
            // The view model is created before InitializeComponent and sets itself as the
            // DataContext, so bindings find it when the XAML loads.
            _vm = new IntroductionPageViewModel(this);
            InitializeComponent();
            sfGadget.ChangeLanguage(Resources);
            XElement functionRequest = new XElement("Request");
            XElement command = new XElement("Command", "IsUsbLocked");
            functionRequest.Add(command);
            WELTEZARequestResult Result = sfGadget.SendCommand(functionRequest);
            // If the request itself fails, neither branch runs and the warning and Next button
            // keep their XAML defaults. Any reply Message other than "True" counts as unlocked.
            if (Result.Result)
            {
                if (Result.ReplyXml != null && Result.ReplyXml.Element("Message").Value == "True")
                {
                    UsbLockWarn.Visibility = Visibility.Visible;
                    NextBtn.IsEnabled = false;
                }
                else
                {
                    UsbLockWarn.Visibility = Visibility.Hidden;
                    NextBtn.IsEnabled = true;
                }
            }
        }

        #endregion Constructors
    }
}
