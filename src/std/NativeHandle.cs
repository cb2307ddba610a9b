/*
 * A native value type; Copy forwards the pointer-to-pointer copy to Module1 instead of copying the
 * struct's bytes.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	internal struct NativeHandle
	{
		[SpecialName]
		public static unsafe void Copy(NativeHandle* destination, NativeHandle* source)
		{
			RemoveRemovableD2.Module1.CopyNativeHandle(destination, source);
		}
	}
}
