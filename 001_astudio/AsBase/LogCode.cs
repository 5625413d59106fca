using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class LogCode
	{
		public static int pos_delay_update_pos { get; set; }
		public static int pos_delay_update_pos_to_0 { get; set; }
		public static int pos_resume_update_pos { get; set; }
		public static int pos_resume_update_pos_to_0 { get; set; }
	}
}
