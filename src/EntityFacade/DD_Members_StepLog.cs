/*
 * Record of a StepCount reported for a MobileNo and PhoneCode on an AccountDate, with the CCERS
 * and CarbonCurrency amounts held as decimals.
 */
using System;

namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 会员计步记录
    /// </summary>
    public class DD_Members_StepLog
    {
        public int ID { get; set; }
        public string PhoneCode { get; set; }
        public string MobileNo { get; set; }
        public int StepCount { get; set; }
        public decimal CCERS { get; set; }
        public decimal CarbonCurrency { get; set; }
        public DateTime AccountDate { get; set; }
    }
}
