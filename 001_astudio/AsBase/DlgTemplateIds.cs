using System;

namespace AsBase
{
	// DlgMsg flags: 8 makes the text editable
	public enum DlgTemplateIds
	{
		DlgMsgOneText = 8,
	}
}
