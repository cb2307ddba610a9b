using System;
using System.Windows.Forms;

namespace RemoveRemovableD2
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.Run(new FormMain());
		}
	}
}
