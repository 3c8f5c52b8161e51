/*
 * Lists store products from the database a page at a time, with an optional type filter and
 * sorting. It adds the selected product to the current user's cart and runs a text search over
 * names and descriptions. GetData counts the matching rows, builds the page query on the shared
 * User.cmd command, fills storeProducts and enables the paging buttons that have a neighbouring
 * page. Paging clicks change pageIndex and go through RefreshData, which empties the list,
 * reloads, calls StartOwnershipCheck and refreshes the ListBox. Search replaces the list contents
 * with every match, outside paging.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace WPFprototype
{
    public partial class ShopPage : Page
    {
        int pageIndex = 1;
        int pageItems = 8;
        /// <summary>
        /// Counts RefreshData calls; the first three are ignored.
        /// </summary>
        int selectionChanged;
        List<ProductData> storeProducts = new();
        int numRows;
        double numPages;

        #region Init and general
        public ShopPage()
        {
            InitializeComponent();
            GetData();
            ListBox1.ItemsSource = storeProducts;
            pageLabel.Content = pageIndex.ToString();
        }

        private void GetData()
        {
            pagePrev.IsEnabled = false;
            pageNext.IsEnabled = false;
            pageFirst.IsEnabled = false;
            pageLast.IsEnabled = false;

            // Without a type filter the count covers every product. With one, the parameters are
            // cleared and only @type is bound.
            User.cmd.CommandText = "SELECT COUNT(*) FROM db_lantevia.products";
            if (typeSelect.SelectedIndex > 0)
            {
                User.cmd.Parameters.Clear();
                User.cmd.Parameters.AddWithValue("@type", typeSelect.SelectedIndex);
                User.cmd.CommandText = "SELECT COUNT(*) FROM db_lantevia.products WHERE productType = @type";
            }
            numRows = Convert.ToInt32(User.cmd.ExecuteScalar());

            // Sort column and direction come only from these fixed literals and are concatenated
            // into the SQL text, since placeholders cannot carry identifiers. Null controls leave
            // the default of name ascending.
            string orderBy = "productName";
            string order = "ASC";
            if (SortDropdown != null)
            {
                switch (SortDropdown.SelectedIndex)
                {
                    case 0:
                        orderBy = "productName";
                        break;
                    case 1:
                        orderBy = "productPrice";
                        break;
                    case 2:
                        orderBy = "productType";
                        break;
                    default:
                        orderBy = "productName";
                        break;

                }
            }
            if (SortOrder != null)
            {
                switch (SortOrder.SelectedIndex)
                {
                    case 0:
                        order = "ASC";
                        break;
                    case 1:
                        order = "DESC";
                        break;
                    default:
                        order = "ASC";
                        break;

                }
            }

            // Drops the count query's parameters before the page query's parameters are bound.
            User.cmd.Parameters.Clear();

            string cmdString = "SELECT * FROM db_lantevia.products ORDER BY " + orderBy + " " + order + " LIMIT @start,@amount";

            if (typeSelect.SelectedIndex > 0)
            {
                User.cmd.Parameters.AddWithValue("@type", typeSelect.SelectedIndex);
                cmdString = "SELECT * FROM db_lantevia.products WHERE productType = @type ORDER BY " + orderBy + " " + order + " LIMIT @start,@amount";
            }
            User.cmd.CommandText = cmdString;
            // Same offset rule as elsewhere: page 2 with 8 items starts at row 8.
            User.cmd.Parameters.AddWithValue("@start", (pageIndex * pageItems) - pageItems);
            User.cmd.Parameters.AddWithValue("@amount", pageItems);

            MySql.Data.MySqlClient.MySqlDataReader productReader = User.cmd.ExecuteReader();
            while (productReader.Read())
            {
                int id = (int)productReader["idproducts"];

                string name;
                // The nullable text columns fall back to a default when the cast fails; id, type
                // and price do not.
                try
                {
                    name = (string)productReader["productName"];
                }
                catch
                {
                    name = "No name";
                }

                int type = (int)productReader["productType"];

                decimal price = (decimal)productReader["productPrice"];

                string description;
                try
                {
                    description = (string)productReader["productDescription"];
                }
                catch
                {
                    description = "No description";
                }


                string image;
                try
                {
                    image = (string)productReader["imagePath"] + "icon.png";
                }
                catch
                {
                    image = "/images/placeholder.png";
                }

                string download;
                try
                {
                    download = (string)productReader["downloadPath"];
                }
                catch
                {
                    download = "";
                }
                storeProducts.Add(new ProductData(id, name, type, price, description, image, download));
            }

            productReader.Close();

            numPages = (double)numRows / pageItems;
            if ((pageIndex-1) > 0)
            {
                pagePrev.IsEnabled = true;
                pageFirst.IsEnabled = true;
            }
            // Next and last stay enabled while pageIndex is below the fractional page count. For
            // example, 17 rows give 2.125 pages, so page 3 is the last.
            if (pageIndex < numPages)
            {
                pageNext.IsEnabled = true;
                pageLast.IsEnabled = true;
            }
        }
        #endregion

        #region MainButtonsAndList

        private void RefreshData(object sender, EventArgs e)
        {
            // The first three calls only increment the counter, and page button clicks are subject
            // to the same skip.
            if (selectionChanged < 3)
            {
                selectionChanged++;
            }
            else
            {
                storeProducts.Clear();
                GetData();

                // Called after each reload of storeProducts here, after adding to the cart and
                // after a search.
                User.CurrentUser.StartOwnershipCheck();

                ListBox1.Items.Refresh();
                ProductCanvas.Visibility = Visibility.Hidden;
            }
        }

        private void ShowPCanvas(object sender, EventArgs e)
        {
            ProductCanvas.Visibility = Visibility.Visible;
        }

        private void pagePrevClick(object sender, EventArgs e)
        {
            pageIndex--;
            pageLabel.Content = pageIndex.ToString();

            RefreshData(sender, e);
        }

        private void pageNextClick(object sender, EventArgs e)
        {
            pageIndex++;
            pageLabel.Content = pageIndex.ToString();

            RefreshData(sender, e);
        }

        private void pageFirstClick(object sender, RoutedEventArgs e)
        {
            pageIndex = 1;
            pageLabel.Content = pageIndex.ToString();

            RefreshData(sender, e);
        }

        private void pageLastClick(object sender, RoutedEventArgs e)
        {
            // For example, 2.125 pages round up to page 3.
            pageIndex = (int)Math.Ceiling(numPages);
            pageLabel.Content = pageIndex.ToString();

            RefreshData(sender, e);
        }

        private void buyBtnClick(object sender, RoutedEventArgs e)
        {
            // With no selection, selected is null and reading its ID throws; there is no catch
            // here.
            ProductData selected = ListBox1.SelectedItem as ProductData;
            int selectedIndex = ListBox1.SelectedIndex;

            User.cmd.Parameters.Clear();
            User.cmd.Parameters.AddWithValue("@idusers",User.CurrentUser.ID);
            User.cmd.Parameters.AddWithValue("@idproducts", selected.ID);
            User.cmd.CommandText = "INSERT INTO db_lantevia.cart (idusers, idproducts) VALUES (@idusers, @idproducts)";
            
            // Each click inserts a new cart row for the user and product.
            User.cmd.ExecuteNonQuery();

            CustomMessageBox.Show("Tuote lisätty ostoskoriin.", CustomMessageBox.MessageBoxType.Information);

            User.CurrentUser.StartOwnershipCheck();

            // Clearing and then restoring the index makes the ListBox raise two selection changes,
            // so anything bound to the selection is re-evaluated for the same item.
            ListBox1.SelectedIndex = -1;
            ListBox1.SelectedIndex = selectedIndex;
        }

        private void searchBtnClick(object sender, RoutedEventArgs e)
        {
            // Wrapping the text in % makes LIKE match it anywhere, so cat becomes %cat%. Empty
            // text becomes %%, which matches every row whose name or description is not NULL.
            string query = "%" + searchBox.Text + "%";
            
            storeProducts.Clear();

            User.cmd.Parameters.Clear();

            User.cmd.Parameters.AddWithValue("@search", query);
            // The search ignores the type filter, sort order and paging and returns every match.
            // pageIndex and the paging buttons are left as they were.
            User.cmd.CommandText = "SELECT * FROM db_lantevia.products WHERE productName LIKE @search OR productDescription LIKE @search";

            MySql.Data.MySqlClient.MySqlDataReader productReader = User.cmd.ExecuteReader();
            while (productReader.Read())
            {
                int id = (int)productReader["idproducts"];

                string name;
                try
                {
                    name = (string)productReader["productName"];
                }
                catch
                {
                    name = "No name";
                }

                int type = (int)productReader["productType"];

                decimal price = (decimal)productReader["productPrice"];

                string description;
                try
                {
                    description = (string)productReader["productDescription"];
                }
                catch
                {
                    description = "No description";
                }


                string image;
                try
                {
                    image = (string)productReader["imagePath"] + "icon.png";
                }
                catch
                {
                    image = "/images/placeholder.png";
                }

                string download;
                try
                {
                    download = (string)productReader["downloadPath"];
                }
                catch
                {
                    download = "";
                }

                storeProducts.Add(new ProductData(id, name, type, price, description, image, download));
            }

            productReader.Close();

            User.CurrentUser.StartOwnershipCheck();

            ListBox1.Items.Refresh();
            ProductCanvas.Visibility = Visibility.Hidden;
        }

        private void searchKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // KeyEventArgs derives from RoutedEventArgs, so it can be passed straight to the
                // click handler.
                searchBtnClick(sender, e);
            }
        }
        #endregion
    }
}
