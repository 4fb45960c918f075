// Test double of WPF's MessageBox, which does not exist outside Windows: it records the messages
// that SqlReport shows instead of opening a window.
using System.Collections.Generic;

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK
    }

    public enum MessageBoxImage
    {
        Error
    }

    public static class MessageBox
    {
        public static List<string> Shown = new List<string>();

        public static void Show(string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Shown.Add(text);
        }
    }
}
