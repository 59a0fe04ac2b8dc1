/*
 * Returns a per-browser session id: a GUID read from the RedisSessionCookiesId request cookie when
 * it parses, otherwise a new GUID that is also written to the response as an HttpOnly cookie.
 * Requires a live HttpContext.Current.
 */
using System;
using System.Web;

namespace Common
{
    public class CookieHelper
    {
        private const string RedisSessionCookiesId = "RedisSessionCookiesId";
        /// <summary>
        /// 获取Cookie 
        /// </summary>
        /// <returns></returns>
        public static string CreatSessionCookie()
        {
            HttpCookie cookie;
            HttpCookie existing = HttpContext.Current.Request.Cookies[RedisSessionCookiesId];
            Guid id;
            // Any missing or non-GUID value is replaced, so callers only ever receive GUID
            // strings.
            if (existing != null && existing.Value != null && Guid.TryParse(existing.Value, out id))
                return id.ToString();
            else
            {
                id = Guid.NewGuid();
                cookie = new HttpCookie(RedisSessionCookiesId);
                cookie.Value = id.ToString();
                // The cookie lasts one day from local server time and is not reissued while it
                // still parses.
                cookie.Expires = DateTime.Now.AddDays(1);
                cookie.Domain = HttpContext.Current.Request.Url.Host;
                cookie.HttpOnly = true;
                cookie.Secure = HttpContext.Current.Request.IsSecureConnection;
                HttpContext.Current.Response.Cookies.Add(cookie);
                return id.ToString();
            }
        }

    }
}
