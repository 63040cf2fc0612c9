/*
 * One country's status and exception text for a job, linked through JobId. The Country and
 * ClientWebJob navigation properties are not stored.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ClientWebJobDetails
    {
        public int Id { get; set; }
        public int JobId { get; set; }
        public int CountryId { get; set; }
        public int StatusId { get; set; }
        public string Exception { get; set; } = string.Empty;

        [SQLite.Ignore]
        public Country Country { get; set; }

        [SQLite.Ignore]
        public ClientWebJob ClientWebJob { get; set; }
    }
}
