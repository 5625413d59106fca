using System;

namespace IAddins2
{
	// Second version of the host contract; AddinMgr hands the Studio to add-ins as IAddins.IStudio.
	public interface IStudio2 : IAddins.IStudio
	{
	}
}
