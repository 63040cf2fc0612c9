/*
 * Treatment report stored locally under the string UniqueId, with the numeric Id kept as an
 * ordinary column. Its product, user-product, method and image lists and the TreatmentAbout object
 * are not stored in this row. The product, method and image types carry a TreatmentUniqueId field
 * for linking to the report. IsSynced, IsSaved and IsDeleted are stored flags, so a deleted report
 * stays as a marked row.
 */
using System;
using System.Collections.Generic;

namespace Norritor.PPM.Mobile.Shared.Models
{
    public class TreatmentReport
    {
        public int Id { get; set; }

        [SQLite.PrimaryKey]
        public string UniqueId { get; set; } = string.Empty;

        public string CustomerName { get; set; } = string.Empty;

        public string Address { get; set; } = string.Empty;

        public string Property { get; set; } = string.Empty;

        /// <summary>
        /// Dates, labour hours and most text fields are free values with no checks here.
        /// </summary>
        public DateTime Date { get; set; }

        public string PestControlTechnician { get; set; } = string.Empty;
        public string LabourHours { get; set; } = string.Empty;

        public int? InfestationLevelId { get; set; }

        public int TargetPestId { get; set; }

        public int? ApplicationMethodId { get; set; }

        public string ReportNumber { get; set; }

        public string InspectionDescription { get; set; }

        public string TreatmentDetails { get; set; }

        public string Recommendations { get; set; }

        public int? IndicationTypeId { get; set; }

        public DateTime ModifiedOn { get; set; }

        public bool IsSynced { get; set; }

        public bool IsSaved { get; set; }

        public string TreatmentAboutUniqueId { get; set; }

        [SQLite.Ignore]
        public List<TreatmentProduct> TreatmentProducts { get; set; } = new List<TreatmentProduct>();

        [SQLite.Ignore]
        public List<TreatmentUserProduct> TreatmentUserProducts { get; set; } = new List<TreatmentUserProduct>();

        [SQLite.Ignore]
        public List<TreatmentMethod> TreatmentMethods { get; set; } = new List<TreatmentMethod>();
        [SQLite.Ignore]
        public List<TreatmentImage> TreatmentImages { get; set; } = new List<TreatmentImage>();

        /// <summary>
        /// Starts as a new instance, not null.
        /// </summary>
        [SQLite.Ignore]
        public TreatmentAbout TreatmentAbout { get; set; } = new TreatmentAbout();

        public bool IsDeleted { get; set; }
    }
}
