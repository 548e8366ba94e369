using System.Windows;

// Default styles of this library's controls live in Themes/Generic.xaml of this assembly; there
// are no per-system-theme dictionaries.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
