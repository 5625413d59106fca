/*
 * Nests one enum whose only member, None, has the default value 0.
 */
using System;

namespace AsBase
{
	public static class ComboListBoxState
	{
		// Core.m_iStateComboListBox (Core.PLS_NONE = 0)
		public enum States
		{
			None = 0,
		}
	}
}
