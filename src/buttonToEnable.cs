/*
 * Two one-way WPF value converters. The first turns a product id into an enabled flag that is
 * false when the current user already owns that product. The second subtracts a numeric parameter
 * from a numeric bound value. Both throw NotSupportedException from ConvertBack.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Data;

namespace WPFprototype
{
    public class ButtonToEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                throw new ArgumentException("value cannot be null");
            }
            // The cast needs a boxed int, and any other type throws InvalidCastException. The
            // result is false, which disables the target, exactly when the id is among the owned
            // products.
            if (User.CurrentUser.OwnedProducts.Contains((int)value))
            {
                return false;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class SubtractConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double number = System.Convert.ToDouble(value);
            double subtrahend = System.Convert.ToDouble(parameter);
            return number - subtrahend;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
