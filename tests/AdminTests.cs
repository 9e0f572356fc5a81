/*
 * Tests the admin business classes for the start page, app config and app versions, plus the page
 * route list. Each of the first three goes through insert, read-back, a paged JSON query and
 * delete. xunit builds a new instance for each test, so the constructor's TestHelper.Reset runs
 * before every test. The paged queries return JSON text holding RowsCount and ResultTable, which
 * LitJson parses for the assertions.
 */
using System.Collections.Generic;
using com.alrato.zalrilor.BusinessLayer;
using com.alrato.zalrilor.EntityFacade;
using LitJson;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The settings admin pages: app config, start page and versions; and the page routes.
    /// </summary>
    public class AdminTests
    {
        public AdminTests()
        {
            TestHelper.Reset();
        }

        [Fact]
        public void StartPageInsertReadPageAndDelete()
        {
            StartBLL bll = new StartBLL();
            // ResidenceTime 3 is what the later filter selects on. The second row has none, so
            // page 1 of size 1 with that filter gives RowsCount 1 and the first URL.
            Net_APP_Start start = new Net_APP_Start { FirstUrl = "http://127.0.0.1/first", BootView = "a.png|b.png", ButtonText = "跳过", ResidenceTime = 3 };
            Assert.True(bll.Insert(start));
            Assert.True(bll.Insert(new Net_APP_Start { FirstUrl = "http://127.0.0.1/second" }));

            // start.ID is read after Insert, so Insert has to fill the ID of the object it is
            // given.
            Assert.Equal("跳过", bll.GetModel(start.ID).ButtonText);
            JsonData page = JsonMapper.ToObject(bll.GetDataSetByPage(1, 1, "ID", "ASC", "ResidenceTime=3"));
            Assert.Equal(1, (int)page["RowsCount"]);
            Assert.Equal("http://127.0.0.1/first", (string)page["ResultTable"][0]["FirstUrl"]);

            // Delete here is soft: GetModel still finds the row, now with Status set to
            // EnumCommonStatus.Delete.
            Assert.True(bll.Delete(start.ID));
            Assert.Equal(EnumCommonStatus.Delete, bll.GetModel(start.ID).Status);
        }

        [Fact]
        public void ConfigUpdateListAndDelete()
        {
            ConfigBLL bll = new ConfigBLL();
            Net_APP_Config config = new Net_APP_Config { WechatAppId = "wx1", QQAppId = "qq1" };
            Assert.True(bll.Insert(config));
            config.WechatAppId = "wx2";
            Assert.True(bll.Update(config));
            // GetModel takes no ID, so it reads the single config row. Unlike the start page, a
            // deleted config is no longer returned, which the null check at the end proves.
            Assert.Equal("wx2", bll.GetModel().WechatAppId);
            Assert.Equal("qq1", bll.GetDataSet(config.ID).Tables[0].Rows[0]["QQAppId"]);
            Assert.Equal(1, (int)JsonMapper.ToObject(bll.GetDataSetByPage(1, 10, "ID", "DESC", ""))["RowsCount"]);
            Assert.True(bll.Delete(config.ID));
            Assert.Null(bll.GetModel());
        }

        [Fact]
        public void VersionPageNamesTheUpgrade()
        {
            VersionBLL bll = new VersionBLL();
            Net_APP_Version version = new Net_APP_Version { AppCode = "zal", AppVersion = 103, Platform = 1, UpgradeSelect = Net_APP_Version.EnumUpgradeSelect.Optional };
            Assert.True(bll.Insert(version));
            // The version is inserted as Optional and then changed to Force, so the read-back
            // shows that Update writes UpgradeSelect.
            version.UpgradeSelect = Net_APP_Version.EnumUpgradeSelect.Force;
            Assert.True(bll.Update(version));
            Assert.Equal(Net_APP_Version.EnumUpgradeSelect.Force, bll.GetModel(version.ID).UpgradeSelect);
            Assert.Equal(1, bll.GetDataSet(version.ID).Tables[0].Rows.Count);
            JsonData page = JsonMapper.ToObject(bll.GetDataSetByPage(1, 10, "ID", "ASC", "AppCode='zal'"));
            // The paged query adds an EnumUpgradeSelect column with the display text of the enum
            // rather than its number. The Force row carries the text asserted here.
            Assert.Equal("强制升级", (string)page["ResultTable"][0]["EnumUpgradeSelect"]);
            Assert.True(bll.Delete(version.ID));
            Assert.Equal(EnumCommonStatus.Delete, bll.GetModel(version.ID).Status);
        }

        [Fact]
        public void RoutesAreTheNormalOnes()
        {
            // Two routes are inserted, with Status 0 and 1. GetRoutes returns just the Status 0
            // row, so the list holds the home route alone.
            TestHelper.Execute("INSERT INTO LANVAREX_Page_Router (PageName, PageUrl, Status) VALUES ('home', '/home', 0), ('old', '/old', 1)");
            List<LANVAREX_Page_Router> routes = PageRouterBLL.GetRoutes();
            Assert.Single(routes);
            Assert.Equal("/home", routes[0].PageUrl);
        }
    }
}
