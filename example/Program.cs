// 示例：代替 ASP.NET 宿主，在 ASP.NET 应用程序域中模拟一个访客的四次请求
using System;
using System.IO;
using System.Web;
using Common;

namespace Example
{
    public class Program
    {
        /// <summary>
        /// Runs once, before Main and before any test touches Program, so the domain data is in
        /// place before HttpRequest and HttpContext are built.
        /// </summary>
        static Program()
        {
            // 在第一次使用 System.Web 之前，把当前应用程序域设为 ASP.NET 应用程序域
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
        }

        public static void Main(string[] args)
        {
            // Needs two arguments: args[0] is the session key and args[1] the value written on the
            // first request.
            string key = args[0];
            var response = Request(null);
            new SessionHelper()[key] = args[1];
            // The cookie is read only after the session write on the line above, which is when it
            // appears on the first response.
            string id = response.Cookies["RedisSessionCookiesId"].Value;
            Console.WriteLine("session id: " + id);
            Request(id);
            Console.WriteLine(key + " = " + new SessionHelper()[key]);
            Request(id);
            // Assigning null deletes the session entry, so the fourth request reads null.
            new SessionHelper()[key] = null;
            Request(id);
            Console.WriteLine(key + (new SessionHelper()[key] == null ? " is gone" : " is still there"));
        }

        /// <summary>
        /// 开始一个请求，带上会话 Cookie（为 null 时不带）
        /// </summary>
        public static HttpResponse Request(string sessionId)
        {
            var request = new HttpRequest("", "http://localhost/", "");
            if (sessionId != null)
                request.Cookies.Add(new HttpCookie("RedisSessionCookiesId", sessionId));
            // Each call replaces HttpContext.Current, so helpers see only the latest request; the
            // body goes to TextWriter.Null, but cookies stay readable.
            HttpContext.Current = new HttpContext(request, new HttpResponse(TextWriter.Null));
            return HttpContext.Current.Response;
        }
    }
}
