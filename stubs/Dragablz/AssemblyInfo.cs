// A small working replacement for Dragablz: the XAML namespace and the theme dictionary of its controls.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://dragablz.net/winfx/xaml/dragablz", "Dragablz")]
[assembly: XmlnsPrefix("http://dragablz.net/winfx/xaml/dragablz", "dragablz")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
