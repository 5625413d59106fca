/*
 * TrackLabel is the single bit 10, value 1024, of that mask.
 */
using System;

namespace AsBase
{
	// Core.m_maskShowFields bits
	public enum ShowFieldsKind
	{
		TrackLabel = 1024,
	}
}
