/*
 * Lets a new user register: it checks the username and password lengths and the confirmation,
 * looks the username up in the users table, and inserts a new row with a BCrypt hash and a zero
 * wallet if the name is free. All database work goes through the shared User.cmd command, which
 * the constructor prepares by calling User.CreateConnection. With AllowsTransparency on, opening
 * and closing play storyboards, and the first close request is held back until the close animation
 * finishes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Animation;

namespace WPFprototype;

/// <summary>
///     Interaction logic for RegisterWindow.xaml
/// </summary>
public partial class RegisterWindow
{
    /// <summary>
    /// Set only by the close animation's Completed handler, so that the Close call made there is
    /// not cancelled again.
    /// </summary>
    private bool _isClosingAnimationCompleted;

    public RegisterWindow()
    {
        // Runs before InitializeComponent, so the shared command is set up before any button can
        // reach it.
        User.CreateConnection();
        InitializeComponent();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        HwndSource source = (HwndSource)PresentationSource.FromVisual(this);
        // Done here because the HwndSource only exists once the native window handle has been
        // created, and the hook receives that window's messages.
        source.AddHook(new HwndSourceHook(WindowFix.HookProc));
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

        // The first close is cancelled so the storyboard can play; OnWindowCloseAnimationCompleted
        // then sets the flag and calls Close again, which goes through.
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

    private void registerButton_Click(object sender, RoutedEventArgs e)
    {
        int newUserNameLength = usernameTextBox.Text.Length;
        int newPasswordLength = passwordTextBox.Password.Length;

        // Both lengths must be 4 to 20 inclusive. For example, a 3-character name with a
        // 25-character password gets the combined message, and a 3-character name with a valid
        // password gets the username-only message.
        if (newUserNameLength < 4 || newUserNameLength > 20)
        {
            if (newPasswordLength < 4 || newPasswordLength > 20)
                CustomMessageBox.Show("Virhe", "Käyttäjänimi ja salasanan pituus voi olla vain 4-20 välillä.",
                    CustomMessageBox.MessageBoxType.Error);
            else
                CustomMessageBox.Show("Virhe", "Käyttäjänimen pitää olla 4-20 merkkiä pitkä.",
                    CustomMessageBox.MessageBoxType.Error);
        }
        else
        {
            if (newPasswordLength is < 4 or > 20)
                CustomMessageBox.Show("Virhe", "Salasanan pitää olla 4-20 merkkiä pitkä.",
                    CustomMessageBox.MessageBoxType.Error);
            else
            {
                if (passwordTextBox.Password == cPasswordTextBox.Password)
                {
                    try
                    {
                        string newHash = BCrypt.Net.BCrypt.HashPassword(passwordTextBox.Password);
                        // User.cmd is shared, so its text and parameters are reset before each
                        // use.
                        User.cmd.CommandText = "SELECT * FROM db_lantevia.users WHERE username = @username";
                        User.cmd.Parameters.Clear();
                        User.cmd.Parameters.AddWithValue("@username", usernameTextBox.Text);
                        User.cmd.CommandType = System.Data.CommandType.Text;
                        MySql.Data.MySqlClient.MySqlDataReader dr = User.cmd.ExecuteReader();
                        bool foundUser = false;
                        // Only whether at least one row exists matters, so reading stops after the
                        // first row.
                        while (dr.Read())
                        {
                            foundUser = true;
                            break;
                        }

                        // The reader is closed before the same command runs the INSERT.
                        dr.Close();

                        if (foundUser)
                            CustomMessageBox.Show("Käyttäjänimi varattu. Kokeile eri käyttäjänimeä.",
                                CustomMessageBox.MessageBoxType.Error);
                        else
                        {
                            User.cmd.CommandText =
                                "INSERT INTO db_lantevia.users (username, password, wallet) VALUES (@username, @password, 0)";
                            // Parameters are not cleared here, so the INSERT reuses the @username
                            // value added for the lookup.
                            User.cmd.Parameters.AddWithValue("@password", newHash);
                            User.cmd.ExecuteNonQuery();
                            CustomMessageBox.Show("Rekisteröinti", "Tilisi on luotu.",
                                CustomMessageBox.MessageBoxType.Information);
                            Close();
                        }
                    }
                    catch
                    {
                        CustomMessageBox.Show("Virhe", "Virhe tilin luomisessa.",
                            CustomMessageBox.MessageBoxType.Error);
                    }
                }
                else
                {
                    if (passwordTextBox.Password != cPasswordTextBox.Password)
                        CustomMessageBox.Show("Virhe", "Salasanat eivät täsmää",
                            CustomMessageBox.MessageBoxType.Error);
                    else
                        CustomMessageBox.Show("Virhe", "Jokin meni vikaan!",
                            CustomMessageBox.MessageBoxType.Error);
                }
            }
        }
    }

    private void MinimizeBtn_Click(object sender, RoutedEventArgs e)
    {
        SystemCommands.MinimizeWindow(this);
    }

    private void CloseBtn_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
