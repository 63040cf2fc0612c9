/*
 * Extra document attached to a product label, with a PDF reference, an online URL and an optional
 * sort order.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ProductLabelAdditionalDocuments
    {
        [SQLite.PrimaryKey]
        public int Id { get; set; }
        public int ProductLabelId { get; set; }
        public string DocumentName { get; set; }
        public string PDF { get; set; }
        public int? SortOrder { get; set; }
        public string PDFOnlineUrl { get; set; }
    }
}
