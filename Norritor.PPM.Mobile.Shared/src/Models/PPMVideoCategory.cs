using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Category of user-uploaded videos; PPMVideo.PPMVideoCategoryId refers to Id.
    /// </summary>
    public class PPMVideoCategory
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
    }
}
