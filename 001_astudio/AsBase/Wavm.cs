using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class Wavm
	{
		public static int FOURCC_data { get; set; }
		public static int FOURCC_fact { get; set; }
		public static int FOURCC_fmt_ { get; set; }
		public static int FOURCC_FORM { get; set; }
		public static int FOURCC_LIST { get; set; }
		public static int FOURCC_RIFF { get; set; }
		public static int FOURCC_WAVE { get; set; }
		public static int WAV_DATA_HEADER_OFFSET { get; set; }
		public static short WFORMAT_TAG_PCM { get; set; }
		public static int WUFORMATSIZE_PCM { get; set; }
	}
}
