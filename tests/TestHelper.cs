// Test helpers: the tests' own stand-ins (started once), a fresh SQLite database from the schema, an
// HttpContext with a session as the web host gives it, and a signed app request.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Configuration.Internal;
using System.Data;
using System.IO;
using System.Reflection;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using com.alrato.zalrilor.FrameWork;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public static class TestHelper
    {
        static TestHelper()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Outside a web host System.Web's configuration system can't map paths: once System.Web has
            // put it in place, put back the one that reads this assembly's config, as Web.config is read.
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            object clientConfig = configSystem.GetValue(null);
            NewContext();
            configSystem.SetValue(null, clientConfig);
            StandIns.Program.Start(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, "Config.ini", "stubs-data");
        }

        /// <summary>
        /// A new data folder and database, and a new request with an empty session.
        /// </summary>
        public static void Reset()
        {
            SqliteConnection.ClearAllPools();
            if (Directory.Exists("data"))
                Directory.Delete("data", true);
            Directory.CreateDirectory("data");
            Execute(File.ReadAllText("schema.sql"));
            NewContext();
        }

        /// <summary>
        /// Runs SQL on the test database, for rows that no job of the code writes.
        /// </summary>
        public static void Execute(string sql)
        {
            Query(sql);
        }

        /// <summary>
        /// Reads rows of the test database, for what no job of the code reads back.
        /// </summary>
        public static DataTable Query(string sql)
        {
            using (SqliteConnection connection = new SqliteConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            using (SqliteCommand command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                DataTable table = new DataTable();
                table.Load(command.ExecuteReader());
                return table;
            }
        }

        /// <summary>
        /// Runs action with one appSetting changed (null removes it), then puts the settings back.
        /// </summary>
        public static void WithSetting(string key, string value, Action action)
        {
            FieldInfo configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
            IInternalConfigSystem inner = (IInternalConfigSystem)configSystem.GetValue(null);
            NameValueCollection settings = new NameValueCollection(ConfigurationManager.AppSettings);
            settings.Remove(key);
            if (value != null)
                settings[key] = value;
            configSystem.SetValue(null, new SettingsOverride { Inner = inner, Settings = settings });
            try
            {
                action();
            }
            finally
            {
                configSystem.SetValue(null, inner);
            }
        }

        private class SettingsOverride : IInternalConfigSystem
        {
            public IInternalConfigSystem Inner;
            public NameValueCollection Settings;

            public object GetSection(string configKey)
            {
                return configKey == "appSettings" ? Settings : Inner.GetSection(configKey);
            }

            public void RefreshConfig(string sectionName)
            {
                Inner.RefreshConfig(sectionName);
            }

            public bool SupportsUserConfig
            {
                get { return Inner.SupportsUserConfig; }
            }
        }

        private static void NewContext()
        {
            HttpContext context = new HttpContext(new SimpleWorkerRequest("/", AppDomain.CurrentDomain.BaseDirectory, "api.ashx", "", new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer(Guid.NewGuid().ToString("N"),
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
        }

        /// <summary>
        /// An app request signed as clients sign it: MD5 of apiTarget + api_key + apiInput + api_timespan + JYHMD5_key.
        /// </summary>
        public static RequestCollection SignedRequest(string target, string input)
        {
            string timespan = DateTime.Now.ToString("yyyyMMddHHmmss");
            RequestCollection request = new RequestCollection();
            request.Add("apiTarget", target);
            request.Add("api_key", "app");
            request.Add("apiInput", input);
            request.Add("api_timespan", timespan);
            request.Add("api_secret", DESHelper.ComputeMD5Hash(target + "app" + input + timespan + ConfigurationManager.AppSettings["JYHMD5_key"], "UTF-8"));
            request.Add("api_client", "{\"os\":\"android\"}");
            return request;
        }
    }
}
