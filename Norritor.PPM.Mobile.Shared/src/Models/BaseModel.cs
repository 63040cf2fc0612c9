using SQLite;
using System;
using System.Linq;

namespace Norritor.PPM.Mobile.Shared.Models
{
    /// <summary>
    /// Base Model
    /// </summary>
    public class BaseModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseModel"/> class.
        /// </summary>
        public BaseModel()
        {
            // Both stamps use local device time, not UTC, so comparisons with server or UTC times
            // need converting.
            this.CreatedOn = System.DateTime.Now;
            this.ModifiedOn = System.DateTime.Now;
        }
        /// <summary>
        /// Gets / Sets the identifier for this record
        /// </summary>
        public virtual int Id { get; set; }

        /// <summary>
        /// Gets / Sets a value indicating whether the record is active / in-active.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Gets / Sets a value indicating whether the record is deleted  / not deleted.
        /// </summary>
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Gets / Sets the user who created the record.
        /// </summary>
        public int CreatedBy { get; set; }

        /// <summary>
        /// Gets / Sets the creation date..
        /// </summary>
        public DateTime CreatedOn { get; set; }

        /// <summary>
        /// Gets / Sets the modified by.
        /// </summary>
        public int ModifiedBy { get; set; }

        /// <summary>
        /// Gets / Sets the modification date
        /// </summary>
        public DateTime ModifiedOn { get; set; }

        /// <summary>
        /// Assign method is to assign values from one object to another
        /// </summary>
        public virtual void Assign(BaseModel source)
        {
            // Copies only the audit and status fields; Id and any fields of derived types are left
            // to overrides.
            this.CreatedBy = source.CreatedBy;
            this.CreatedOn = source.CreatedOn;
            this.IsActive = source.IsActive;
            this.IsDeleted = source.IsDeleted;
            this.ModifiedBy = source.ModifiedBy;
            this.ModifiedOn = source.ModifiedOn;
        }

        /// <summary>
        /// Gets the last update time.
        /// </summary>
        /// <returns>The update time</returns>
        public virtual DateTime GetLastUpdateTime()
        {
            // Derived types can override this when another field marks the latest change.
            return this.ModifiedOn;
        }
    }
}
