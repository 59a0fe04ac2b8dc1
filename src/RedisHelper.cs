using System;
using System.Collections.Generic;
using System.Linq;
using ServiceStack.Redis;

namespace Common
{
    /// <summary>
    /// 对redis的封装支持2.8.0+版本的api
    /// </summary>
    public class RedisHelper:IDisposable
    {
        /// <summary>
        /// 创建池化管理对象
        /// </summary>
        /// <param name="readWriteHosts">可写的Redis链接地址</param>
        /// <param name="readOnlyHosts">可读的Redis链接地址</param>
        /// <returns></returns>
        public static PooledRedisClientManager CreateManager(string[] readWriteHosts, string[] readOnlyHosts)
        {
            // Each pool gets five connections per host, e.g. one write host and one read host give
            // five connections in each pool.
            return new PooledRedisClientManager(readWriteHosts, readOnlyHosts,
            new RedisClientManagerConfig
            {
                MaxWritePoolSize = readWriteHosts.Length * 5, // “写”链接池链接数
                MaxReadPoolSize = readOnlyHosts.Length * 5, // “读”链接池链接数
                AutoStart = true,
            });
        }
        /// <summary>
        /// 创建一个redis的连接
        /// </summary>
        public RedisClient Redis = new RedisClient("127.0.0.1", 6379);
        /// <summary>
        /// 池化管理对象
        /// </summary>
        PooledRedisClientManager prcm = new PooledRedisClientManager();
        /// <summary>
        /// 默认超时时间
        /// </summary>
        public int secondsTimeOut=1800;
        /// <summary>
        /// 构造函数
        /// </summary>
        public RedisHelper(bool OpenPooledRedis= false)
        {
            // Field initializers have already created a direct client and a default manager; with
            // pooling requested both fields are replaced.
            if(OpenPooledRedis)
            {
                prcm = RedisHelper.CreateManager(new string[] { "127.0.0.1:6379" }, new string[] { "127.0.0.1:6379" });
                // The `as` cast yields null if the manager hands back a client of another type.
                Redis = prcm.GetClient() as RedisClient;
            }
        }
        /// <summary>
        /// 修改Redis的Key值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public bool Set<T>(String key, T t, int timeout = 0)
        {
            // A negative timeout stores the value with no expiry and leaves secondsTimeOut
            // untouched.
            if (timeout < 0)
            {
                return this.Redis.Set<T>(key, t);
            }
            if (timeout > 0)
            {
                // The new value persists: Set(k, v, 60) followed by Set(k2, v2) expires both keys
                // 60 seconds out.
                secondsTimeOut = timeout;
            }
            // Expiry is an absolute local time, e.g. now plus 30 minutes with the default 1800.
            var expiresAt = DateTime.Now.AddSeconds(secondsTimeOut);
            return this.Redis.Set<T>(key, t, expiresAt);
        }
        /// <summary>
        /// 获取key的值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T Get<T>(String key)
        {
            return this.Redis.Get<T>(key);
        }
        /// <summary>
        /// 删除指定key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool Remove(string key)
        {
            return Redis.Remove(key);
        }
        /// <summary>
        /// 增加key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="t"></param>
        /// <returns>增加成功，它将返回true，否则为false</returns>
        public bool Add<T>(string key, T t, int timeout)
        {
            var added = this.Redis.Add<T>(key, t);
            if (timeout >= 0)
            {
                if (timeout > 0)
                {
                    secondsTimeOut = timeout;
                }
                // Expire runs whatever Add returned, so a key can get a new time-to-live even when
                // Add reports false.
                this.Redis.Expire(key, secondsTimeOut);
            }
            return added;
        }
        /// <summary>
        /// 在指定key的list中添加一组数据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listId"></param>
        /// <param name="values"></param>
        public void AddList<T>(string listId, IEnumerable<T> values, int timeout = 0)
        {
            // The typed client's Lists indexer addresses the Redis list stored under listId.
            var typedClient = this.Redis.As<T>();
            var list = typedClient.Lists[listId];
            list.AddRange(values);
            // Same timeout rule as Set, applied to the whole list key: a negative timeout leaves
            // the list's current expiry alone.
            if (timeout >= 0)
            {
                if (timeout > 0)
                {
                    secondsTimeOut = timeout;
                }
                this.Redis.Expire(listId, secondsTimeOut);
            }
        }

        /// <summary>
        /// 在指定key的list中添加一个元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listId"></param>
        /// <param name="Item"></param>
        public void AddEntityToList<T>(string listId, T Item, int timeout = 0)
        {
            var typedClient = this.Redis.As<T>();
            var list = typedClient.Lists[listId];
            list.Add(Item);
            typedClient.Save();
            if (timeout >= 0)
            {
                if (timeout > 0)
                {
                    secondsTimeOut = timeout;
                }
                this.Redis.Expire(listId, secondsTimeOut);
            }
        }
        /// <summary>
        /// 获取指定key的list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listId"></param>
        /// <returns></returns>
        public IEnumerable<T> GetList<T>(string listId)
        {
            var typedClient = this.Redis.As<T>();
            return typedClient.Lists[listId];
        }
        /// <summary>
        /// 从list中删除一个元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listId"></param>
        /// <param name="t"></param>
        public void RemoveEntityFromList<T>(string listId, T t)
        {
            var typedClient = this.Redis.As<T>();
            var list = typedClient.Lists[listId];
            list.RemoveValue(t);
            typedClient.Save();
        }
        /// <summary>
        /// 从list中删除一个元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listId"></param>
        /// <param name="func"></param>
        public void RemoveEntityFromList<T>(string listId, Func<T, bool> func)
        {
            // Only this overload disposes its typed client.
            using (var typedClient = this.Redis.As<T>())
            {
                var list = typedClient.Lists[listId];
                // Matches in memory and removes the first hit; with no match, default(T) is passed
                // to RemoveValue.
                var t = list.Where(func).FirstOrDefault();
                list.RemoveValue(t);
                typedClient.Save();
            }
        }
        /// <summary>
        /// 是否存在二级制数据的key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool ExistsKey(string key)
        {
            // Exists returns a count, so any nonzero result means the key is present.
            return this.Redis.Exists(key) != 0;
        }

        /// <summary>
        /// 查询当前key的一个有效时间
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public long TTL(string key)
        {
            // Remaining time-to-live in seconds as Redis reports it.
            return this.Redis.Ttl(key);
        }

        public void Expire(string key, int Seconds)
        {
            // Neither reads nor changes secondsTimeOut.
            this.Redis.Expire(key, Seconds);
        }

        public void Dispose()
        {
            // Nulling Redis makes a second Dispose a no-op; other members then fail on the null
            // client.
            if (Redis != null)
            {
                Redis.Dispose();
                Redis = null;
            }
            GC.Collect();//强制垃圾回收

        }
    }
}
