/*
 * Defines an indicator and its latest heartbeat, both keyed by the string IndicatorId, plus the
 * status and pairing enums they use. Heartbeat carries serial numbers, model, versions, status,
 * addresses, two timestamps and an interval. Indicator holds identity plus a tag and contact info,
 * and reaches its heartbeat through the shared key.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DorriNo.Common;
using DorriNo.Common.Db;

namespace RalvoRix.Db.Data
{
    /// <summary>
    /// These values are stored as integers, so renumbering a member changes the meaning of saved
    /// rows; an unset status is 0, which is Ok.
    /// </summary>
    public enum IndicatorStatus
    {
        Ok = 0,
        UnspecifiedError = 1,
        HardwareError = 2,
        SoftwareError = 3,
        Idle = 4,
        Measuring = 5,
        Rebooting = 6,
        Processing = -1,
        FactoryReset = -2
    }

    public class Heartbeat : BaseModel
    {
        public string PairedServerId { get; set; }

        [Key]
        public string IndicatorId { get; set; }

        public string SerialNumber { get; set; }

        public string OemSerialNumber { get; set; }

        public string ModelName { get; set; }

        public string ProductType { get; set; }

        public DateTime ServerTimestamp { get; set; }

        public DateTime Timestamp { get; set; }

        public string UserId { get; set; }

        public string FirmwareVersion { get; set; }

        public string SoftwareVersion { get; set; }

        public IndicatorStatus Status { get; set; }

        public string IpAddress { get; set; }

        public string ExternalIpAddress { get; set; }

        public string MacAddress { get; set; }

        public int HeartbeatInterval { get; set; }

        // Optional fields
        public System.DateTime? FactoryResetPerformed { get; set; }
    }

    /// <summary>
    /// An unset PairingStatus is 0, which reads as Paired rather than Unknown.
    /// </summary>
    public enum PairingStatus
    {
        Unknown = -1,
        Paired = 0,
        NotPaired = 1,
        PairedToWrong = 2
    }

    public class Indicator : BaseModel
    {
        public Indicator() : base()
        { }

        [Key]
        public string IndicatorId { get; set; }
        public string SerialNumber { get; set; }
        public string OemSerialNumber { get; set; }
        public string Tag { get; set; }
        public string ContactInfo { get; set; }

        /// <summary>
        /// The foreign key here is Indicator's own key, so each Indicator links to the Heartbeat
        /// row with the same IndicatorId.
        /// </summary>
        [ForeignKey("IndicatorId")]
        public virtual Heartbeat Heartbeat { get; set; }
        public PairingStatus PairingStatus { get; set; }
    }
}
