/*
 * Extra document attached to a product, with a PDF reference, an online URL and an optional sort
 * order.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ProductAdditionalDocuments
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }

        public int ProductId { get; set; }

        public string DocumentName { get; set; }

        public string PDF { get; set; }
        public int? SortOrder { get; set; }

        public string PDFOnlineUrl { get; set; }
    }
}
