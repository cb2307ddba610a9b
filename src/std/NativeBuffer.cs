/*
 * A 28-byte sequential value type for a native object. Assign and Release forward to Module1, so
 * copying and freeing happen natively, not by struct copy.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	[UnsafeValueType]
	[StructLayout(LayoutKind.Sequential, Size=28)]
	public struct NativeBuffer
	{
		[SpecialName]
		public static unsafe void Assign(NativeBuffer* destination, NativeBuffer* source)
		{
			RemoveRemovableD2.Module1.AssignNativeBuffer(destination, source);
		}
		
		[SpecialName]
		public static unsafe void Release(NativeBuffer* target)
		{
			RemoveRemovableD2.Module1.ReleaseNativeBuffer(target);
		}
	}
}
