using System;
using Common;
using Xunit;

namespace Common.Tests
{
    public class RedisHelperTests
    {
        static string NewKey() => "test_" + Guid.NewGuid();

        [Fact]
        public void SetGetExpireRemove()
        {
            var redis = new RedisHelper();
            string key = NewKey();
            Assert.True(redis.Set(key, "v"));
            Assert.Equal("v", redis.Get<string>(key));
            Assert.True(redis.ExistsKey(key));
            // A plain Set still gives the key an expiry of at most 1800 seconds.
            Assert.InRange(redis.TTL(key), 1, 1800);
            redis.Expire(key, 100);
            Assert.InRange(redis.TTL(key), 1, 100);
            redis.Set(key, "v", 10);
            Assert.InRange(redis.TTL(key), 1, 10);
            // An expiry of -1 stores the key without expiry; Redis reports TTL -1 for such a key
            // and -2 for a missing one, as checked after Remove.
            redis.Set(key, "v", -1);
            Assert.Equal(-1, redis.TTL(key));
            Assert.True(redis.Remove(key));
            Assert.False(redis.ExistsKey(key));
            Assert.Equal(-2, redis.TTL(key));
            redis.Dispose();
            // Dispose is expected to clear the Redis property.
            Assert.Null(redis.Redis);
        }

        [Fact]
        public void AddOnlyIfAbsent()
        {
            var redis = new RedisHelper();
            string key = NewKey();
            Assert.True(redis.Add(key, "first", 5));
            Assert.InRange(redis.TTL(key), 1, 5);
            // Add on an existing key returns false and leaves "first" in place.
            Assert.False(redis.Add(key, "second", 5));
            Assert.Equal("first", redis.Get<string>(key));
        }

        [Fact]
        public void Lists()
        {
            var redis = new RedisHelper();
            string key = NewKey();
            redis.AddList(key, new[] { 1, 2, 3 });
            redis.AddEntityToList(key, 4, 10);
            Assert.Equal(new[] { 1, 2, 3, 4 }, redis.GetList<int>(key));
            Assert.InRange(redis.TTL(key), 1, 10);
            redis.RemoveEntityFromList(key, 2);
            redis.RemoveEntityFromList<int>(key, i => i > 2);
            Assert.Equal(new[] { 1, 4 }, redis.GetList<int>(key));
        }

        [Fact]
        public void PooledConnection()
        {
            string key = NewKey();
            // The value written through the pooled constructor is read back by a separate client
            // from CreateManager, showing both reach the same server; the key is removed
            // afterwards.
            new RedisHelper(true).Set(key, 42);
            var client = RedisHelper.CreateManager(new[] { "127.0.0.1:6379" }, new[] { "127.0.0.1:6379" }).GetClient();
            Assert.Equal(42, client.Get<int>(key));
            client.Remove(key);
        }
    }
}
