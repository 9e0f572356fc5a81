/*
 * Finds the machine's IPv4 address and fetches web pages over HTTP. Every GetPageContent overload
 * goes through Request, which returns the body text or, on any exception, null with the message in
 * err. Each overload then swaps null for its own marker, "-999" or "-1", so callers must check for
 * the one that matches the overload they call.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace com.alrato.zalrilor.FrameWork
{
    /// <summary>
    /// 网络工具
    /// </summary>
    public class Utils
    {
        public static string GetLocalIP()
        {
            try
            {
                // Takes the first IPv4 entry for the host name and skips IPv6 ones; if there is no
                // IPv4 address or the lookup fails, the loopback address is returned.
                foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                        return address.ToString();
                }
            }
            catch
            {
            }
            return "127.0.0.1";
        }

        /// <summary>
        /// 请求页面，失败时返回 "-999"
        /// </summary>
        public static string GetPageContent(string url, string data, string encoding, string method, bool keepAlive, ref string err)
        {
            // The timeout is fixed at 100 seconds.
            return Request(url, data, encoding, method, keepAlive, 100, ref err) ?? "-999";
        }

        /// <summary>
        /// 请求页面，超时以秒计，失败时返回 "-1"
        /// </summary>
        public static string GetPageContent(string url, string data, string encoding, string method, bool keepAlive, int timeoutSeconds, ref string err)
        {
            return Request(url, data, encoding, method, keepAlive, timeoutSeconds, ref err) ?? "-1";
        }

        public static string GetPageContent(string url, string data, string encoding, string method, bool keepAlive)
        {
            string err = "";
            // The message is dropped, so a failure shows only as "-999".
            return GetPageContent(url, data, encoding, method, keepAlive, ref err);
        }

        private static string Request(string url, string data, string encoding, string method, bool keepAlive, int timeoutSeconds, ref string err)
        {
            try
            {
                Encoding enc = Encoding.GetEncoding(encoding);
                bool post = method.ToUpper() == "POST";
                if (!post && !string.IsNullOrEmpty(data))
                {
                    // Non-POST data goes in the query string: "a.aspx" plus "x=1" gives
                    // "a.aspx?x=1", and "a.aspx?y=2" gives "a.aspx?y=2&x=1".
                    url += (url.Contains("?") ? "&" : "?") + data;
                }
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method.ToUpper();
                request.KeepAlive = keepAlive;
                // Seconds become milliseconds, so 30 gives 30000.
                request.Timeout = timeoutSeconds * 1000;
                if (post)
                {
                    // The body uses the same encoding that later decodes the response; null data
                    // posts an empty body.
                    byte[] body = enc.GetBytes(data ?? "");
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), enc))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // Every failure ends here, including an unknown encoding name or a null method,
                // because both calls sit inside the try.
                err = ex.Message;
                return null;
            }
        }
    }
}
