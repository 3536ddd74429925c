using Browser.Utils.Extensions;
using Browser.Utils.Models;
using Browser.Utils.SysCommon;
using System;
using System.IO;
using System.Text;
using System.Threading;

namespace Browser.TaxControl.InvoiceExtract
{
    /// <summary>
    /// Static entry point that writes a request file, starts the extractor tool and reads back its
    /// XML result, all inside the component folder.
    /// </summary>
    public class InvoiceExtractor
    {
        /// <summary>
        /// Every failure path returns code -6001; callers can only tell failures apart by the
        /// message text.
        /// </summary>
        public static BaseResult HXInvoiceExtractor(InvoiceExtractorModel model)
        {
            BaseResult result = new BaseResult();
            try
            {
                //参数是否为空
                if (model == null || model.Invalid())
                {
                    return new BaseResult { Code = -6001, Msg = "发票提取参数为空" };
                }

                // The component folder is resolved against the current working directory, so the
                // caller's working directory decides where the tool is looked for.
                string appDir = Path.Combine(Directory.GetCurrentDirectory(), "InvoiceExtractor");
                if (!Directory.Exists(appDir))
                {
                    return new BaseResult { Code = -6001, Msg = "发票提取组件不存在" };
                }

                //发票库路径
                model.DbFile=model.path +"/"+ model.nsrsbh + "." + model.extension + "\\bin\\skfpdb.db";

                // Checked before any request file is written, so a missing database leaves nothing
                // behind in the component folder.
                if (!File.Exists(model.DbFile))
                {
                    return new BaseResult { Code = -6001, Msg = "发票库不存在" };
                }


                // The taxpayer id plus a timestamp keeps request and result files from different
                // runs apart; the same base name is passed to the tool as its argument.
                string fileName = model.nsrsbh + "_" + TimeUtil.GetLocalTimeStamp();
                
                
                
                
                string req_json = Path.Combine(appDir, fileName + "_req.json");
                // Set on the model before serialising, so the tool receives the result path inside
                // the request JSON.
                model.ResultXMLFile = Path.Combine(appDir, fileName + ".xml");
                //请求文件写入
                File.WriteAllText(req_json, model.ToJson(), Encoding.GetEncoding("gb2312"));
                //启动发票提取器
                ProcessUtil.StartProcess(Path.Combine(appDir, "Aisino.Framework.Startup.exe"), fileName, true, false, false);

                // The result is checked only once, 500 ms after the start call, with no retry, so
                // a tool that writes later than that is reported as a failure.
                Thread.Sleep(500);


                // The XML is read with the same gb2312 encoding the request was written with.
                if (File.Exists(model.ResultXMLFile))
                {
                    //读取结果
                    string resultXML = File.ReadAllText(model.ResultXMLFile, Encoding.GetEncoding("gb2312"));
                    result.Data = resultXML;
                }
                else
                {
                    result.Code = -6001;
                    result.Msg = "提取失败," + model.ResultXMLFile + "不存在";
                }
            }
            catch (Exception ex)
            {
                result.Code = -6001;
                result.Msg = "提取失败," + ex.Message + "不存在";
            }

            return result;
        }
    }

    public class InvoiceExtractorModel
    {
        public string path { get; set; }
        public string nsrsbh { get; set; }
        public string extension { get; set; }
        public System.Tuple<string, string> ExtractPeriod { get; set; }
        public string DbFile { get; set; }
        public string ResultXMLFile { get; set; }

        /// <summary>
        /// Returns true when path or nsrsbh is empty or ExtractPeriod is null; extension is not
        /// checked here.
        /// </summary>
        public bool Invalid()
        {
            if (path.IsEmpty() || nsrsbh.IsEmpty() || ExtractPeriod == null)
            {
                return true;
            }
            return false;
        }
    }
}
