// Stand-in for ServiceStack.Redis's PooledRedisClientManager (not served by NuGet): only the members that
// src/ calls. It hands out clients on the first read-write host; the pool sizes are kept, not enforced.
namespace ServiceStack.Redis
{
    public class RedisClientManagerConfig
    {
        public int MaxWritePoolSize { get; set; }
        public int MaxReadPoolSize { get; set; }
        public bool AutoStart { get; set; }
    }

    public class PooledRedisClientManager
    {
        readonly string[] readWriteHosts;

        public PooledRedisClientManager() : this(new[] { "127.0.0.1:6379" }, new[] { "127.0.0.1:6379" }, new RedisClientManagerConfig()) { }

        public PooledRedisClientManager(string[] readWriteHosts, string[] readOnlyHosts, RedisClientManagerConfig config)
        {
            this.readWriteHosts = readWriteHosts;
        }

        /// <summary>
        /// Every call creates a new client; ServiceStack hands out pooled ones.
        /// </summary>
        public RedisClient GetClient()
        {
            var host = readWriteHosts[0].Split(':');
            return new RedisClient(host[0], int.Parse(host[1]));
        }
    }
}
