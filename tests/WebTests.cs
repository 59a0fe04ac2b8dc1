/*
 * Drives CookieHelper and SessionHelper through requests built by Program.Request, each of which
 * replaces HttpContext.Current. The tests check that a GUID session cookie is issued only when the
 * request lacks a valid one. They also check that session entries sit in Redis under the session
 * id plus "_" plus the name, and that the example's console output survives its four requests.
 */
using System;
using System.IO;
using System.Web;
using Common;
using Example;
using Xunit;

namespace Common.Tests
{
    /// <summary>
    /// Each request is made by the example's host, in an ASP.NET application domain.
    /// </summary>
    public class WebTests
    {
        [Fact]
        public void CreatSessionCookie()
        {
            var response = Program.Request(null);
            string id = CookieHelper.CreatSessionCookie();
            Assert.True(Guid.TryParse(id, out _));
            Assert.Equal(id, response.Cookies["RedisSessionCookiesId"].Value);

            // With a valid id already on the request, the same id is returned and no cookie is
            // added.
            response = Program.Request(id);
            Assert.Equal(id, CookieHelper.CreatSessionCookie());
            Assert.Empty(response.Cookies);

            // An id that isn't a GUID is replaced by a new one, sent in a new cookie.
            response = Program.Request("not-a-guid");
            string newId = CookieHelper.CreatSessionCookie();
            Assert.True(Guid.TryParse(newId, out _));
            Assert.Equal(newId, response.Cookies["RedisSessionCookiesId"].Value);

            // The cookie's Domain is expected to follow the request host.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://www.example.com/", ""), new HttpResponse(TextWriter.Null));
            CookieHelper.CreatSessionCookie();
            Assert.Equal("www.example.com", HttpContext.Current.Response.Cookies["RedisSessionCookiesId"].Domain);
        }

        public class User { public string Name { get; set; } }

        [Fact]
        public void SessionFollowsTheCookie()
        {
            var response = Program.Request(null);
            var session = new SessionHelper();
            session["name"] = "Alice";
            string id = response.Cookies["RedisSessionCookiesId"].Value;

            Program.Request(id);
            Assert.Equal(id, session.SessionId);
            session.Redis.Expire(id + "_name", 5);
            Assert.Equal("Alice", session["name"]);
            // Reading an entry renews its expiry: after it was cut to 5 seconds, the TTL is back
            // above 5.
            Assert.InRange(session.Redis.TTL(id + "_name"), 6, 1800);
            session["user"] = new User { Name = "Alice" };
            // A fresh SessionHelper on the same request gets back a User, not a generic object.
            Assert.Equal("Alice", Assert.IsType<User>(new SessionHelper()["user"]).Name);
            // Every SessionHelper shares one Redis object.
            Assert.Same(session.Redis, new SessionHelper().Redis);

            // A request without the cookie has no session id, so the earlier value isn't visible.
            Program.Request(null);
            Assert.Null(session["name"]);

            Program.Request(id);
            session["name"] = null;
            Assert.Null(session["name"]);
            Assert.False(session.Redis.ExistsKey(id + "_name"));
            // A blank name such as a single space is rejected with Exception.
            Assert.Throws<Exception>(() => session.SetSession(" ", 1));
        }

        [Fact]
        public void ExamplePrintsTheSessionAcrossRequests()
        {
            // The console is restored in finally, so a failing Main doesn't leave output
            // redirected.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try { Program.Main(new[] { "name", "Alice" }); }
            finally { Console.SetOut(console); }
            // Example: "session id: " plus a 36-character GUID, then the value line, then "name is
            // gone".
            Assert.Matches(@"^session id: [0-9a-f-]{36}\r?\nname = Alice\r?\nname is gone\r?\n$", output.ToString());
        }
    }
}
