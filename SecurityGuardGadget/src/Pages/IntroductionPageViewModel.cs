/*
 * Backs the introduction page. It swaps the page's string resources to the current UI culture and
 * exposes a start command. Running the command broadcasts "IntroductionDone" through the mediator,
 * and SecurityGuardViewModel answers that message by switching to the set-password page.
 */
using ZENRATOR;
using SecurityGuard.Pages;
using System;
using System.Windows;

namespace SecurityGuard.Pages
{
    internal class IntroductionPageViewModel : ViewModelBase
    {
        IntroductionPageViewModel vm;
        /// <summary>
        /// Each read builds a new RelayCommand. The command can always run, since CanStartExecute
        /// returns true.
        /// </summary>
        public System.Windows.Input.ICommand StartCommand
        {
            get
            {
                return new RelayCommand(this.StartExecute
                    , this.CanStartExecute);
            }
        }

        private Boolean CanStartExecute()
        {
            return true;
        }

        private String _currMUIUri = "en-US";

        public IntroductionPageViewModel()
        {
            _currMUIUri = MultiLanguage.GetCurrentUICultureName();
        }

        /// <summary>
        /// Same culture swap as FeaturesPageViewModel.ChangeLanguage. For a non-en-US culture it
        /// adds string/&lt;culture&gt;.xaml and removes the first merged dictionary whose source
        /// contains en-US. Failures are swallowed, so the page keeps its existing strings.
        /// </summary>
        public void ChangeLanguage(ResourceDictionary pageResource)
        {
            if (_currMUIUri != "en-US")
            {
                try
                {
                    Uri uri = new Uri("pack://application:,,,/SecurityGuardGadget;component/string/" + _currMUIUri + ".xaml");
                    ResourceDictionary lanRes = new ResourceDictionary();
                    lanRes.Source = uri;
                    pageResource.MergedDictionaries.Add(lanRes);

                    for (int i = 0; i < pageResource.MergedDictionaries.Count; i++)
                    {
                        if (pageResource.MergedDictionaries[i].Source != null)
                        {
                            string source = pageResource.MergedDictionaries[i].Source.ToString();
                            if ((pageResource.MergedDictionaries[i].Source != null) && source.Contains("en-US"))
                            {
                                pageResource.MergedDictionaries.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

            }
        }

        private void StartExecute()
        {
            if (!this.CanStartExecute())
            {
                return;
            }

            // This view model never changes pages itself; the page switch happens in whichever
            // colleague handles this message.
            this.Mediator.NotifyColleagues("IntroductionDone");
        }
    }
}
