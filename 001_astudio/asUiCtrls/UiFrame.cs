using System;

namespace asUiCtrls
{
	// The two-colour frame; it is the program's own UiFrame1, whose defaults SetDefaultColors sets.
	public class UiFrame : astudio.UiFrame1
	{
	}
}
