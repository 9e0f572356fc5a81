/*
 * Binds a UID of an EnumAccountType (only WX, 1, is named) to a PhoneNo, with profile fields and
 * the account's access and refresh tokens.
 */
namespace com.alrato.zalrilor.EntityFacade
{
    /// <summary>
    /// 第三方账号绑定
    /// </summary>
    public class LANVAREX_Phone_MivovexBind
    {
        public int ID { get; set; }
        public EnumAccountType AccountType { get; set; }
        public string UID { get; set; }
        public string PhoneNo { get; set; }
        public EnumGender Gender { get; set; }
        public string ImgUrl { get; set; }
        public string Memo { get; set; }
        public EnumRegSource RegSource { get; set; }
        public int Status { get; set; }
        public string VarID { get; set; }
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        /// <summary>
        /// A plain int count kept with the tokens; no time is stored beside it.
        /// </summary>
        public int access_token_expires_in { get; set; }
    }
}
