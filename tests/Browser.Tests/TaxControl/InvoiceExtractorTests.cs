using System;
using System.Diagnostics;
using System.IO;
using Browser.TaxControl.InvoiceExtract;
using Xunit;

namespace Browser.Tests.TaxControl
{
    [CollectionDefinition("CurrentDirectory", DisableParallelization = true)]
    public class CurrentDirectoryCollection { }

    /// <summary>
    /// The extractor is looked for under the current directory, so the test runs alone in a temp one.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class InvoiceExtractorTests
    {
        [Fact]
        public void HXInvoiceExtractor_StartsTheExtractorAndReturnsItsXml()
        {
            string root = Path.Combine(Path.GetTempPath(), "hx-" + Guid.NewGuid().ToString("N"));
            string appDir = Path.Combine(root, "InvoiceExtractor");
            Directory.CreateDirectory(appDir);
            string oldDir = Directory.GetCurrentDirectory();
            try
            {
                // The extractor gets the base name; it answers with its request wrapped in XML.
                string tool = Path.Combine(appDir, "Aisino.Framework.Startup.exe");
                File.WriteAllText(tool, "#!/bin/sh\n{ echo '<Result>'; cat \"$1_req.json\"; echo '</Result>'; } > \"$1.xml\"\n");
                Process.Start("chmod", "+x \"" + tool + "\"").WaitForExit();

                var model = new InvoiceExtractorModel { path = root, nsrsbh = "91310000MA1K000000", extension = "a", ExtractPeriod = Tuple.Create("202401", "202403") };
                // The database path as the extractor builds it; with MONO_IOMAP its backslashes are folders.
                string dbFile = model.path + "/" + model.nsrsbh + "." + model.extension + "\\bin\\skfpdb.db";
                Directory.CreateDirectory(Path.GetDirectoryName(dbFile.Replace('\\', '/')));
                File.WriteAllText(dbFile, "");

                Directory.SetCurrentDirectory(root);
                var result = InvoiceExtractor.HXInvoiceExtractor(model);

                Assert.Equal(0, result.Code);
                string xml = (string)result.Data;
                Assert.StartsWith("<Result>", xml);
                Assert.Contains("\"nsrsbh\":\"91310000MA1K000000\"", xml);
            }
            finally
            {
                Directory.SetCurrentDirectory(oldDir);
                Directory.Delete(root, true);
            }
        }
    }
}
