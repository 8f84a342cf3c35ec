/*
 * Builds a resource dictionary of localized strings from the Language XAML file named after the
 * current UI culture, and falls back to the en-US file when setting that source throws.
 */
using ZENRATOR;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace SystemBacktrack
{
    public static class Language
    {
        public static ResourceDictionary ChangeXAML()
        {
            ResourceDictionary resources = new ResourceDictionary();
            try { resources.Source = new Uri("pack://application:,,,/SystemBacktrack;component/Language/" + MultiLanguage.GetCurrentUICultureName() + ".xaml"); }
            catch (Exception) { resources.Source = new Uri("pack://application:,,,/SystemBacktrack;component/Language/en-US.xaml"); }
            return resources;
        }
    }
}
