/*
 * Hosts the shop application's main window. The navigation buttons put a new page into the Main
 * frame and set the title label. A static label shows the current user's wallet balance in Finnish
 * currency format, and the wallet button opens a modal dialog. When the window is transparent, the
 * first close is cancelled so a close storyboard can play, and its completion handler closes the
 * window for real.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Net.Mail;



namespace WPFprototype{
    public partial class ApplicationWindow : Window
    {
        public ApplicationWindow()
        {
            InitializeComponent();
            Main.Content = new ShopPage();
            // Because this field is public and static, GetWalletBalance can refresh the visible
            // balance without a reference to the window.
            lbl = walletBalance;
            GetWalletBalance(lbl);
        }



        //This fixes the window so it cant go on top of the bottom task bar and is the correct custom size on all devices.
        protected override void OnSourceInitialized(EventArgs e)
        {
            // The HwndSource only exists from this point on, so the message hook is attached here
            // and not in the constructor.
            base.OnSourceInitialized(e);
            ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(this)).AddHook(new System.Windows.Interop.HwndSourceHook(WindowFix.HookProc));
        }


        private void ShopBtnClick(object sender, RoutedEventArgs e)
        {
            // A new page instance is created on every click, so nothing on a page is kept between
            // visits.
            Main.Content = new ShopPage();
            TitleLabel.Content = "Kauppa";
        }
        private void LibaryBtnClick(object sender, RoutedEventArgs e)
        {
            Main.Content = new LibaryPage();
            TitleLabel.Content = "Kirjasto";
        }

        private void CartBtnClick(object sender, RoutedEventArgs e)
        {
            Main.Content = new CartPage();
            TitleLabel.Content = "Ostoskori";
        }

        public static Label lbl = new Label();

        public static void GetWalletBalance(Label lbl)
        {
            // The "c" format with fi-FI uses a decimal comma and a trailing euro sign, so 12.5 is
            // shown as "12,50 €".
            lbl.Content = User.CurrentUser.Wallet.ToString("c", System.Globalization.CultureInfo.CreateSpecificCulture("fi-FI"));

        }
        private void WalletBtnClick(object sender, RoutedEventArgs e)
        {
            var addPopup = new Wallet
            {
                Owner = this
            };
            // ShowDialog blocks until the wallet closes, and Owner keeps the dialog tied to this
            // window.
            addPopup.ShowDialog();
        }

        // Below is all the code for the border and windowsstate maximized

        #region Window Border & Animation

        private bool _isClosingAnimationCompleted;

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Both animations only run on a transparent window; otherwise loading and closing
            // proceed normally.
            if (AllowsTransparency == false)
            {
                return;
            }

            var windowOpenStoryboard = FindResource("WindowOpenAnimation") as Storyboard;

            if (windowOpenStoryboard == null)
            {
                return; // Animation failed to load
            }

            windowOpenStoryboard.Begin(this);
        }

        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            if (AllowsTransparency == false)
            {
                return;
            }

            // After the close animation, the flag is true, so the second Close call is allowed
            // through.
            if (_isClosingAnimationCompleted == false)
            {
                // Cancel window close so that we can play the close animation
                e.Cancel = true;
            }

            var windowCloseStoryboard = FindResource("WindowCloseAnimation") as Storyboard;

            if (windowCloseStoryboard == null)
            {
                return; // Animation failed to load
            }

            windowCloseStoryboard.Completed += OnWindowCloseAnimationCompleted;
            windowCloseStoryboard.Begin(this);
        }

        private void OnWindowCloseAnimationCompleted(object sender, EventArgs e)
        {
            // The flag must be set before Close, or OnWindowClosing would cancel that close again.
            _isClosingAnimationCompleted = true;
            this.Close();
        }


        #endregion


        #region Custom Window Buttons

        //These are the custom buttons we added for the custom window
        private void MinimizeBtn_Click(object sender, RoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void MaximizeBtn_Click(object sender, RoutedEventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
            {
                SystemCommands.RestoreWindow(this);
            }

            else
            {
                SystemCommands.MaximizeWindow(this);
            }
        }
        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            // Close raises OnWindowClosing, so this button also plays the close animation.
            this.Close();
        }

        #endregion
    }
}
