/*
 * Checks numUnitAlphabet's decimal-string arithmetic and its letter display. Sums carry into an
 * extra limb, differences borrow and stop at zero, and products scale only the leading three
 * digits. Every three digits add a letter unit, and high units take two letters.
 */
using Xunit;

public class NumUnitAlphabetTests
{
	static string Num(numUnitAlphabet n) { return n.getNumToString(); }

	[Fact]
	public void PlusCarriesIntoANewLimb()
	{
		// 18 nines plus 1 give 19 digits, so the result needs one more limb than either operand.
		numUnitAlphabet sum = new numUnitAlphabet("999999999999999999") + new numUnitAlphabet("1");
		Assert.Equal("1000000000000000000", Num(sum));
	}

	[Fact]
	public void MinusBorrowsAcrossLimbs()
	{
		numUnitAlphabet diff = new numUnitAlphabet("1000000000000000000") - new numUnitAlphabet("1");
		Assert.Equal("999999999999999999", Num(diff));
	}

	[Fact]
	public void MinusBelowZeroGivesZero()
	{
		numUnitAlphabet diff = new numUnitAlphabet("5") - new numUnitAlphabet("7");
		// 5 - 7 does not go negative; it gives zero.
		Assert.True(diff.IsZero());
		Assert.Equal("0", Num(diff));
	}

	[Fact]
	public void MultiplyScalesOnlyTheTopThreeDigits()
	{
		// The leading 123 times 1.5 is 184.5, kept as 184, and the trailing 456 is unchanged,
		// giving 184456.
		Assert.Equal("184456", Num(new numUnitAlphabet("123456") * 1.5f));
		Assert.Equal("0", Num(new numUnitAlphabet("123456") * 0f));
		// The same holds with a numUnitAlphabet factor: 123 * 2 = 246, followed by 456.
		Assert.Equal("246456", Num(new numUnitAlphabet("123456") * new numUnitAlphabet("2")));
		Assert.Equal("0", Num(new numUnitAlphabet("123456") * new numUnitAlphabet("0")));
	}

	[Theory]
	[InlineData("999", "999.0")]
	[InlineData("1000", "1.0A")]
	public void LetterUnitsEveryThreeDigits(string num, string shown)
	{
		Assert.Equal(shown, new numUnitAlphabet(num).getAlphabetStr());
	}

	[Fact]
	public void PastTwentySevenUnitsTwoLetters()
	{
		// 85 digits: unit 28, shown with two letters; 82 digits: unit 27, the first with two.
		Assert.Equal("1.0BB", new numUnitAlphabet("1" + new string('0', 84)).getAlphabetStr());
		// 84 zeros make 28 groups of three, shown as BB. 81 zeros make 27 groups, shown as BA.
		Assert.Equal("1.0BA", new numUnitAlphabet("1" + new string('0', 81)).getAlphabetStr());
	}

	[Fact]
	public void ANumberOnceAddedToALargerOneStillSubtracts()
	{
		// The sum pads a's limbs with a zero; 7 - a still counts a's value only.
		numUnitAlphabet a = new numUnitAlphabet("5");
		numUnitAlphabet sum = a + new numUnitAlphabet("2000000000000000000");
		Assert.Equal("2000000000000000005", Num(sum));
		Assert.Equal("2", Num(new numUnitAlphabet("7") - a));
		// 3 - a stops at zero, so a still counts as 5.
		Assert.True((new numUnitAlphabet("3") - a).IsZero());
	}
}
