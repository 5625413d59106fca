/*
 * Nested data holders for wave painting and mixer layout, grouping per-wave buffers and counters
 * with per-column and per-row pixel positions.
 */
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	public partial class Core : IAddins.IAsEditForm, AsNative.IAsNativeEventHandler
	{
		public class typeMixinWavePaintAttr {
			public byte[] rgbMinMax;
			public int msecVuSpike;
			public int cSamplesPrev;
			public short cPoints;
			public short mpWaveToTrack;
		}
		public struct MixrColAttr {
			public short width;
			public int left;
		}
		public struct MixrRowAttr {
			public int xLeftVolDialPrevPaint;
			public int xLeftPanDialPrevPaint;
		}
	}
}
