using System;
using Xunit;

// The card texts' formulas ("{3 4 + 2 *}" in MasterCard) and the CSV tables the game reads.
public class CoreTests
{
	[Fact]
	public void rpnMathEvaluatesInOperandOrder()
	{
		RpnMath rpn = new RpnMath();
		// Operands pop in order, so 7 2 - gives 5, max with 3 keeps 5, and 5 times 10 is 50.
		rpn.set("7 2 - 3 max 10 *");
		Assert.Equal(50, rpn.calc());
	}

	[Fact]
	public void rpnRejectsShortStackAndLeftovers()
	{
		Rpn rpn = new Rpn();
		// Too few operands, two values left over, and an unknown token must each throw.
		rpn.set("1 +");
		Assert.Throws<Exception>(() => rpn.calc());
		rpn.set("1 2");
		Assert.Throws<Exception>(() => rpn.calc());
		rpn.set("1 x +");
		Assert.Throws<Exception>(() => rpn.calc());
	}

	[Fact]
	public void csvRoundTripKeepsGridAndPadsShortRows()
	{
		// The first index is the column, the second the row. The blank line is skipped, and the
		// short slime row is padded with an empty cell.
		string[,] grid = (string[,])CSV.deserialize("\"id\",\"name\",\"hp\"\r\n\"1\",\"slime\"\r\n\r\n\"2\",\"bat\",\"7\"\n");
		Assert.Equal(3, grid.GetLength(0));
		Assert.Equal(3, grid.GetLength(1));
		Assert.Equal("slime", grid[1, 1]);
		Assert.Equal(string.Empty, grid[2, 1]);
		Assert.Equal("7", grid[2, 2]);
		string text = CSV.serialize(grid);
		// Every cell comes back quoted and every row ends in a bare newline.
		Assert.Equal("\"id\",\"name\",\"hp\"\n\"1\",\"slime\",\"\"\n\"2\",\"bat\",\"7\"\n", text);
		Assert.Equal(grid, (string[,])CSV.deserialize(text));
	}
}
