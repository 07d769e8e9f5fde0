/*
 * A Control subclass with no behaviour of its own beyond an empty constructor.
 */
namespace zalnomex.DbTransfer.UserInterface.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    
    public class RunningIcon : Control
    {
        public RunningIcon()
        {
        }
    }
}
