using com.alrato.zalrilor.BusinessLayer;
using com.alrato.zalrilor.EntityFacade;
using LitJson;
using Xunit;

namespace Tests
{
    public class StartBLLTests
    {
        public StartBLLTests()
        {
            TestHelper.Reset();
        }

        [Fact]
        public void InsertReadPageAndDelete()
        {
            StartBLL bll = new StartBLL();
            Net_APP_Start start = new Net_APP_Start { FirstUrl = "http://127.0.0.1/first", BootView = "a.png|b.png", ButtonText = "跳过", ResidenceTime = 3 };
            Assert.True(bll.Insert(start));
            Assert.True(bll.Insert(new Net_APP_Start { FirstUrl = "http://127.0.0.1/second" }));

            Assert.Equal("跳过", bll.GetModel(start.ID).ButtonText);
            JsonData page = JsonMapper.ToObject(bll.GetDataSetByPage(1, 1, "ID", "ASC", "ResidenceTime=3"));
            Assert.Equal(1, (int)page["RowsCount"]);
            Assert.Equal("http://127.0.0.1/first", (string)page["ResultTable"][0]["FirstUrl"]);

            Assert.True(bll.Delete(start.ID));
            Assert.Equal(EnumCommonStatus.Delete, bll.GetModel(start.ID).Status);
        }
    }
}
