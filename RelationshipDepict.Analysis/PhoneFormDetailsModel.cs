/*
 * Describes one call record for grid display as plain properties that raise no change
 * notifications. CallDay and CallSecond are read-only text views of CallDate, split into its date
 * and its time of day, and both are empty when CallDate is null. CallTime is a separate value that
 * neither of them reads.
 */
using Miverio.IA.Client.Controls;
using RelationshipDepict.Dto;
using System;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Analysis
{
    public class PhoneFormDetailsModel : TagModelBase
    {
        /// <summary>
        /// ID
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// 通信日期
        /// </summary>
        public DateTime? CallDate { get; set; }
        /// <summary>
        /// 通话日期
        /// </summary>
        public string CallDay
        {
            get
            {
                if (CallDate.HasValue)
                {
                    // Formats only the date part as yyyy-MM-dd; the time of day is dropped here
                    // and shown by CallSecond.
                    return CallDate.Value.ToString("yyyy-MM-dd");
                }
                return "";
            }
        }
        /// <summary>
        /// 通话秒
        /// </summary>
        public string CallSecond
        {
            get
            {
                if (CallDate.HasValue)
                {
                    // HH is the 24-hour clock, so a call at 2:05:09 in the afternoon shows
                    // 14:05:09.
                    return CallDate.Value.ToString("HH:mm:ss");
                }
                return "";
            }
        }

        /// <summary>
        /// 主叫号码
        /// </summary>
        public string PhoneNO { get; set; }
        /// <summary>
        /// 被叫号码
        /// </summary>
        public string OtherPhoneNO { get; set; }

        /// <summary>
        /// 主叫号码归属地
        /// </summary>
        public string PhoneNOLocation { get; set; }
        /// <summary>
        /// 被叫号码归属地
        /// </summary>
        public string OtherPhoneNOLocation { get; set; }
        /// <summary>
        /// 呼叫方向
        /// </summary>
        public string CallDirection { get; set; }
        /// <summary>
        /// 通话时间
        /// </summary>
        public DateTime? CallTime { get; set; }
        /// <summary>
        /// 通话时长
        /// </summary>
        public int TalkTime { get; set; }

        /// <summary>
        /// These remaining fields are plain auto-properties, so changing one after it is bound does
        /// not refresh the display.
        /// </summary>
        public string Position { get; set; }
        public string LAC { get; set; }
        public string CID { get; set; }
        public string CallLocation { get; set; }
        public string IMEI { get; set; }
        public string IMSI { get; set; }
        public string Flag { get; set; }
        public string LNG { get; set; }
        public string LAT { get; set; }
        public string Operator { get; set; }
        public string InformationType { get; set; }
        public string ImportNo { get; set; }
        public string PhonePosition { get; set; }
        public string OtherPhonePosition { get; set; }

        /// <summary>
        /// EqualHash is only stored here; nothing in this class computes it.
        /// </summary>
        public int EqualHash { get; set; }

        /// <summary>
        /// Held as a string rather than a bool.
        /// </summary>
        public string IsHaveImportFileRecord { get; set; }
    }
}
