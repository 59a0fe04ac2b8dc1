// Stand-in for ServiceStack.Redis's RedisClient (not served by NuGet): only the members that src/ calls.
// Commands go to a real Redis server through StackExchange.Redis; values are stored as JSON, with the type name
// where the runtime type is not the declared one (an entity stored as object), so it reads back as that type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using StackExchange.Redis;

namespace ServiceStack.Redis
{
    public class RedisClient : IDisposable
    {
        readonly Lazy<ConnectionMultiplexer> connection;

        public RedisClient(string host, int port)
        {
            connection = new Lazy<ConnectionMultiplexer>(() =>
            {
                var multiplexer = ConnectionMultiplexer.Connect(host + ":" + port);
                AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
                return multiplexer;
            });
        }

        /// <summary>Mono can abort at exit while a connection's socket reads are pending: close it first.</summary>
        void OnProcessExit(object sender, EventArgs e) => Dispose();

        internal IDatabase Db => connection.Value.GetDatabase();

        static readonly JsonSerializerSettings TypeNames = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        internal static string ToJson<T>(T value) => JsonConvert.SerializeObject(value, typeof(T), TypeNames);

        internal static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, TypeNames);

        public bool Set<T>(string key, T value) => Db.StringSet(key, ToJson(value));

        public bool Set<T>(string key, T value, DateTime expiresAt) =>
            Db.StringSet(key, ToJson(value), expiresAt - DateTime.Now);

        public T Get<T>(string key)
        {
            var json = Db.StringGet(key);
            return json.IsNull ? default(T) : FromJson<T>(json);
        }

        public bool Remove(string key) => Db.KeyDelete(key);

        public bool Add<T>(string key, T value) => Db.StringSet(key, ToJson(value), when: When.NotExists);

        public bool Expire(string key, int seconds) => Db.KeyExpire(key, TimeSpan.FromSeconds(seconds));

        public long Exists(string key) => Db.KeyExists(new RedisKey[] { key });

        public long Ttl(string key) => (long)Db.Execute("TTL", key);

        public RedisTypedClient<T> As<T>() => new RedisTypedClient<T>(this);

        public void Dispose()
        {
            AppDomain.CurrentDomain.ProcessExit -= OnProcessExit;
            if (connection.IsValueCreated)
                connection.Value.Dispose();
        }
    }

    public class RedisTypedClient<T> : IDisposable
    {
        readonly RedisClient client;

        public RedisTypedClient(RedisClient client)
        {
            this.client = client;
            Lists = new RedisLists(client);
        }

        public RedisLists Lists { get; }

        /// <summary>Writes the data set to disk (Redis SAVE).</summary>
        public void Save() => client.Db.Execute("SAVE");

        /// <summary>The connection belongs to the RedisClient, which stays usable.</summary>
        public void Dispose() { }

        public class RedisLists
        {
            readonly RedisClient client;
            internal RedisLists(RedisClient client) { this.client = client; }
            public RedisList this[string listId] => new RedisList(client.Db, listId);
        }

        /// <summary>The Redis list under one key.</summary>
        public class RedisList : IEnumerable<T>
        {
            readonly IDatabase db;
            readonly string listId;
            internal RedisList(IDatabase db, string listId) { this.db = db; this.listId = listId; }

            public void Add(T item) => db.ListRightPush(listId, RedisClient.ToJson(item));

            public void AddRange(IEnumerable<T> items) =>
                db.ListRightPush(listId, items.Select(item => (RedisValue)RedisClient.ToJson(item)).ToArray());

            public long RemoveValue(T item) => db.ListRemove(listId, RedisClient.ToJson(item));

            public IEnumerator<T> GetEnumerator() =>
                db.ListRange(listId).Select(json => RedisClient.FromJson<T>(json)).GetEnumerator();

            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }
    }
}
