using System;

namespace AsBase
{
	// Page ids (Notes = the compose page) and window ids (PageMgr.FormOf)
	public enum Pg
	{
		Notes = 1,
		Loop = 10,
		Roll = 11,
		TrackNotes = 12,
		Wave = 14,
	}
}
