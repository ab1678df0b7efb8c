/*
 * Stand-in for WPF's System.Windows.MessageBox, which cannot be loaded on Linux. ListAllProcess
 * reports unreadable data files through it; here the message goes to standard error and the
 * answer is OK, as if the user had closed the box.
 */
namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0
    }

    public enum MessageBoxImage
    {
        Error = 16
    }

    public enum MessageBoxResult
    {
        OK = 1
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Console.Error.WriteLine(caption + ": " + messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}
