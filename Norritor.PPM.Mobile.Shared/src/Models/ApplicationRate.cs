/*
 * Holds one stored application-rate row linked to a product by ProductId. Rate, area, dilution and
 * units are kept as strings, so only TankSize and Result are numeric, and SortOrder sets the row
 * order.
 */
using System;
using SQLite;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class ApplicationRate
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int ProductId { get; set; }
        public string AppRate { get; set; } = string.Empty;
        public string SquareFeet { get; set; } = string.Empty;
        public string DilutionRate { get; set; } = string.Empty;
        public int TankSize { get; set; }
        public string Units { get; set; } = string.Empty;
        public double Result { get; set; }
        public int SortOrder { get; set; }
        public DateTime ModifiedOn { get; set; }
    }
}
