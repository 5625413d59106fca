/*
 * Contract of a Performer tool: it draws itself and hit-tests on a canvas, reports plug positions,
 * takes incoming MIDI events, follows transport state changes and a timer, edits its properties
 * and loads its program.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface IPtool
	{
		void DisposeTool();
		void Draw(System.Drawing.Graphics canvas, int x, int y);
		void EditProperties();
		int GetFlags();
		int HitTest(int x, int y);
		void InEvent(int hChan, int ticks, int evkind, int iParm1, int iParm2);
		bool LoadProg(object[] rgValues, int cValues);
		IAddins.IPtool NewRuntimeInstance();
		void PlugXY(int iPlug, ref int x, ref int y);
		/// <summary>
		/// iStateNew takes EToolState values.
		/// </summary>
		bool StateChange(int iStateNew, int hTool);
		void TimerHook();
		string ToolTipText();
	}
}
