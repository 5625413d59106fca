using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface IProMix
	{
		bool DoesWfxDataExist(int p0, int p1, int p2);
		int GetWfxValAt(int p0, int p1, int p2, int p3);
		bool IsModified();
		void NewFile();
		bool NextWfx(ref int p0, ref int p1, ref int p2, ref int p3);
		int[] ReadCompressedWfxData(int p0, int p1, int p2);
		void ReadLinearWfxData(int p0, int p1, int p2, int p3, int p4, int p5, ref int[] p6);
		void RemovedEffect(int p0, int p1);
		void RemoveTrack(int p0);
		bool SaveFx(int p0, string p1);
		void SetModified();
		void SetToConstant(int p0, int p1, int p2, int p3);
		dynamic Tracks { get; set; }
		void UnloadingSong();
		void WriteCompressedWfxData(int p0, int p1, int p2, int p3, int[] p4);
		void WriteLinearWfxData(int p0, int p1, int p2, int p3, int p4, int p5, int[] p6);
	}
}
