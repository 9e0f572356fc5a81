/*
 * WeChat JSAPI ticket with its expires_in count and a ticket_time DateTime kept beside it.
 */
using System;

namespace com.alrato.zalrilor.EntityFacade.Json
{
    /// <summary>
    /// 微信 JSAPI 凭证
    /// </summary>
    public class WX_JSAPI_Ticket_Response
    {
        public string ticket { get; set; }
        public int expires_in { get; set; }
        public DateTime ticket_time { get; set; }
    }
}
