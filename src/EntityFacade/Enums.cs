namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 通用状态
    /// </summary>
    public enum EnumCommonStatus
    {
        正常 = 0,
        Normal = 0,
        Delete = 1
    }

    /// <summary>
    /// 接口交易类型
    /// </summary>
    public enum EnumAPITradeType
    {
        APPLogin = 1,
        Gene,
        APPReg,
        Search,
        ValidCode,
        User,
        GetVersionMsg
    }

    /// <summary>
    /// 账号类型
    /// </summary>
    public enum EnumAccountType
    {
        WX = 1,
        微信 = 1
    }

    /// <summary>
    /// 日志类型
    /// </summary>
    public enum EnumLogType
    {
        LoginNet = 1
    }

    /// <summary>
    /// 客户端类型
    /// </summary>
    public enum EnumClientType
    {
        微信 = 1
    }

    /// <summary>
    /// 日志状态
    /// </summary>
    public enum EnumLogStatus
    {
        FAIL = 0,
        SUCCESS = 1
    }

    /// <summary>
    /// 性别
    /// </summary>
    public enum EnumGender
    {
        保密 = 0
    }

    /// <summary>
    /// 注册来源
    /// </summary>
    public enum EnumRegSource
    {
        金银花官网 = 1
    }
}
