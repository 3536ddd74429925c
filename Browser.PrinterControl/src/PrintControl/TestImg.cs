/*
 * Loads bitmaps from fixed absolute paths, building a new Bitmap from disk on each call; the
 * constructor throws if the file is missing.
 */
using System.Drawing;

namespace Browser.PrintControl
{
    internal static class TestImg
    {
        public static Bitmap GetTestImg1()
        {
            return new Bitmap(@"E:\work\src\windows\obnelix_enterprise_client\trunk\ObnelixEnterpriseClient\ObnelixPrintControl\图片1.png");
        }
        public static Bitmap GetTestTemplateImg1()
        {
            return new Bitmap(@"C:\Users\Administrator\Documents\Test\zzsptfp_NEW.PNG");
        }
    }
}
