// Stand-in for ServiceStack.Redis, which no package registry here serves. It holds only what the
// business layer calls: a client for one Redis server and Set<T>, storing the value as JSON through
// the FreeRedis client package.
using LitJson;

namespace ServiceStack.Redis
{
    public class RedisClient
    {
        private readonly FreeRedis.RedisClient _client;

        public RedisClient(string host, int port)
        {
            _client = new FreeRedis.RedisClient(host + ":" + port);
        }

        public bool Set<T>(string key, T value)
        {
            _client.Set(key, JsonMapper.ToJson(value));
            return true;
        }
    }
}
