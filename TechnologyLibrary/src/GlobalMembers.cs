/*
 * Static helpers that show a CaptureImageTool dialog modally, returning either its dialog result
 * or, on OK, its image; also a table of three-digit binary strings.
 */
using System.Drawing.Imaging;
using System.Drawing;
using System.Media;
using System.Net.Mail;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using TechnologyLibrary.ScreenShot;

namespace TechnologyLibrary
{
	public class GlobalMembers
	{
		 /// <summary>
		 /// Index n holds n as three binary digits, so String4Binary[5] is "101"; only indices 0 to
		 /// 7 exist.
		 /// </summary>
		 static public string[] String4Binary = new string[]{ "000","001","010","011","100","101","110","111" };

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static DialogResult ShowScreenShot()
		{
			CaptureImageTool captureTool = new CaptureImageTool();
			return captureTool.ShowDialog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Image ShowAndGetScreenShot()
		{
			CaptureImageTool captureTool = new CaptureImageTool();
			if (captureTool.ShowDialog() == DialogResult.OK)
			{
				return captureTool.Image;
			}
			else
			{
				// Any result other than OK yields null, so callers must check before using the
				// image.
				return null;
			}
		}
	}

}
