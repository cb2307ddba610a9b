/*
 * A native value type; Assign forwards the pointer-to-pointer assignment to Module1 instead of
 * copying the struct's bytes.
 */
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

namespace std
{
	[NativeCppClass]
	[MiscellaneousBits(64)]
	[DebugInfoInPDB]
	internal struct NativeSlot
	{
		[SpecialName]
		public static unsafe void Assign(NativeSlot* destination, NativeSlot* source)
		{
			RemoveRemovableD2.Module1.AssignNativeSlot(destination, source);
		}
	}
}
