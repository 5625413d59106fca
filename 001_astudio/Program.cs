using System;

namespace astudio
{
	/// <summary>
	/// The process entry: hands over to boot, the program's own startup.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main()
		{
			new boot().ToString();
		}
	}
}
