/*
 * Tests WxJsApiData: fetching and caching a JS-API ticket, building config and card signatures,
 * and fetching a ticket by access token. Each test starts from a fresh data folder, so the ticket
 * cache file is absent at first. Expected signatures are recomputed here with SHA-1 from the
 * strings the rules produce.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using com.alrato.zalrilor.BusinessLayer.WxJsApi;
using com.alrato.zalrilor.EntityFacade.Json;
using Xunit;

namespace Tests
{
    /// <summary>
    /// WeChat JS-API: tickets from the message gateway's and WeChat's stand-ins, and signatures.
    /// </summary>
    public class WxJsApiTests
    {
        public WxJsApiTests()
        {
            TestHelper.Reset();
        }

        [Fact]
        public void JsApiTicketIsFetchedThenReadFromItsCache()
        {
            WX_JSAPI_Ticket_Response fetched = WxJsApiData.GetJsApiTicket();
            Assert.False(string.IsNullOrEmpty(fetched.ticket));
            Assert.Equal(7200, fetched.expires_in);
            Assert.True(File.Exists("data/jsapi_ticket.json"));
            // The first call fetched the ticket and wrote the cache file; this call must return
            // the same ticket.
            Assert.Equal(fetched.ticket, WxJsApiData.GetJsApiTicket("jsapi").ticket);
        }

        private static string Sha1(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                // Gives uppercase hex with the dashes removed.
                return System.BitConverter.ToString(sha1.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }

        [Fact]
        public void SignaturesFollowWeChatsRules()
        {
            WX_JSAPI_Config config = new WX_JSAPI_Config { ticket = "t1", nonceStr = "n1", timestamp = "1700000000", url = "http://127.0.0.1/page" };
            // The config signature is the lowercase SHA-1 of the four fields joined as a query
            // string, keys in alphabetical order.
            Assert.Equal(Sha1("jsapi_ticket=t1&noncestr=n1&timestamp=1700000000&url=http://127.0.0.1/page").ToLower(), WxJsApiData.getSign(config));

            WX_JSAPI_cardExt ext = new WX_JSAPI_cardExt { code = "c9", timestamp = "1700000000", nonce_str = "b2" };
            // Card values are joined in ordinal order, "1700000000" < "b2" < "c9" < "card1" <
            // "ticket", with the ticket's spaces trimmed.
            Assert.Equal(Sha1("1700000000b2c9card1ticket"), WxJsApiData.getSign("card1", new WX_JSAPI_Ticket_Response { ticket = " ticket " }, ext));
            ext.code = "C9";
            // Uppercase sorts first in ordinal order, so "C9" moves ahead of "b2".
            Assert.Equal(Sha1("1700000000C9b2card1ticket"), WxJsApiData.getSign("card1", new WX_JSAPI_Ticket_Response { ticket = "ticket" }, ext));

            // The values are joined from largest to smallest, giving c, b, a.
            Assert.Equal("cba", WxJsApiData.DictonarySortByValue(new Dictionary<string, string> { { "x", "b" }, { "y", "c" }, { "z", "a" } }));
        }

        [Fact]
        public void TicketByAccessTokenComesFromWeChat()
        {
            // The token is passed with surrounding spaces, and a 32-character ticket lasting 7200
            // seconds still comes back.
            WX_JSAPI_Ticket_Response response = WxJsApiData.getJsApiTicketByAccess_token(" token1 ");
            Assert.Equal(32, response.ticket.Length);
            Assert.Equal(7200, response.expires_in);
        }
    }
}
