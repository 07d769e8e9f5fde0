// Stand-in for the Telerik control suite (no registry serves it): the simple controls, each the plain WPF control.
namespace Telerik.Windows.Controls
{
    /// <summary>A plain WPF <see cref="System.Windows.Controls.Button" />.</summary>
    public class RadButton : System.Windows.Controls.Button { }

    /// <summary>A plain WPF <see cref="System.Windows.Controls.ListBox" />.</summary>
    public class RadListBox : System.Windows.Controls.ListBox { }

    /// <summary>A plain WPF <see cref="System.Windows.Controls.GroupBox" />.</summary>
    public class GroupBox : System.Windows.Controls.GroupBox { }
}
