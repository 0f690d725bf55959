// The controls' default styles (src/Themes/Generic.xaml, built as themes/generic.xaml) are in this assembly.
[assembly: System.Windows.ThemeInfo(System.Windows.ResourceDictionaryLocation.None, System.Windows.ResourceDictionaryLocation.SourceAssembly)]
