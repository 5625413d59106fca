using System;

namespace AsBase
{
	// Track attributes (TrkUtil.GetTrackAttr1: 0 is the name)
	public enum TRKATTR
	{
		AS1_NAME = 0,
	}
}
