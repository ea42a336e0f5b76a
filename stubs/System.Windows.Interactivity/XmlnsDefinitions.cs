// Stand-in for Microsoft's System.Windows.Interactivity (Blend SDK): the XML namespace its XAML users name.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]
