/*
 * Gives Mxline's numeric ids enum names, most with one member each: audio subsystem state, control
 * style and class, track kind, window view states, function and log ids, frame caption string ids,
 * and show/hide flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AsBase;
using AsNative;
using IAddins;

namespace astudio
{
	partial class Mxline
	{
		public enum mpasasAudioSubsystemState { ASAS_ASIO = 4 }			// AudSubsys.State()
		/// <summary>
		/// Being zero, this is also the enum's default value.
		/// </summary>
		public enum mpckKindCTLK { CTLK_Slider_Vertical = 0 }			// PageMgr.CTL_STYLE_SLIDER
		public enum mpCtlClassCLASS { CLASS_Slider = 1 }				// PageMgr.ICTL_Mxline
		public enum mpCtrlKindCTLKIND { CTLKIND_Slice = NativeConstants.MIXERLINE_COMPONENTTYPE_DST_WAVEIN }
		// The mixer-line window (PageMgr.FormOf) and its view states (0: none shown).
		public enum mpfidMx1 { fidMx1 = 8, fidMx1_Play = 1, fidMx1_Rec = 2 }
		public enum mpfnmFunctionNames { fnmMxline_Layout = 331, fnmMxline_AddMlCtrls = 332, fnmMxline_MxlineLayout = 333 }
		/// <summary>
		/// Audio is kind 2, the value that RecPlay.StartRecording compares TrkUtil.TrackKind
		/// against.
		/// </summary>
		public enum mpiTrackKindsTKIND { TKIND_Audio = 2 }				// TrkUtil.TrackKind
		public enum mpmpliiLogInfoIds { liiMxline_InitL1 = 236, liiMxline_Mixcheck_ClickL1 = 237 }
		// Frame captions (string ids).
		public enum mpmpzzididFrame { idFrame_Mx1_PlaybackDevices = 528, idFrame_Mx1_AudioSources = 529,
			idFrame_Mx1_RecordingInputsNTracks = 530, idFrame_Mx1_AudioInput = 531 }
		/// <summary>
		/// These match the values of NoteProps.FRAMEPROPF SHOW and HIDE.
		/// </summary>
		public enum mpmshMsg { SCEN_SHOW = 2, SCEN_HIDE = 64 }			// ShowHide flags
	}
}
