// Job 1: boot and continue a save.
using Xunit;

public class BootTests : GameTest
{
	[Fact]
	public void Floor_gold_and_enemy_hp_won_by_play_are_there_after_quit_and_reboot()
	{
		Run("set EnemyManager.hp 1");
		Run("call PlayManager.OnTap");
		// The 6 s wait lets the kill's coins reach gold; the second tap then hurts the floor 2
		// enemy, so its hp is below a fresh 40.
		Run("wait 6");
		Run("call PlayManager.OnTap");
		string floor = Shown("text_floor"), gold = Shown("text_gold", "Canvas"), hp = Shown("text_enemy_hp");
		Assert.Equal("2", floor);
		Assert.NotEqual("0", gold);
		Assert.NotEqual("40", hp);

		Run("quit");
		Boot(Save);
		Assert.Equal(floor, Shown("text_floor"));
		Assert.Equal(gold, Shown("text_gold", "Canvas"));
		Assert.Equal(hp, Shown("text_enemy_hp"));
	}
}
