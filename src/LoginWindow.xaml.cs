/*
 * Logs in through User.Login, opening the main window and closing itself on success, or opens
 * registration as a modal child window.
 */
using System.Windows;

namespace WPFprototype;

/// <summary>
///     Interaction logic for LoginWindow.xaml, the window the program starts with
/// </summary>
public partial class LoginWindow
{
    public LoginWindow()
    {
        // Runs before the UI is built so the shared command exists before any button handler
        // queries; repeat calls return early.
        User.CreateConnection();
        InitializeComponent();
    }

    private void loginButton_Click(object sender, RoutedEventArgs e)
    {
        if (User.Login(usernameTextBox.Text, passwordTextBox.Password))
        {
            new ApplicationWindow().Show();
            Close();
        }
        else
            CustomMessageBox.Show("Virhe", "Väärä käyttäjänimi tai salasana.", CustomMessageBox.MessageBoxType.Error);
    }

    private void registerButton_Click(object sender, RoutedEventArgs e)
    {
        new RegisterWindow { Owner = this }.ShowDialog();
    }
}
