using System;
using System.IO;
using Browser.Utils.Config;
using Xunit;

namespace Browser.Tests.BrowserUtils
{
    public class CysaliaPropertiesTests
    {
        [Fact]
        public void InitBPProperties_ParsesKeysListsAndComments()
        {
            var file = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(file, new[]
                {
                    "# 整行注释",
                    "cp.hosts = a.example, b.example # 备用地址",
                    "cp.timeout=30",
                    "cp.rate=0.75",
                    "cp.empty=",
                });
                CysaliaProperties.InitBPProperties(file);

                Assert.Equal(new[] { "a.example", "b.example" }, CysaliaProperties.GetAllWStrVal("cp.hosts"));
                Assert.Equal("a.example", CysaliaProperties.GetWstr("cp.hosts"));
                Assert.Equal(30, CysaliaProperties.GetInt("cp.timeout"));
                Assert.Equal(0.75, CysaliaProperties.GetDouble("cp.rate"));
                Assert.Equal("def", CysaliaProperties.GetWstr("cp.empty", "def"));
                Assert.Equal(-1, CysaliaProperties.GetInt("cp.missing"));
                Assert.True(CysaliaProperties.HasKey("cp.empty"));
                Assert.False(CysaliaProperties.HasKey("# 整行注释"));
                Assert.Empty(CysaliaProperties.GetAllWStrVal("cp.missing"));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
