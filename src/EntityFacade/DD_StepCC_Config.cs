/*
 * Conversion setting that pairs a StepCount with CCERS and CarbonCurrency amounts; Status takes
 * the EnumCommonStatus values 0 or 1.
 */
namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 计步折算配置
    /// </summary>
    public class DD_StepCC_Config
    {
        public int ID { get; set; }
        public int StepCount { get; set; }
        public decimal CCERS { get; set; }
        public decimal CarbonCurrency { get; set; }
        public EnumCommonStatus Status { get; set; }
    }
}
