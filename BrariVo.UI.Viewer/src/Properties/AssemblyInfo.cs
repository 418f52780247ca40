using System.Windows;

// Themes/Generic.xaml holds the default styles of this assembly's controls (ResizeThumb).
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
