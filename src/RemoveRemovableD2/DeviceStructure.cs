using System;
using System.Runtime.InteropServices;

namespace RemoveRemovableD2
{
	/// <summary>
	/// One removable drive as Module1 lists it: 52 bytes, the drive letter and its volume label
	/// (NUL-terminated, 24 characters at most).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size=52)]
	public unsafe struct DeviceStructure
	{
		public  Char Letter;
		public  fixed Char Label[25];
	}
}
