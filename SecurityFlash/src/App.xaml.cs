/*
 * Lets only one copy of the app run by holding a named mutex, loads dependency assemblies that are
 * embedded as manifest resources, and at start-up swaps in the string dictionary for the user's UI
 * culture. ChangeLanguage stores the culture of the merged dictionary in _currMUIUri, so each
 * later call knows which dictionary to drop.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading;
using System.Windows;

namespace SecurityFlash
{
    public partial class App : Application
    {
        private string _currMUIUri = "en-US";
        private Mutex _mutex;
        public App()
        {
            bool createdNew;
            _mutex = new System.Threading.Mutex(true, "BD02695E-2AA4-45AD-AAF8-3616ED96E52E", out createdNew);
            // createdNew is false when another process already holds this mutex, so the second
            // copy exits before OnStartup runs.
            if (!createdNew)
            {
                Environment.Exit(0);
            }
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler((object sender, ResolveEventArgs args) =>
            {
                // The simple name is the first comma-separated part of the full name: an executing
                // assembly A asking for "B, Version=..." looks up resource "A.B.dll".
                var assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName.Split(',').GetValue(0);
                string resourceName = assemblyName + "."
                        + new System.Reflection.AssemblyName(args.Name).Name + ".dll";

                using (var stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
                {
                    if (stream == null)
                    {
                        return null;
                    }
                    byte[] assemblyData = new byte[stream.Length];
                    stream.Read(assemblyData, 0, assemblyData.Length);
                    return System.Reflection.Assembly.Load(assemblyData);
                }
            });
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            String uiculture = System.Globalization.CultureInfo.CurrentUICulture.Name;
            if (uiculture != this._currMUIUri) ChangeLanguage(uiculture);
            base.OnStartup(e);
        }

        public void ChangeLanguage(string culture)
        {
            try
            {
                // The new dictionary is merged before the old one is dropped. For example, with
                // _currMUIUri "en-US" and culture "ja-JP", /string/ja-JP.xaml is added, then the
                // first dictionary whose source contains "en-US" is removed.
                Uri uri = new Uri("/string/" + culture + ".xaml",UriKind.Relative);
                ResourceDictionary langDict = new ResourceDictionary();
                langDict.Source = uri;
                Application.Current.Resources.MergedDictionaries.Add(langDict);

                for (int i = 0; i < Resources.MergedDictionaries.Count; i++)
                {
                    if (Resources.MergedDictionaries[i].Source == null) continue;
                    String uristring = Resources.MergedDictionaries[i].Source.ToString();
                    if (Resources.MergedDictionaries[i].Source != null && uristring.Contains(_currMUIUri))
                    {
                        Resources.MergedDictionaries.RemoveAt(i);
                        break;
                    }
                    
                }
                // If loading the dictionary throws, the catch swallows it and _currMUIUri keeps
                // the previous culture.
                _currMUIUri = culture;
            }
            catch (Exception)
            {

            }
        }
    }
}
