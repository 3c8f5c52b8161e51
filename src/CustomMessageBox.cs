/*
 * Thin wrapper over the WPF MessageBox that always shows an OK button and picks the icon from the
 * given type, with an overload that leaves the title empty.
 */
using System.Windows;

namespace WPFprototype
{
    public static class CustomMessageBox
    {
        public enum MessageBoxType
        {
            Information,
            Error
        }

        public static void Show(string title, string message, MessageBoxType type)
        {
            MessageBoxImage icon = type == MessageBoxType.Error ? MessageBoxImage.Error : MessageBoxImage.Information;
            MessageBox.Show(message, title, MessageBoxButton.OK, icon);
        }

        public static void Show(string message, MessageBoxType type)
        {
            Show(string.Empty, message, type);
        }
    }
}
