/*
 * Keeps one shared MySQL command and the logged-in user. CreateConnection must run first. Login
 * then looks the name up, checks the password against the stored BCrypt hash and loads the user's
 * product ids. Each query method clears the shared parameters, sets its own text and closes its
 * reader before returning, since the connection serves one reader at a time.
 */
using System;
using System.Collections.Generic;
using MySql.Data.MySqlClient;

namespace WPFprototype
{
    public class User
    {
        /// <summary>
        /// Shared by every page; each caller must set both parameters and CommandText, because
        /// whatever the last call left stays.
        /// </summary>
        public static MySqlCommand cmd;
        public static User CurrentUser;

        public int ID;
        public decimal Wallet;
        public List<int> OwnedProducts = new();

        public static void CreateConnection()
        {
            if (cmd != null)
            {
                return;
            }
            MySqlConnection connection = new MySqlConnection(Environment.GetEnvironmentVariable("DB_CONNECTION")
                ?? "server=localhost;user id=kauppa;password=kauppa;database=db_lantevia");
            connection.Open();
            cmd = connection.CreateCommand();
        }

        public static bool Login(string username, string password)
        {
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@username", username);
            cmd.CommandText = "SELECT idusers, password, wallet FROM db_lantevia.users WHERE username = @username";

            User user = null;
            string hash = null;
            MySqlDataReader userReader = cmd.ExecuteReader();
            if (userReader.Read())
            {
                // Only the first matching row is read.
                user = new User { ID = (int)userReader["idusers"], Wallet = (decimal)userReader["wallet"] };
                hash = (string)userReader["password"];
            }
            userReader.Close();

            // An unknown name fails before Verify runs; on failure CurrentUser keeps whatever
            // value it had.
            if (user == null || !BCrypt.Net.BCrypt.Verify(password, hash))
            {
                return false;
            }
            CurrentUser = user;
            user.StartOwnershipCheck();
            return true;
        }

        public void StartOwnershipCheck()
        {
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@idusers", ID);
            // UNION drops duplicates, so a product that is both ordered and in the cart is listed
            // once, and cart items count as owned. Example: orders {1} and cart {1, 2} give 1 and
            // 2, in no set order.
            cmd.CommandText = "SELECT idproducts FROM db_lantevia.orders WHERE idusers = @idusers UNION SELECT idproducts FROM db_lantevia.cart WHERE idusers = @idusers";

            OwnedProducts.Clear();
            MySqlDataReader productReader = cmd.ExecuteReader();
            while (productReader.Read())
            {
                OwnedProducts.Add((int)productReader["idproducts"]);
            }
            productReader.Close();
        }

        public void UpdateWalletBalance()
        {
            cmd.Parameters.Clear();
            cmd.Parameters.AddWithValue("@id", ID);
            cmd.CommandText = "SELECT wallet FROM db_lantevia.users WHERE idusers = @id";
            Wallet = Convert.ToDecimal(cmd.ExecuteScalar());
            ApplicationWindow.GetWalletBalance(ApplicationWindow.lbl);
        }
    }
}
