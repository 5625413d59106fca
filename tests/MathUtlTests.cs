/*
 * Checks that Log2 returns a signed bit length and that CountBits gives zero for negative input.
 */
using Xunit;
using astudio;

public class MathUtlTests
{
	[Fact]
	public void Log2IsBitLengthSignedAndCountBitsSkipsNegatives()
	{
		Assert.Equal(3, MathUtl.Log2(5));
		Assert.Equal(-3, MathUtl.Log2(-5));
		Assert.Equal(0, MathUtl.Log2(0));
		// 0x15 is binary 10101: three set bits.
		Assert.Equal(3, MathUtl.CountBits(0x15));
		Assert.Equal(0, MathUtl.CountBits(-1));
	}
}
