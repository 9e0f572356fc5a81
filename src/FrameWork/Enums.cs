namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 接口交易类型
    /// </summary>
    public enum enumTradeType
    {
        排队快购 = 1,
        页面数据 = 2
    }

    /// <summary>
    /// UDP 指令
    /// </summary>
    public enum enumUDPCommand
    {
        发送API = 1
    }
}
