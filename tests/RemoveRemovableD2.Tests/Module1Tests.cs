using RemoveRemovableD2;
using Xunit;

namespace RemoveRemovableD2.Tests
{
	public unsafe class Module1Tests
	{
		[Fact]
		public void AssignGivesTheDestinationItsOwnCopyAndReleaseEmptiesIt()
		{
			std.NativeBuffer* source=Module1.NewNativeBuffer( "USB-DATA\n" );
			std.NativeBuffer* destination=Module1.NewNativeBuffer( "OLD" );
			std.NativeBuffer.Assign( destination, source );
			Module1.DeleteNativeBuffer( source, 3U );
			Assert.Equal( "USB-DATA\n", Module1.ReadNativeBuffer( destination ));
			std.NativeBuffer.Release( destination );
			Assert.Equal( "", Module1.ReadNativeBuffer( destination ));
			Module1.DeleteNativeBuffer( destination, 3U );
		}
	}
}
