/*
 * Store of effect automation data, addressed by track, Effp index and parameter index, and read or
 * written either as compressed streams or as linear data over sample ranges; it also keeps a
 * modified flag and handles new files, removals, saving and song unloading.
 */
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
		bool DoesWfxDataExist(int iTrack, int iEffp, int iParam);
		int GetWfxValAt(int iTrack, int iEffp, int iParam, int lSamplePos);
		bool IsModified();
		void NewFile();
		/// <summary>
		/// The ref arguments carry the enumeration position in iEnum from call to call and return
		/// the track, Effp and parameter of the entry found.
		/// </summary>
		bool NextWfx(ref int iEnum, ref int iTrack, ref int iEffp, ref int iParam);
		int[] ReadCompressedWfxData(int iTrack, int iEffp, int iParam);
		void ReadLinearWfxData(int iTrack, int iEffp, int iParam, int lSampleStart, int lSampleEnd, int cData, ref int[] rglData);
		void RemovedEffect(int iTrack, int iEffp);
		void RemoveTrack(int iTrack);
		bool SaveFx(int moveFilesOnly, string strPath);
		void SetModified();
		void SetToConstant(int iTrack, int iEffp, int iParam, int lValue);
		dynamic Tracks { get; set; }
		void UnloadingSong();
		void WriteCompressedWfxData(int iTrack, int iEffp, int iParam, int lSampleStart, int[] rglAutomationStream);
		void WriteLinearWfxData(int iTrack, int iEffp, int iParam, int lSampleStart, int lSampleEnd, int cData, int[] rglData);
	}
}
