/*
 * Entity for the DeviceRawLog table with a database-generated identity key; each row is one log
 * entry taken from a device, with its date and time kept as separate strings.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Nimble.Modules.Attendance.Models
{
    [Table("DeviceRawLog")]
    public class DeviceRawLog
    {
        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int DeviceRawLogID { get; set; }
        public DateTime DownloadDate { get; set; }
        public int DeviceID { get; set; }
        public int AttEnrollID { get; set; }
        /// <summary>
        /// LogDate and LogTime are plain strings, so nothing here checks their format.
        /// </summary>
        public string LogDate { get; set; }
        public string LogTime { get; set; }
        public string DeviceDirection { get; set; }
        public string DirectionFromDevice { get; set; }
        public string WorkCode { get; set; }
        public string DownloadSource { get; set; }
        public string CreatedBy { get; set; }
    }
}
