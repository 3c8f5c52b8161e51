/*
 * Registers an int attached property, BindableSelectionStart, owned by this class, with the static
 * Get/Set pair that XAML uses on any element; unset, it reads as 0.
 */
using System.Windows;

namespace WPFprototype
{
    public static class PwBoxHelper
    {
        public static readonly DependencyProperty BindableSelectionStartProperty =
            DependencyProperty.RegisterAttached("BindableSelectionStart", typeof(int), typeof(PwBoxHelper));

        public static int GetBindableSelectionStart(DependencyObject obj)
        {
            return (int)obj.GetValue(BindableSelectionStartProperty);
        }

        public static void SetBindableSelectionStart(DependencyObject obj, int value)
        {
            obj.SetValue(BindableSelectionStartProperty, value);
        }
    }
}
