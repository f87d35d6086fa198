using System;

namespace DorriNo.Common.Db
{
    /// <summary>
    /// The audit fields every versioned entity carries; the repositories fill them.
    /// </summary>
    public class BaseModel
    {
        public DateTime CreatedDate { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public string UpdatedBy { get; set; }

        public int? UpdateCount { get; set; }

        /// <summary>
        /// Copies the audit fields of other; null leaves them as they are.
        /// </summary>
        public void Assign(BaseModel other)
        {
            if (other == null)
                return;
            CreatedDate = other.CreatedDate;
            CreatedBy = other.CreatedBy;
            UpdatedDate = other.UpdatedDate;
            UpdatedBy = other.UpdatedBy;
            UpdateCount = other.UpdateCount;
        }
    }
}
