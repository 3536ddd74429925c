// A plain stand-in for CefSharp (the Chromium renderer): the PDF print settings. The stand-in renders
// nothing, so what it prints is one blank page in the orientation asked for.
using System.IO;
using System.Text;

namespace CefSharp
{
    public class PdfPrintSettings
    {
        public int ScaleFactor { get; set; }
        public bool Landscape { get; set; }
        public bool BackgroundsEnabled { get; set; }
    }

    internal static class BlankPdf
    {
        /// <summary>Writes a one-page PDF of an empty A4 page.</summary>
        public static void Write(string path, bool landscape)
        {
            var size = landscape ? "842 595" : "595 842";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + size + "] >>"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new int[objects.Length];
            for (int i = 0; i < objects.Length; i++)
            {
                offsets[i] = pdf.Length;
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objects[i]).Append("\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objects.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (var offset in offsets)
            {
                pdf.Append(offset.ToString("D10")).Append(" 00000 n \n");
            }
            pdf.Append("trailer\n<< /Size ").Append(objects.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            File.WriteAllText(path, pdf.ToString(), Encoding.ASCII);
        }
    }
}
