using System;

namespace Common
{
    public class SessionHelper
    {

        #region 封装Session 的索引器
        /// <summary>
        /// 利用索引 对Session 的key 和 value 封装返回实体类型数据
        /// </summary>
        /// <param name="key"> Session 的key </param>
        /// <returns> Session 的value </returns>
        public object this[string key]
        {
            get
            {
                // Each browser's keys are namespaced by its cookie id, for example "<id>_user".
                // Reading can therefore also issue the cookie.
                key = CookieHelper.CreatSessionCookie() + "_" + key;// 不同Cookie 下key 都存在redis 中 进行区分
                long ExpireTime = Redis.TTL(key);
                var Value = Redis.Get<object>(key);
                if (Value != null)
                {
                    // This is sliding expiration. A successful read restarts the TTL at
                    // SessionTime seconds, and absent keys are left untouched.
                    Redis.Expire(key, SessionTime);
                }
                return Value;
            }
            set
            {
                // Assigning null deletes the key rather than storing null.
                if (value == null)
                {
                    key = CookieHelper.CreatSessionCookie() + "_" + key;
                    Redis.Remove(key);
                }
                else
                    this.SetSession(key, value);
            }
        }
        #endregion

        #region 存储Session
        /// <summary>
        /// 存储Session
        /// </summary>
        /// <param name="key"> Key</param>
        /// <param name="value"> Session的type 为Object 实体类 </param>
        /// <returns></returns>
        public void SetSession(string key, object value)
        {
            // Only the store path rejects blank keys. Reads and null assignments do not check.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new Exception("Key is Null or Epmty");
            }
            key = CookieHelper.CreatSessionCookie() + "_" + key;
            // A positive SessionTime also overwrites secondsTimeOut on the shared helper, which
            // affects every SessionHelper.
            Redis.Set(key, value, SessionTime);
        }
        #endregion

        #region 创建Cookies-SessionId 进  CookieHelper 类中
        public string SessionId
        {
            get { return CookieHelper.CreatSessionCookie(); }
        }
        #endregion

        #region 定义redis 进行使用
        /// <summary>
        /// 所有 SessionHelper 共用一个池化连接，不在每次请求时新建
        /// </summary>
        static readonly RedisHelper SharedRedis = new RedisHelper(true);
        /// <summary>
        /// Defaults to the one static helper, so all instances share a single pooled client.
        /// </summary>
        public RedisHelper Redis = SharedRedis;
        #endregion
        #region 定义超时时间
        public int SessionTime = 1800;
        #endregion
    }
}
