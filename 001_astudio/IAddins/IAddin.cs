/*
 * Contract an add-in implements for the host: setup with the studio, menu and page registration,
 * menu dispatch by tag, page switching checks, page display and termination.
 */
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
		bool CanHidePage(int iPageActive, int iPageNext);
		bool CanShowPage(int iPageActive, int iPageNext);
		void DispatchMenu(int iTag);
		bool Init(IAddins.IStudio studio);
		void RegisterMenusAndPages();
		void ShowPage(int iPage);
		void Terminate();
	}
}
