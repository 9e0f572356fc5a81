/*
 * Tests Member_BLL's daily step records. RecordStepByDay keeps one row per phone and day along
 * with its carbon values. GetCarbonListByMonth and GetCarbonToday return those rows as paged JSON,
 * and SetStepListToRedis writes the step list under one Redis key. The Redis test starts its own
 * redis-server on a spare port and reads the result back with a second client library.
 */
using System;
using System.Diagnostics;
using com.alrato.zalrilor.BusinessLayer;
using com.alrato.zalrilor.EntityFacade;
using com.alrato.zalrilor.QueryFacade;
using LitJson;
using ServiceStack.Redis;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Members' steps and carbon currency, and the step log in Redis.
    /// </summary>
    public class MemberTests
    {
        public MemberTests()
        {
            TestHelper.Reset();
        }

        [Fact]
        public void DayKeepsTheLargerCount()
        {
            // A lower count for the same day is ignored and a higher one replaces it. With no rate
            // config, 2000 steps give 16 CCERS and 0.16 carbon currency.
            Member_BLL.RecordStepByDay("eq1", "13800000001", "1000", "2026-12-01");
            Member_BLL.RecordStepByDay("eq1", "13800000001", "500", "2026-12-01");
            Assert.Equal(1000, new DD_Members_StepLogDAL().GetModel("13800000001", "2026-12-01").StepCount);
            Member_BLL.RecordStepByDay("eq1", "13800000001", "2000", "2026-12-01");
            DD_Members_StepLog log = new DD_Members_StepLogDAL().GetModel("13800000001", "2026-12-01");
            Assert.Equal(2000, log.StepCount);
            Assert.Equal(16m, log.CCERS);
            Assert.Equal(0.16m, log.CarbonCurrency);
        }

        [Fact]
        public void ConfiguredRatesReplaceTheDefaults()
        {
            // With a config of 100 steps to 1 CCERS and 0.5 currency, 2000 steps count as 20
            // units, giving 20 CCERS and 10 currency.
            TestHelper.Execute("INSERT INTO DD_StepCC_Config (StepCount, CCERS, CarbonCurrency, Status) VALUES (100, 1, 0.5, 0)");
            Member_BLL.RecordStepByDay("eq1", "13800000001", "2000", "2026-12-01");
            DD_Members_StepLog log = new DD_Members_StepLogDAL().GetModel("13800000001", "2026-12-01");
            Assert.Equal(20m, log.CCERS);
            Assert.Equal(10m, log.CarbonCurrency);
        }

        [Fact]
        public void CarbonByMonthAndToday()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            Member_BLL.RecordStepByDay("eq1", "13800000001", "1000", today);
            Member_BLL.RecordStepByDay("eq1", "13800000001", "3000", DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd"));
            Member_BLL.RecordStepByDay("eq1", "13800000002", "5000", today);

            // The first phone gets two rows, today's 1000 before last month's 3000. The other
            // phone's row is not included.
            JsonData months = JsonMapper.ToObject(new Member_BLL().GetCarbonListByMonth("13800000001"));
            Assert.Equal(2, (int)months["RowsCount"]);
            Assert.Equal(1000, (int)months["ResultTable"][0]["StepCount"]);
            Assert.Equal(3000, (int)months["ResultTable"][1]["StepCount"]);

            // Only the second phone's row for today is returned.
            JsonData todayRows = JsonMapper.ToObject(new Member_BLL().GetCarbonToday("13800000002"));
            Assert.Equal(1, todayRows["ResultTable"].Count);
            Assert.Equal(5000, (int)todayRows["ResultTable"][0]["StepCount"]);
        }

        [Fact]
        public void StepListIsStoredInRedis()
        {
            Member_BLL.RecordStepByDay("eq1", "13800000001", "1000", "2026-12-01");
            // The server runs on port 6391 with snapshots and the append-only file turned off, so
            // it writes nothing to disk.
            using (Process redis = Process.Start(new ProcessStartInfo("redis-server", "--port 6391 --save \"\" --appendonly no") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    // Reading standard output until the ready line keeps the test from connecting
                    // before the server listens.
                    while (!redis.StandardOutput.ReadLine().Contains("Ready to accept connections"))
                    {
                    }
                    Assert.False(Member_BLL.SetStepListToRedis(new RedisClient("127.0.0.1", 6391)).IsError);
                    using (FreeRedis.RedisClient reader = new FreeRedis.RedisClient("127.0.0.1:6391"))
                    {
                        // The key is read back through FreeRedis, so the check does not depend on
                        // the ServiceStack client that wrote it.
                        JsonData stored = JsonMapper.ToObject(reader.Get(Member_BLL.Redis_Key_DD_Members_StepLog));
                        Assert.Equal("13800000001", (string)stored[0]["MobileNo"]);
                        Assert.Equal(1000, (int)stored[0]["StepCount"]);
                    }
                }
                finally
                {
                    // Kill sits in finally so the server stops even when an assertion fails.
                    redis.Kill();
                }
            }
            // Once the server is gone, SetStepListToRedis returns an error result rather than
            // throwing.
            Assert.True(Member_BLL.SetStepListToRedis(new RedisClient("127.0.0.1", 6391)).IsError);
        }
    }
}
