using System;
using AsNative;
using AsBase;
using IAddins;
using System.Windows.Forms;
using System.Security.Cryptography;
using Microsoft.VisualC;


namespace astudio
{
	//NOTE: There are a few duplicate methods here with those in CastUtil, but those have too
	//many dependencies to bring over here.

	/// <summary>
	/// This class contains methods that perform throw-safe cast
	/// conversions.
	/// If the object can't be cast to the requested type,
	/// null is returned instead of throwing.
	/// </summary>
	public sealed class CastUtilAs
	{
		/// <summary>
		/// Each method returns null when obj is null or not of the target type, catching the cast
		/// exception instead of letting it propagate.
		/// </summary>
		public static TrkCompose TrkComposeOfObj(object obj)
		{
			TrkCompose trkCompose = null;
			try
			{
				trkCompose = (TrkCompose)obj;
			}
			catch (Exception)
			{ }
			return trkCompose;
		}
		public static TrkStaff TrkStaffOfObj(object obj)
		{
			TrkStaff trkStaff = null;
			try
			{
				trkStaff = (TrkStaff)obj;
			}
			catch (Exception)
			{ }
			return trkStaff;
		}

		public static TrkTab TrkTabOfObj(object obj)
		{
			TrkTab trkTab = null;
			try
			{
				trkTab = (TrkTab)obj;
			}
			catch (Exception)
			{ }
			return trkTab;
		}


		public static Wave WaveOfObj(object obj)
		{
			Wave wave = null;
			try
			{
				wave = (Wave)obj;
			}
			catch (Exception)
			{ }
			return wave;
		}

		public static PatchLib PatchLibOfObj(object oPatchLib)
		{
			PatchLib piPatchLib = null;//Patchlib interface
			try
			{
				piPatchLib = (PatchLib)oPatchLib;
			}
			catch (Exception)
			{ }
			return piPatchLib;
		}

		public static IPtool PtoolOfObj(object oPtool)
		{
			IPtool piPtool = null;
			try
			{
				piPtool = (IPtool)oPtool;
			}
			catch (Exception)
			{ }
			return piPtool;
		}
	}
}
