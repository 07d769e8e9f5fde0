using System.Windows;

namespace zalnomex.DbTransfer.UserInterface.Controls
{
    /// <summary>
    /// What MessageWindow.ShowWindow returns: the button chosen and the don't-show-again box
    /// (null when it was never set).
    /// </summary>
    public class MessageWindowResult
    {
        public MessageWindowResult(MessageBoxResult result, bool? dontShowAgain)
        {
            Result = result;
            DontShowAgain = dontShowAgain;
        }

        public MessageBoxResult Result { get; private set; }

        public bool? DontShowAgain { get; private set; }
    }
}
