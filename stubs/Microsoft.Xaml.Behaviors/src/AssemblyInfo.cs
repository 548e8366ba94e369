// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, written for this project (own code,
// shaped by its callers): maps the behaviours XAML namespace to this assembly, so XAML can write
// xmlns:b="http://schemas.microsoft.com/xaml/behaviors".
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
