-- 每个实体一张表：表名为类名，列名为属性名

CREATE TABLE IF NOT EXISTS DD_Members_StepLog (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    PhoneCode TEXT,
    MobileNo TEXT,
    StepCount INTEGER,
    CCERS NUMERIC,
    CarbonCurrency NUMERIC,
    AccountDate TEXT
);

CREATE TABLE IF NOT EXISTS DD_StepCC_Config (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    StepCount INTEGER,
    CCERS NUMERIC,
    CarbonCurrency NUMERIC,
    Status INTEGER
);

CREATE TABLE IF NOT EXISTS LANVAREX_API_ReceiveLog (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    RequestSerialNo TEXT,
    TradeType INTEGER,
    TradeCommand TEXT,
    TradeDesp TEXT,
    ReceiveData TEXT,
    DecodeReceiveBodyData TEXT,
    LocalIP TEXT,
    RemoteIP TEXT,
    DateTime TEXT,
    ResponseData TEXT,
    DecodeResponseBodyData TEXT,
    ResponseTime TEXT,
    ResultCode TEXT,
    ResultMessage TEXT
);

CREATE TABLE IF NOT EXISTS LANVAREX_API_SendList (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Status INTEGER,
    SendCount INTEGER,
    Api_Target TEXT,
    Api_Input TEXT,
    Api_Token TEXT,
    ResultMessage TEXT,
    CreateTime TEXT,
    SendKey TEXT,
    PhoneNo TEXT
);

CREATE TABLE IF NOT EXISTS LANVAREX_API_SendLog (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    RequestSerialNo TEXT,
    TradeType INTEGER,
    TradeCommand TEXT,
    TradeDesp TEXT,
    TargetUrl TEXT,
    SendData TEXT,
    DecodeSendBodyData TEXT,
    LocalIP TEXT,
    DateTime TEXT,
    ResponseData TEXT,
    DecodeResponseBodyData TEXT,
    ResponseTime TEXT,
    ResultCode TEXT,
    ResultMessage TEXT
);

CREATE TABLE IF NOT EXISTS LANVAREX_API_StaticConfig (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    Api_Name TEXT,
    Api_Target TEXT,
    Api_Input TEXT,
    ResultMessage TEXT,
    ResultCode TEXT
);

CREATE TABLE IF NOT EXISTS LANVAREX_Page_Router (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    PageName TEXT,
    PageUrl TEXT,
    Status INTEGER
);

CREATE TABLE IF NOT EXISTS LANVAREX_Phone_Log (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    InsertTime TEXT,
    LogType INTEGER,
    ClientType INTEGER,
    Status INTEGER,
    PhoneNo TEXT,
    MerchantID TEXT,
    Memo TEXT,
    SessionID TEXT,
    IP TEXT,
    RequestSerialNo TEXT,
    ResultMessage TEXT,
    TradeMerchantID TEXT
);

CREATE TABLE IF NOT EXISTS LANVAREX_Phone_MivovexBind (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    AccountType INTEGER,
    UID TEXT,
    PhoneNo TEXT,
    Gender INTEGER,
    ImgUrl TEXT,
    Memo TEXT,
    RegSource INTEGER,
    Status INTEGER,
    VarID TEXT,
    access_token TEXT,
    refresh_token TEXT,
    access_token_expires_in INTEGER
);

CREATE TABLE IF NOT EXISTS LANVAREX_SMSCode (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    MobileNo TEXT,
    VerifyCode TEXT,
    TradeType INTEGER,
    ExpireTime TEXT,
    ErrorNum INTEGER,
    Status INTEGER,
    CreateTime TEXT
);

CREATE TABLE IF NOT EXISTS Net_APP_Config (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    WechatAppId TEXT,
    WechatAppSecret TEXT,
    UmKeyAndroid TEXT,
    UmKeyIos TEXT,
    QQAppKey TEXT,
    QQAppId TEXT,
    Status INTEGER
);

CREATE TABLE IF NOT EXISTS Net_APP_Start (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    FirstUrl TEXT,
    BootView TEXT,
    IsShowAd INTEGER,
    PicUrl TEXT,
    YnCountdown INTEGER,
    ButtonBackground TEXT,
    ButtonPic TEXT,
    YnJumpButton INTEGER,
    ShowMoreLinkvalue TEXT,
    ButtonType INTEGER,
    ResidenceTime INTEGER,
    ButtonText TEXT,
    ButtonColor TEXT,
    Status INTEGER
);

CREATE TABLE IF NOT EXISTS Net_APP_Version (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    AppCode TEXT,
    AppVersion INTEGER,
    Platform INTEGER,
    IosUrl TEXT,
    AndriodUrl TEXT,
    UpgradeSelect INTEGER,
    UpgradeContent TEXT,
    Status INTEGER
);

CREATE TABLE IF NOT EXISTS Net_Project_Detail (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    ProjectName TEXT,
    City TEXT
);

CREATE TABLE IF NOT EXISTS SYS_SMSSendList (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    SendPhoneNo TEXT,
    SendContent TEXT,
    MaxSendCount INTEGER,
    SMSType INTEGER,
    IsFixTime INTEGER,
    FixTime TEXT,
    TaskType INTEGER,
    TaskID INTEGER,
    FailCount INTEGER,
    SmsSign TEXT,
    TradeCode TEXT,
    MerchantID TEXT,
    OrderNo TEXT
);

CREATE TABLE IF NOT EXISTS SYS_SMSSendLog (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    TradeType INTEGER,
    Data TEXT,
    LocalIP TEXT,
    RequestSerialNo TEXT,
    DateTime TEXT,
    ResponseData TEXT,
    ResultCode TEXT,
    ResultMessage TEXT,
    ReturnTime TEXT
);

CREATE TABLE IF NOT EXISTS SYS_User_Login_Info (
    ID INTEGER PRIMARY KEY AUTOINCREMENT,
    loginname TEXT,
    loginpws TEXT,
    Token TEXT
);
