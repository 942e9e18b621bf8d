/*
 * Base for theme sources: a subclass supplies both theme URIs and the dark flag, then calls Load,
 * which sets Theme to a dictionary built from the matching relative URI; until Load runs, Theme is
 * null.
 */
using System;
using System.Windows;

namespace Plugin.Sdk.Wpf.Services
{
    public abstract class ResourceService
    {
        protected abstract string DarkThemeUri { get; }
        protected abstract string LightThemeUri { get; }
        protected abstract bool IsDarkTheme { get; }

        public ResourceDictionary Theme { get; private set; }

        protected void Load()
        {
            Theme = new ResourceDictionary
            {
                Source = new Uri(IsDarkTheme ? DarkThemeUri : LightThemeUri, UriKind.Relative)
            };
        }
    }
}
