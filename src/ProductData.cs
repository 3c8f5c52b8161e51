/*
 * Plain holder for one product's fields, all of them settable after construction; the constructor
 * copies its seven arguments into the matching properties in order.
 */
namespace WPFprototype
{
    public class ProductData
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public decimal Price { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public string Download { get; set; }

        public ProductData(int id, string name, int type, decimal price, string description, string image, string download)
        {
            ID = id;
            Name = name;
            Type = type;
            Price = price;
            Description = description;
            Image = image;
            Download = download;
        }
    }
}
