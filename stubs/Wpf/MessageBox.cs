// Stand-in for WPF's message box (Mono has no WPF): shown as a Windows Forms message box.
namespace System.Windows
{
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => (MessageBoxResult)System.Windows.Forms.MessageBox.Show(messageBoxText);
    }
}
