using System;
using System.Threading.Tasks;
using Browser.Utils.NamePipe;
using Xunit;

namespace Browser.Tests.BrowserUtils
{
    public class NamedPipeTests
    {
        [Fact]
        public void Client_GetsTheListenersReply_ForEachConnection()
        {
            var pipe = "BrowserTests_" + Guid.NewGuid().ToString("N");
            var server = new NamedPipeListenServer(pipe, req => "echo:" + req);
            Task.Run(() => server.Run());
            try
            {
                // The listener closes the pipe after each reply, so the client connects again.
                using (var client = new NamedPipeClient(".", pipe))
                {
                    Assert.Equal("echo:第一", client.Query("第一"));
                    Assert.Equal("echo:second", client.Query("second"));
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void Client_GetsAnEmptyReply_WhenTheHandlerThrows()
        {
            var pipe = "BrowserTests_" + Guid.NewGuid().ToString("N");
            var server = new NamedPipeListenServer(pipe, req => throw new InvalidOperationException(req));
            Task.Run(() => server.Run());
            try
            {
                using (var client = new NamedPipeClient(".", pipe))
                {
                    var query = Task.Run(() => client.Query("x"));
                    Assert.True(query.Wait(10000));
                    Assert.Equal("", query.Result);
                }
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void Client_ReturnsEmpty_WhenNoListener()
        {
            using (var client = new NamedPipeClient(".", "BrowserTests_none_" + Guid.NewGuid().ToString("N")))
            {
                Assert.Equal("", client.Query("x"));
            }
        }
    }
}
