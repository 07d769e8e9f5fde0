using System.Windows.Controls;

namespace zalnomex.DbTransfer.Shared.UI.Controls
{
    /// <summary>
    /// The strip above a window's body; it shows whatever Content is given to it.
    /// </summary>
    public class TopToolbarControl : ContentControl
    {
    }

    /// <summary>
    /// The strip below a window's body; it shows whatever Content is given to it.
    /// </summary>
    public class BottomToolbarControl : ContentControl
    {
    }
}
