using System;
using System.Net;
using Nancy;
using Nancy.ModelBinding;
using Xunit;
using Host = Browser.Utils.HttpHost.HttpServer;

namespace Browser.Tests.HttpServer
{
    public class HttpServerTestModel
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    /// <summary>A module of the test assembly, found by the host like the product's controllers.</summary>
    public class HttpServerTestModule : NancyModule
    {
        public HttpServerTestModule()
            : base("/HttpServerTest")
        {
            Get("/Hello", p => "Hello " + (string)Request.Query["name"]);
            Post("/Count", p =>
            {
                var model = this.Bind<HttpServerTestModel>();
                return new HttpServerTestModel { Name = model.Name, Count = model.Count + 1 };
            });
        }
    }

    public class HttpServerTests
    {
        private static (int Status, WebHeaderCollection Headers, string Body) Send(string method, string url, string contentType = null, string body = null) =>
            Loopback.Send(method, url, body, contentType);

        [Fact]
        public void Start_ServesTheModulesWithCorsHeaders_UntilStop()
        {
            var port = Loopback.FreePort();
            var url = $"http://127.0.0.1:{port}/HttpServerTest";
            var server = new Host("http://127.0.0.1", port, false);
            server.Start("启动HTTP服务");
            try
            {
                var hello = Send("GET", url + "/hello?name=abc");
                Assert.Equal((200, "Hello abc"), (hello.Status, hello.Body));
                Assert.Equal("*", hello.Headers["Access-Control-Allow-Origin"]);
                Assert.Equal("POST,GET,OPTIONS", hello.Headers["Access-Control-Allow-Methods"]);
                Assert.Equal("Accept, Origin, Content-type", hello.Headers["Access-Control-Allow-Headers"]);

                var json = Send("POST", url + "/Count", "application/json;charset=UTF-8", "{\"name\":\"税号\",\"Count\":4}");
                Assert.Equal((200, "{\"Name\":\"税号\",\"Count\":5}"), (json.Status, json.Body));

                var form = Send("POST", url + "/Count?Name=query&Count=1", "application/x-www-form-urlencoded", "Count=9");
                Assert.Equal("{\"Name\":\"query\",\"Count\":10}", form.Body);

                var unknown = Send("GET", url + "/Nothing");
                Assert.Equal(404, unknown.Status);
                Assert.Equal("*", unknown.Headers["Access-Control-Allow-Origin"]);
            }
            finally
            {
                server.Stop();
            }
            Assert.ThrowsAny<WebException>(() => Send("GET", url + "/Hello?name=abc"));
        }

        [Fact]
        public void Start_WithTheModulesAssemblyIgnored_DoesNotServeIt()
        {
            var port = Loopback.FreePort();
            var server = new Host("http://127.0.0.1", port, false, new[] { typeof(HttpServerTestModule).Assembly.FullName });
            server.Start("启动HTTP服务");
            try
            {
                Assert.Equal(404, Send("GET", $"http://127.0.0.1:{port}/HttpServerTest/Hello?name=abc").Status);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
