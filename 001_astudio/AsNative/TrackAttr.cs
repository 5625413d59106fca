/*
 * Track attribute keys; FILE_PATH is 5, held as a boxed object.
 */
using System;

namespace AsNative
{
	public static class TrackAttr
	{
		public static readonly object FILE_PATH = 5;
	}
}
