using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace AsBase
{
	public static class FileSucker
	{
		public static dynamic trackDestinationKind { get; set; }
	}
}
