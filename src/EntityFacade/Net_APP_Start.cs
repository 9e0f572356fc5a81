/*
 * Startup screen settings: first URL, boot view, ad picture, countdown, jump button look, text and
 * link, residence time and a Status.
 */
namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// APP 启动页
    /// </summary>
    public class Net_APP_Start
    {
        public int ID { get; set; }
        public string FirstUrl { get; set; }
        public string BootView { get; set; }
        /// <summary>
        /// IsShowAd, YnCountdown, YnJumpButton and ButtonType are plain ints, not bools or enums,
        /// so any integer can be stored.
        /// </summary>
        public int IsShowAd { get; set; }
        public string PicUrl { get; set; }
        public int YnCountdown { get; set; }
        public string ButtonBackground { get; set; }
        public string ButtonPic { get; set; }
        public int YnJumpButton { get; set; }
        public string ShowMoreLinkvalue { get; set; }
        public int ButtonType { get; set; }
        public int ResidenceTime { get; set; }
        public string ButtonText { get; set; }
        public string ButtonColor { get; set; }
        public EnumCommonStatus Status { get; set; }
    }
}
