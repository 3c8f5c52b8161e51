/*
 * Adds a whole-number amount from 0 to 1000 to the current user's wallet. It reads the stored
 * balance through the shared User.cmd, adds the amount, writes the sum back and refreshes the
 * user's cached balance. Open and close animations work as in the other windows, with the first
 * close held until the close storyboard completes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using MySql.Data.MySqlClient;

namespace WPFprototype;

/// <summary>
///     Interaction logic for wallet.xaml
/// </summary>
public partial class Wallet
{
    private bool _isClosingAnimationCompleted;

    public Wallet()
    {
        InitializeComponent();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        if (!AllowsTransparency)
            return;

        if (FindResource("WindowOpenAnimation") is not Storyboard openAnimation)
            return;
        openAnimation.Begin(this);
    }

    private void OnWindowClosing(object sender, CancelEventArgs e)
    {
        if (!AllowsTransparency)
            return;

        // Cancels the first close while the storyboard plays; the Completed handler sets the flag
        // and closes again.
        if (!_isClosingAnimationCompleted)
            e.Cancel = true;

        if (FindResource("WindowCloseAnimation") is not Storyboard closeAnimation)
            return;
        closeAnimation.Completed += OnWindowCloseAnimationCompleted;
        closeAnimation.Begin(this);
    }

    private void OnWindowCloseAnimationCompleted(object? sender, EventArgs e)
    {
        _isClosingAnimationCompleted = true;
        Close();
    }

    public void AddCurrency(object sender, RoutedEventArgs e)
    {
        if (Amount.Text != null)
        {
            int AmountInt = 0;

            try
            {
                // Text that is not a whole number, such as "12.5" or an empty box, throws here and
                // is handled by the catch below.
                AmountInt = int.Parse(Amount.Text);
                if (AmountInt > 1000)
                {
                    CustomMessageBox.Show("Virhe", "Voit siirtää korkeintaan 1000€ kerralla.",
                        CustomMessageBox.MessageBoxType.Error);
                    return;
                }

                // Zero passes both checks and still writes the balance back unchanged.
                if (AmountInt < 0)
                {
                    CustomMessageBox.Show("Virhe", "Et voi lisätä negatiivisia numeroita.",
                        CustomMessageBox.MessageBoxType.Error);
                    return;
                }
                
                User.cmd.CommandText = "SELECT wallet FROM db_lantevia.users WHERE idusers = @id";
                User.cmd.Parameters.Clear();
                User.cmd.Parameters.AddWithValue("@id", User.CurrentUser.ID);
                // Read, add and write back: a stored 250 plus 100 is written as 350.
                decimal CurrentAmount = Convert.ToDecimal(User.cmd.ExecuteScalar());
                CurrentAmount += AmountInt;
                User.cmd.CommandText = "UPDATE db_lantevia.users SET wallet = @wallet WHERE idusers = @id";
                // @id stays from the SELECT because the parameters are not cleared in between.
                User.cmd.Parameters.AddWithValue("@wallet", CurrentAmount);
                User.cmd.ExecuteNonQuery();
                User.CurrentUser.UpdateWalletBalance();
            
                Close();
                // The amount is formatted as fi-FI currency, so 100 shows as "100,00 €".
                CustomMessageBox.Show("Lompakko", AmountInt.ToString("c", System.Globalization.CultureInfo.CreateSpecificCulture("fi-FI")) + " lisätty lompakkoosi.", CustomMessageBox.MessageBoxType.Information);
            }
            catch
            {
                CustomMessageBox.Show("Virhe", "Määrä ei kelpaa.",
                    CustomMessageBox.MessageBoxType.Error);
            }
        }

    }

    private void CloseBtn_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
