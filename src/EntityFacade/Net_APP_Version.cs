/*
 * App version row: code, integer version, platform, iOS and Android download URLs, upgrade mode
 * and text, and Status.
 */
using System.ComponentModel;

namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// APP 版本
    /// </summary>
    public class Net_APP_Version
    {
        public int ID { get; set; }
        public string AppCode { get; set; }
        public int AppVersion { get; set; }
        public int Platform { get; set; }
        public string IosUrl { get; set; }
        public string AndriodUrl { get; set; }
        public EnumUpgradeSelect UpgradeSelect { get; set; }
        public string UpgradeContent { get; set; }
        public EnumCommonStatus Status { get; set; }

        /// <summary>
        /// 升级方式
        /// </summary>
        public enum EnumUpgradeSelect
        {
            /// <summary>
            /// These descriptions feed EnumHelper, so Optional (1) displays as 可选升级 and Force (2)
            /// as 强制升级.
            /// </summary>
            [Description("可选升级")]
            Optional = 1,
            [Description("强制升级")]
            Force = 2
        }
    }
}
