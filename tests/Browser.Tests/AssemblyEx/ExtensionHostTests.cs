using System;
using System.IO;
using Browser.Tests.BrowserUtils;
using Browser.Utils.AssemblyEx;
using Xunit;

namespace Browser.Tests.AssemblyEx
{
    /// <summary>
    /// ExtensionHost takes its ActionExtension folder from the current directory once, so this runs
    /// alone and sets the directory before the host is first touched.
    /// </summary>
    [Collection("ProcessWideState")]
    public class ExtensionHostTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ext_" + Guid.NewGuid().ToString("N"));
        private readonly string oldCwd = Environment.CurrentDirectory;

        public ExtensionHostTests()
        {
            var pluginDir = Path.Combine(dir, "ActionExtension", "Echo");
            Directory.CreateDirectory(pluginDir);
            TestCompiler.Compile(@"
namespace Browser.Utils.AssemblyEx.TestPlugin
{
    [Browser.Utils.AssemblyEx.ActionExtension(""测试"", ""回显"")]
    public class EchoAction : Browser.Utils.AssemblyEx.IActionExtension
    {
        public Browser.Utils.AssemblyEx.ActionResult Execute(object argument)
        {
            return new Browser.Utils.AssemblyEx.ActionResult(0, ""ok"", ""echo:"" + argument);
        }
    }
}",
                Path.Combine(pluginDir, "Browser.Utils.AssemblyEx.TestPlugin.dll"), false,
                typeof(IActionExtension).Assembly.Location);
            Environment.CurrentDirectory = dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldCwd;
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void InvokeAction_LoadsThePluginFolderAndRunsTheRoutedAction()
        {
            var result = ExtensionHost.InvokeAction("/plugin/EchoAction", "hi");

            Assert.Equal(0, result.Code);
            Assert.Equal("echo:hi", result.Data);
            var attr = Assert.Single(ExtensionHost.ActionInstance.ActionExtensions);
            Assert.Equal("Browser.Utils.AssemblyEx.TestPlugin.EchoAction", attr.ActionId);
            Assert.Equal("回显", attr.Name);
            Assert.Throws<Exception>(() => ExtensionHost.InvokeAction("/plugin/Missing", null));
        }
    }
}
