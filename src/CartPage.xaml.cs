/*
 * Shows the current user's cart and buys everything in it. GetData loads product names and prices
 * from a cart/products join and adds them up into the total field. buyBtnClick compares that total
 * with the wallet. It then sends one multi-statement command that subtracts the total, copies the
 * cart rows into orders and empties the cart. Every query goes through the shared User.cmd, so
 * each one clears the parameters and sets new text first.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace WPFprototype
{
    public partial class CartPage : Page
    {
        /// <summary>
        /// Sum of the listed prices, set only by GetData; buying charges this figure and does not
        /// read the cart again.
        /// </summary>
        decimal total;

        public CartPage()
        {
            InitializeComponent();
            GetData();
        }

        private void GetData()
        {
            User.cmd.Parameters.Clear();
            User.cmd.Parameters.AddWithValue("@idusers", User.CurrentUser.ID);
            User.cmd.CommandText = "SELECT productName, productPrice FROM db_lantevia.cart INNER JOIN db_lantevia.products USING (idproducts) WHERE idusers = @idusers ORDER BY productName";

            DataTable cartProducts = new DataTable();
            MySql.Data.MySqlClient.MySqlDataReader productReader = User.cmd.ExecuteReader();
            cartProducts.Load(productReader);
            // The reader is closed before the shared command's connection runs anything else.
            productReader.Close();

            // Reset so a refresh after buying starts from zero; an empty cart leaves 0 and shows a
            // zero total.
            total = 0;
            foreach (DataRow row in cartProducts.Rows)
            {
                total += (decimal)row["productPrice"];
            }
            ListBox1.ItemsSource = cartProducts.DefaultView;
            totalLabel.Content = "Yhteensä: " + total.ToString("c", System.Globalization.CultureInfo.CreateSpecificCulture("fi-FI"));
        }

        private void buyBtnClick(object sender, RoutedEventArgs e)
        {
            // A total equal to the wallet passes, e.g. 10.00 against 10.00 leaves 0.
            if (total > User.CurrentUser.Wallet)
            {
                CustomMessageBox.Show("Virhe", "Lompakossasi ei ole tarpeeksi rahaa.", CustomMessageBox.MessageBoxType.Error);
                return;
            }

            User.cmd.Parameters.Clear();
            User.cmd.Parameters.AddWithValue("@idusers", User.CurrentUser.ID);
            User.cmd.Parameters.AddWithValue("@total", total);
            User.cmd.CommandText = "UPDATE db_lantevia.users SET wallet = wallet - @total WHERE idusers = @idusers;"
                + " INSERT INTO db_lantevia.orders (idusers, idproducts) SELECT idusers, idproducts FROM db_lantevia.cart WHERE idusers = @idusers;"
                + " DELETE FROM db_lantevia.cart WHERE idusers = @idusers";
            User.cmd.ExecuteNonQuery();

            User.CurrentUser.UpdateWalletBalance();
            User.CurrentUser.StartOwnershipCheck();
            GetData();

            CustomMessageBox.Show("Ostoskori", "Ostos onnistui. Tuotteet löytyvät kirjastosta.", CustomMessageBox.MessageBoxType.Information);
        }
    }
}
