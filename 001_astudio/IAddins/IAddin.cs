using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace IAddins
{
	public interface IAddin
	{
		bool CanHidePage(int p0, int p1);
		bool CanShowPage(int p0, int p1);
		void DispatchMenu(int p0);
		bool Init(IAddins.IStudio p0);
		void RegisterMenusAndPages();
		void ShowPage(int p0);
		void Terminate();
	}
}
