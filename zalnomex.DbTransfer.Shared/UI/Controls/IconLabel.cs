using System.Windows.Controls;

namespace zalnomex.DbTransfer.Shared.UI.Controls
{
    /// <summary>
    /// A Label for a heading; its Content is the text (or element) to show.
    /// </summary>
    public class IconLabel : Label
    {
    }
}
