using CsvHandler;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CsvTests
{
	[Fact]
	public void ReaderSplitsCellsUnquotesAndStopsAtTheFirstBlankLine()
	{
		CsvAssetReader reader = new CsvAssetReader("Key,Value\n\"a, b\",\"say \"\"hi\"\"\"\nx,y,\n\nafter,blank\n");
		CsvRow row = new CsvRow();

		Assert.True(reader.ReadRow(row));
		Assert.True(reader.ReadRow(row));
		Assert.Equal(new object[] { "a, b", "say \"hi\"" }, row.ToArray());
		Assert.True(reader.ReadRow(row));
		// An empty last cell is dropped.
		Assert.Equal(new object[] { "x", "y" }, row.ToArray());
		Assert.False(reader.ReadRow(row));
	}
}
