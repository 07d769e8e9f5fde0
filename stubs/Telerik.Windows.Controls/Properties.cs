// Stand-in for the Telerik control suite (no registry serves it): the XAML namespace and the namespaces only named by using/xmlns.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.GridView")]

namespace Telerik.Windows.Controls.Navigation
{
    // EditMappingsWindow.xaml.cs and TransferValidationErrorsWindow.xaml.cs only import this namespace.
    internal static class NamespaceMarker { }
}

namespace Telerik.Windows.Controls.ProgressBar
{
    // UpdateWindow.xaml maps this namespace (xmlns:progressBar) but uses no type from it.
    internal static class NamespaceMarker { }
}
