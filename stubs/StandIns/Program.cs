// Stand-ins for the outside servers the back end calls: the user platform's API, the message
// gateway, WeChat's ticket address, the LANVAREX API and the UDP listener. They are for running
// and testing on one machine, and are not the real services. They check signatures the way the
// back end makes them and write what they receive to files in the data folder.
//
// Usage: StandIns.exe <configFile> <iniFile> <dataFolder>
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using LitJson;

namespace StandIns
{
    public class Program
    {
        static readonly object FileLock = new object();
        static Dictionary<string, string> settings;
        static string folder;

        /// <summary>Where each stand-in listens, filled by Start.</summary>
        public static readonly List<string> Listening = new List<string>();

        public static void Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: StandIns.exe <configFile> <iniFile> <dataFolder>");
                Environment.Exit(2);
            }
            Start(args[0], args[1], args[2]);
            foreach (string line in Listening)
            {
                Console.WriteLine(line);
            }
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string configFile, string iniFile, string dataFolder)
        {
            settings = XDocument.Load(configFile).Descendants("appSettings").Elements("add")
                .GroupBy(e => (string)e.Attribute("key"))
                .ToDictionary(g => g.Key, g => (string)g.Last().Attribute("value") ?? "");
            Dictionary<string, string> ini = ReadIni(iniFile);
            folder = dataFolder;
            Directory.CreateDirectory(folder);
            Listening.Clear();

            Listen("user platform API", Setting("JYHAPI_url"), UserPlatform);
            Listen("LANVAREX API", Setting("LANVAREX_APIurl"), Lanvarex);
            Listen("message gateway", Setting("SMS_APIUrl"), Gateway);
            string ticketUrl;
            if (!ini.TryGetValue("WeiXin/JsAPIGetTicketURL", out ticketUrl))
            {
                throw new InvalidOperationException("[WeiXin] JsAPIGetTicketURL is missing from " + iniFile);
            }
            Listen("WeChat ticket address", ticketUrl, WeChatTicket);

            var udp = new UdpClient(new IPEndPoint(IPAddress.Parse(Setting("UDPServerIP")), int.Parse(Setting("UDPServerPort"))));
            Listening.Add("UDP listener: udp://" + udp.Client.LocalEndPoint);
            Background(() =>
            {
                while (true)
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    byte[] data = udp.Receive(ref from);
                    Append("udp.txt", from.ToString(), Encoding.UTF8.GetString(data));
                }
            });
        }

        static string UserPlatform(HttpListenerContext ctx, NameValueCollection form)
        {
            string target = form["apiTarget"] ?? "";
            string input = form["apiInput"] ?? "";
            string sign = target + form["api_key"] + input + form["api_timespan"] + Setting("JYHMD5_key");
            if (form["api_secret"] != Md5(sign))
            {
                return "{\"resultCode\":\"-1\",\"resultMessage\":\"签名错误\"}";
            }
            if (target != Setting("JYHAPI_Reg") && target != Setting("JYHAPI_Phone"))
            {
                return "{\"resultCode\":\"1\",\"resultMessage\":\"成功\"}";
            }
            string phone;
            try
            {
                phone = (string)JsonMapper.ToObject(input)["phone"];
            }
            catch (Exception)
            {
                phone = null;
            }
            if (string.IsNullOrEmpty(phone))
            {
                return "{\"resultCode\":\"-1\",\"resultMessage\":\"apiInput没有phone\"}";
            }
            string nick = phone.Length >= 7 ? phone.Substring(0, (phone.Length - 4) / 2) + "****" + phone.Substring((phone.Length - 4) / 2 + 4) : phone;
            return "{\"resultCode\":\"1\",\"resultMessage\":\"成功\",\"userToken\":" + Quote(Guid.NewGuid().ToString("N"))
                + ",\"user\":{\"phone\":" + Quote(phone) + ",\"userCode\":" + Quote("U" + phone)
                + ",\"headPic\":\"\",\"nickName\":" + Quote(nick) + ",\"eMail\":\"\"}}";
        }

        static string Lanvarex(HttpListenerContext ctx, NameValueCollection form)
        {
            string sign = form["api_target"] + form["api_key"] + form["api_input"] + form["api_timespan"] + Setting("LANVAREX_MD5key");
            return form["api_secret"] == Md5(sign)
                ? "{\"resultCode\":\"1\",\"resultMessage\":\"成功\"}"
                : "{\"resultCode\":\"-1\",\"resultMessage\":\"签名错误\"}";
        }

        static readonly string[] SmsFields = { "merchantid", "tradetype", "tradecode", "orderno", "tradetime", "sender", "receivers", "message", "expiretime", "maxsendcount", "smssign", "tradekeyid", "smstype", "channelid", "isfixtime", "fixtime" };
        static readonly string[] EmailFields = { "merchantid", "tradetype", "orderno", "tradetime", "sender", "receivers", "message", "expiretime", "emailtype", "isfixtime", "fixtime" };

        static string Gateway(HttpListenerContext ctx, NameValueCollection form)
        {
            Encoding gb = Encoding.GetEncoding("gb2312");
            string type = form["tradetype"] ?? "";
            string sign;
            if (type == "sendmessage" || type == "sendemail")
            {
                string[] fields = type == "sendmessage" ? SmsFields : EmailFields;
                sign = string.Concat(fields.Select(f => form[f] ?? ""));
            }
            else
            {
                var values = form.AllKeys.Where(k => !string.Equals(k, "mac", StringComparison.OrdinalIgnoreCase)).Select(k => (form[k] ?? "").Trim());
                sign = string.Concat(from s in values orderby s select s);
            }
            if (form["mac"] != Md5(sign + Setting("SMS_MD5Key")))
            {
                return "resultcode=01&resultmessage=" + HttpUtility.UrlEncode("mac错误", gb);
            }
            Append("outbox.txt", type, form["receivers"] ?? "", form["message"] ?? "");
            string text = type == "sendmessage" || type == "sendemail"
                ? "发送成功"
                : "{\"ticket\":" + Quote(Guid.NewGuid().ToString("N")) + ",\"expires_in\":7200,\"ticket_time\":\"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\"}";
            return "resultcode=00&resultmessage=" + HttpUtility.UrlEncode(text, gb);
        }

        static string WeChatTicket(HttpListenerContext ctx, NameValueCollection form)
        {
            // Any non-empty access_token is accepted here, and each call returns a new random
            // ticket. WeChat's own ticket address instead rejects access tokens that are unknown
            // or expired, and it also expects type=jsapi in the query, which this code does not
            // check.
            if (string.IsNullOrEmpty(ctx.Request.QueryString["access_token"]))
            {
                return "{\"errcode\":40001,\"errmsg\":\"invalid credential\"}";
            }
            return "{\"errcode\":0,\"errmsg\":\"ok\",\"ticket\":" + Quote(Guid.NewGuid().ToString("N")) + ",\"expires_in\":7200}";
        }

        /// <summary>
        /// Listens on the host and port of url. POST bodies are read as UTF-8 and parsed as a
        /// form; the handler's text goes back as UTF-8, JSON when it starts with a brace.
        /// </summary>
        static void Listen(string name, string url, Func<HttpListenerContext, NameValueCollection, string> handler)
        {
            var uri = new Uri(url);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://" + uri.Host + ":" + uri.Port + "/");
            listener.Start();
            Listening.Add(name + ": " + url);
            Background(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Serve(ctx, handler));
                }
            });
        }

        static void Serve(HttpListenerContext ctx, Func<HttpListenerContext, NameValueCollection, string> handler)
        {
            string text;
            try
            {
                string body;
                using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                text = handler(ctx, HttpUtility.ParseQueryString(body, Encoding.UTF8));
            }
            catch (Exception ex)
            {
                ctx.Response.StatusCode = 500;
                text = ex.ToString();
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                ctx.Response.ContentType = (text.StartsWith("{") ? "application/json" : "text/plain") + "; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            finally
            {
                ctx.Response.Close();
            }
        }

        static void Background(ThreadStart work)
        {
            new Thread(work) { IsBackground = true }.Start();
        }

        static string Setting(string key)
        {
            string value;
            if (!settings.TryGetValue(key, out value))
            {
                throw new InvalidOperationException("appSetting " + key + " is missing");
            }
            return value;
        }

        /// <summary>Reads an INI file into "Section/Key" → value.</summary>
        static Dictionary<string, string> ReadIni(string path)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string section = "";
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2).Trim();
                }
                else if (eq > 0 && !line.StartsWith(";"))
                {
                    result[section + "/" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return result;
        }

        /// <summary>Appends one tab-separated line, starting with the time, to a file in the data folder.</summary>
        static void Append(string file, params string[] fields)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t"
                + string.Join("\t", fields.Select(f => f.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' '))) + Environment.NewLine;
            lock (FileLock)
            {
                File.AppendAllText(Path.Combine(folder, file), line, new UTF8Encoding(false));
            }
        }

        static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "");
            }
        }

        static string Quote(string s)
        {
            var sb = new StringBuilder("\"");
            foreach (char c in s)
            {
                sb.Append(c == '"' || c == '\\' ? "\\" + c : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString());
            }
            return sb.Append('"').ToString();
        }
    }
}
