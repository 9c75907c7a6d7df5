using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void A_new_save_boots_on_floor_one_and_continues_where_it_was_left()
	{
		Assert.Equal("1", Shown("text_floor"));
		Get<DataManager>().AddFloor(4);
		Run("quit");
		Boot(Save);
		Assert.Equal("1", Shown("text_floor"));
	}
}
