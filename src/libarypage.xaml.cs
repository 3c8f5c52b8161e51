/*
 * Loads one page of the current user's purchased products from the database into a bound list and
 * lets the user page through them. It also tints the page by the hour of day and downloads a
 * product as a zip from a file server. GetData runs a count query and then a page query on the
 * shared User.cmd command, fills libraryProducts and decides which paging buttons are enabled.
 * Each paging click changes pageIndex and goes through RefreshData, which empties the list, calls
 * GetData and refreshes the ListBox. DownloadBtnClick hands off to ZipDownload, which sends the
 * request over one TCP connection and receives the file over a second.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;

namespace WPFprototype
{
    /// <summary>
    /// Interaction logic for LibaryPage.xaml
    /// </summary>
    public partial class LibaryPage : Page
    {
        /// <summary>
        /// 1-based page number; GetData derives the row offset from it.
        /// </summary>
        int pageIndex = 1;
        int pageItems = 8;
        /// <summary>
        /// Counts calls to RefreshData so that the first call is ignored.
        /// </summary>
        int selectionChanged;
        List<ProductData> libraryProducts = new();
        int numRows;
        /// <summary>
        /// Row count divided by pageItems, kept fractional. For example, 20 rows give 2.5, and
        /// Math.Ceiling of this is the last page number.
        /// </summary>
        double numPages;

        #region Init and general
        public LibaryPage()
        {
            InitializeComponent();
            GetColors();
            GetData();
            // GetData has already filled this list. Later reloads change this same list in place,
            // which is why Items.Refresh is needed after them.
            ListBox1.ItemsSource = libraryProducts;
            pageLabel.Content = pageIndex.ToString();
        }

        private void GetData()
        {
            // All paging buttons start disabled and are re-enabled at the end only when a
            // neighbouring page exists.
            pagePrev.IsEnabled = false;
            pageNext.IsEnabled = false;
            pageFirst.IsEnabled = false;
            pageLast.IsEnabled = false;

            // User.cmd is shared, so parameters from any earlier query are cleared first.
            User.cmd.Parameters.Clear();
            User.cmd.Parameters.AddWithValue("@idusers", User.CurrentUser.ID);
            User.cmd.CommandText = "SELECT COUNT(*) FROM db_lantevia.products INNER JOIN db_lantevia.orders ON db_lantevia.products.idproducts = db_lantevia.orders.idproducts WHERE idusers = @idusers";
            // A selected index above 0 is used directly as the productType value; index 0 means no
            // type filter.
            if (typeSelect.SelectedIndex > 0)
            {
                User.cmd.Parameters.AddWithValue("@type", typeSelect.SelectedIndex);
                User.cmd.CommandText = "SELECT COUNT(*) FROM db_lantevia.products INNER JOIN db_lantevia.orders ON db_lantevia.products.idproducts = db_lantevia.orders.idproducts WHERE (productType = @type) AND (idusers = @idusers)";
            }
            numRows = Convert.ToInt32(User.cmd.ExecuteScalar());

            User.cmd.CommandText = "SELECT * FROM db_lantevia.products INNER JOIN db_lantevia.orders USING (idproducts) WHERE idusers = @idusers ORDER BY productName LIMIT @start,@amount";
            // Clearing again drops the count query's parameters, so @idusers and, when filtering,
            // @type are added anew.
            User.cmd.Parameters.Clear();
            User.cmd.Parameters.AddWithValue("@idusers", User.CurrentUser.ID);
            if (typeSelect.SelectedIndex > 0)
            {
                User.cmd.Parameters.AddWithValue("@type", typeSelect.SelectedIndex);
                User.cmd.CommandText = "SELECT * FROM db_lantevia.products INNER JOIN db_lantevia.orders USING (idproducts) WHERE (productType = @type) AND (idusers = @idusers) ORDER BY productName LIMIT @start,@amount";
            }
            // Zero-based row offset: page 3 with 8 items starts at row 16.
            User.cmd.Parameters.AddWithValue("@start", (pageIndex * pageItems) - pageItems);
            User.cmd.Parameters.AddWithValue("@amount", pageItems);

            MySql.Data.MySqlClient.MySqlDataReader productReader = User.cmd.ExecuteReader();
            while (productReader.Read())
            {
                int id = (int)productReader["idproducts"];

                string name;
                // A NULL column makes the string cast throw, and the catch substitutes a fallback.
                // The id, productType and productPrice columns have no such fallback, so a failed
                // cast there ends GetData with an exception.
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
                    // imagePath is used as a prefix, and the icon file name is appended to it.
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

                libraryProducts.Add(new ProductData(id, name, type, price, description, image, download));
            }

            productReader.Close();

            numPages = (double)numRows / pageItems;
            // Previous and first are enabled from page 2 on.
            if ((pageIndex - 1) > 0)
            {
                pagePrev.IsEnabled = true;
                pageFirst.IsEnabled = true;
            }
            // Next and last are enabled while pageIndex is below the fractional page count. With
            // 20 rows (2.5 pages), pages 1 and 2 enable them and page 3 does not.
            if (pageIndex < numPages)
            {
                pageNext.IsEnabled = true;
                pageLast.IsEnabled = true;
            }
        }

        private void GetColors()
        {
            // The hour in 24-hour form picks one of three palettes: 9–14 day, 15–20 and 3–8
            // sunrise or sunset, 21–2 night. For example, hour 16 takes the middle branch.
            int time = int.Parse(DateTime.Now.ToString("HH"));

            if (time >= 9 && time < 15)     //Day mode
            {
                color1.Color = Color.FromRgb(0x00, 0x00, 0x80); //Navy Blue
                color2.Color = Color.FromRgb(0xc0, 0xc0, 0xc0); //Silver
            }
            else if ((time >= 15 && time < 21) || (time >= 3 && time < 9))      //Sunrise and Sunset
            {
                color1.Color = Color.FromRgb(0x40, 0x40, 0x80); //Blue Violet
                color2.Color = Color.FromRgb(0xff, 0x80, 0x00); //Orange
            }
            else if (time >= 21 || time < 3)    //Night mode
            {
                color1.Color = Color.FromRgb(0x00, 0x00, 0x00); //Black
                color2.Color = Color.FromRgb(0x00, 0x00, 0x40); //Dark Dark Blue
            }
        }
        #endregion

        #region MainButtonsAndList

        private void ShowPCanvas(object sender, EventArgs e)
        {
            ProductCanvas.Visibility = System.Windows.Visibility.Visible;
        }

        private void RefreshData(object sender, EventArgs e)
        {
            // The first call only bumps the counter, and every later call reloads. The paging
            // handlers also route through here, so they are subject to the same skip.
            if (selectionChanged < 1)
            {
                selectionChanged++;
            }
            else
            {
                // GetData appends, so the list is emptied first. A plain List raises no change
                // notifications, hence the explicit Items.Refresh.
                libraryProducts.Clear();
                GetData();
                ListBox1.Items.Refresh();
                // Hides the product detail canvas, which ShowPCanvas shows again.
                ProductCanvas.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void pagePrevClick(object sender, EventArgs e)
        {
            // No lower bound is checked here; the button is enabled only while pageIndex is above
            // 1.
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

        private void pageFirstClick(object sender, System.Windows.RoutedEventArgs e)
        {
            pageIndex = 1;
            pageLabel.Content = pageIndex.ToString();

            RefreshData(sender, e);
        }

        private void pageLastClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Rounds the fractional page count up, so 2.5 pages give page 3.
            pageIndex = (int)Math.Ceiling(numPages);
            pageLabel.Content = pageIndex.ToString();

            RefreshData(sender, e);
        }

        private async void DownloadBtnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Any exception, including a null selection or a failed connection, lands in the
            // catch, which shows an error box and restores the button text.
            try
            {
                downloadBtn.Content = "Ladataan...";
                ProductData selected = ListBox1.SelectedItem as ProductData;
                // The returned value is not used.
                await ZipDownload(User.CurrentUser.ID, selected.ID, selected.Name);
                downloadBtn.Content = "Lataa";
            }
            catch
            {
                CustomMessageBox.Show("Virhe", "Lataus epäonnistui.", CustomMessageBox.MessageBoxType.Error);
                downloadBtn.Content = "Lataa";
            }
        }

        private static async Task<int> ZipDownload(int userId, int productId, string productName)
        {
            // Define the port
            int port = 3037;

            // Resolve DNS to get IP address
            IPHostEntry ipHostInfo = await Dns.GetHostEntryAsync(Environment.GetEnvironmentVariable("FILE_SERVER") ?? "10.146.4.49");

            // Takes the second resolved address when there are at least two, otherwise the first.
            // Three addresses give index 1 and one gives index 0; an empty list gives -1 and
            // throws.
            IPAddress ipAddress = ipHostInfo.AddressList[Math.Min(1, ipHostInfo.AddressList.Length - 1)];
            IPEndPoint serverEndPoint = new IPEndPoint(ipAddress, port);

            // Create a Socket
            using Socket serverSocket = new Socket(serverEndPoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

            // Connect the socket to the server
            await serverSocket.ConnectAsync(serverEndPoint);

            // Send the file request
            int[] file = new int[2] { userId, productId };
            // The request is two bytes, user id then product id. Convert.ToByte throws
            // OverflowException for values outside 0–255, so both ids must fit in a byte.
            byte[] fileBytes = new byte[2];
            for (int i = 0; i < 2; i++)
            {
                fileBytes[i] = Convert.ToByte(file[i]);
            }
            // The first connection only carries the request and is closed right after sending. The
            // file comes back over a new connection to the same address and port.
            serverSocket.Send(fileBytes);

            // Close the socket
            serverSocket.Close();

            // Connect to the server
            string downloadPath = Environment.GetEnvironmentVariable("USERPROFILE") + "\\Downloads\\" + ToFileName(productName) + "_(" + productId + ").zip";

            using TcpClient client = new TcpClient();
            await client.ConnectAsync(ipAddress, port);

            // Get the network stream
            using NetworkStream serverStream = client.GetStream();

            // Read the data from the server and save to file
            using (MemoryStream ms = new MemoryStream())
            {
                // CopyTo reads synchronously until the server ends the stream, so the whole zip is
                // buffered in memory before it is written. The write replaces any existing file at
                // that path.
                serverStream.CopyTo(ms);
                File.WriteAllBytes(path: downloadPath, bytes: ms.ToArray());
            }

            CustomMessageBox.Show("Tiedosto ladattu", "Tiedosto ladattu kohteeseen: " + downloadPath, CustomMessageBox.MessageBoxType.Information);

            // Always returns 0.
            return 0;
        }

        private static string ToFileName(string name)
        {
            // For example, "A/B" becomes "A_B", so the saved file for product 7 is A_B_(7).zip in
            // the user's Downloads folder.
            char[] invalid = Path.GetInvalidFileNameChars();
            // A null name yields an empty string. Each invalid character is replaced one for one,
            // so the length is kept.
            char[] chars = (name ?? string.Empty).ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }
            return new string(chars);
        }
        #endregion
    }
}
