/*
 * Integration tests of User against a live database. Each test inserts a fresh user, adds order or
 * cart rows where needed, and then checks Login and the owned-product list. All of them reuse the
 * shared static command.
 */
using System;
using Xunit;

namespace WPFprototype.Tests
{
    // Runs against the db_lantevia database that .ci/run loads from db/schema.sql.
    public class UserTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test; only the first call opens the connection, and
        /// later ones return early.
        /// </summary>
        public UserTests()
        {
            User.CreateConnection();
        }

        // Stores a user as RegisterWindow does, with a name of its own so that a rerun passes.
        private static (string name, int id) AddUser(string password, decimal wallet)
        {
            // The 32 hex digits of a new Guid, cut to 16 and prefixed with t, make a 17-character
            // name.
            string name = "t" + Guid.NewGuid().ToString("N").Substring(0, 16);
            User.cmd.Parameters.Clear();
            User.cmd.Parameters.AddWithValue("@username", name);
            User.cmd.Parameters.AddWithValue("@password", BCrypt.Net.BCrypt.HashPassword(password));
            User.cmd.Parameters.AddWithValue("@wallet", wallet);
            // The INSERT yields no result set, so ExecuteScalar returns the new id from the
            // SELECT; Convert copes with whatever integer type it comes back as.
            User.cmd.CommandText = "INSERT INTO db_lantevia.users (username, password, wallet) VALUES (@username, @password, @wallet); SELECT LAST_INSERT_ID()";
            return (name, Convert.ToInt32(User.cmd.ExecuteScalar()));
        }

        private static void AddProduct(string table, int userId, int productId)
        {
            User.cmd.Parameters.Clear();
            User.cmd.Parameters.AddWithValue("@idusers", userId);
            User.cmd.Parameters.AddWithValue("@idproducts", productId);
            // The table name is concatenated because identifiers can't be parameters; callers pass
            // only orders or cart.
            User.cmd.CommandText = "INSERT INTO db_lantevia." + table + " (idusers, idproducts) VALUES (@idusers, @idproducts)";
            User.cmd.ExecuteNonQuery();
        }

        [Fact]
        public void LoginChecksThePasswordAndSetsTheCurrentUser()
        {
            var (name, id) = AddUser("salasana", 12.50m);

            Assert.False(User.Login(name, "väärä"));
            Assert.False(User.Login(name + "x", "salasana"));
            Assert.True(User.Login(name, "salasana"));
            Assert.Equal(id, User.CurrentUser.ID);
            Assert.Equal(12.50m, User.CurrentUser.Wallet);
        }

        [Fact]
        public void OwnedProductsAreThoseInTheOrdersAndTheCart()
        {
            var (name, id) = AddUser("salasana", 0);
            AddProduct("orders", id, 1);
            Assert.True(User.Login(name, "salasana"));
            Assert.Equal(new[] { 1 }, User.CurrentUser.OwnedProducts);

            AddProduct("cart", id, 2);
            User.CurrentUser.StartOwnershipCheck();
            // Sorted because UNION gives no row order.
            User.CurrentUser.OwnedProducts.Sort();
            Assert.Equal(new[] { 1, 2 }, User.CurrentUser.OwnedProducts);
        }
    }
}
