/*
 * Checks enemy behaviour in battles. Turn advances the game without a swap, and bullets are made
 * by laying and tapping a row of matching tiles in an enemy's column. Each advance moves an enemy
 * 64 units down in y.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The enemy (issue 3): its advance, the wall it attacks, bullets, freezing, breaking through.</summary>
public class EnemyTests : Play
{
	[Fact]
	public void AnAdvanceStopsAtTheWallAndDamagesIt()
	{
		Battle(1);
		EnemyController enemy = Enemies.First(e => e.Column == 2);
		WallController wall = WallGenerator.sInstance.GetWall(2);
		// An advancing enemy stops 64 above the wall point of its column.
		float wallLine = WallGenerator.sInstance.WallPoints[2].transform.position.y + 64;
		// Seven turns bring the column 2 enemy to the wall line, where it hits once for its
		// Strength.
		for (int i = 0; i < 7; i++) Turn();
		Assert.Equal(wallLine, enemy.transform.position.y);
		Assert.Equal(wall.MaxHP - enemy.Strength, wall.CurrentHP);
		// Further turns leave it in place, and each takes another Strength from the wall.
		Turn();
		Assert.Equal(wallLine, enemy.transform.position.y);
		Assert.Equal(wall.MaxHP - 2 * enemy.Strength, wall.CurrentHP);
	}

	[Fact]
	public void AMageCastsAMagicBulletAtTheWallItAttacks()
	{
		// Stage 11 needs the ten stages before it starred. Its mage casts on the seventh turn, not
		// before.
		Battle(11, "StageStar", Stars(10));
		for (int i = 0; i < 6; i++) Turn();
		Assert.DoesNotContain(Engine.Objects, go => go.GetComponent<MagicBullet>() != null);
		Turn();
		Assert.Contains(Engine.Objects, go => go.GetComponent<MagicBullet>() != null);
		// Lets the bullet run. Do fails the test on any script exception reported meanwhile.
		Do("wait 0.1");
	}

	[Fact]
	public void ABulletKillsAnEnemyAndTheGeneratorCountsItsExpAndWaru()
	{
		Battle(1);
		Turn();
		EnemyController enemy = Enemies.First(e => e.Column == 4);
		int exp = enemy.Exp, waru = enemy.Waru;
		// Lays a column of three 0s in column 4; tapping cell 4 fires it at the column 4 enemy.
		Lay("....0..", "....0..", "....0..", ".......", ".......");
		Do("tile 4", "wait 2");
		// A destroyed enemy compares equal to null, and its Exp and Waru end up in StageExp and
		// StageWaru.
		Assert.True(enemy == null);
		Assert.DoesNotContain(enemy, Enemies);
		Assert.Equal(exp, Player.StageExp);
		Assert.Equal(waru, Player.StageWaru);
	}

	[Fact]
	public void AHealerHealsHurtEnemiesOnItsTurnInsteadOfWalking()
	{
		Battle(1);
		EnemyController healer = Enemies[0], hurt = Enemies[1];
		float y = healer.transform.position.y, full = hurt.HP;
		// With HealCount 1 and HealStrength equal to full HP, one heal brings the half-HP enemy
		// back to full.
		healer.HealCount = 1;
		healer.HealStrength = full;
		hurt.HP = full / 2;
		Turn();
		Assert.Equal(full, hurt.HP);
		Assert.Equal(y, healer.transform.position.y);
		Assert.Contains(Engine.Objects, go => go.GetComponent<MagicHeal>() != null);
		// Once the heal effect has had time, the healer walks again on the next turn.
		Do("wait 3");
		Turn();
		Assert.Equal(y - 64, healer.transform.position.y);
	}

	[Fact]
	public void AFrozenEnemySkipsItsAdvance()
	{
		Battle(6, "StageStar", Stars(5));
		Turn();
		EnemyController frozen = Enemies.First(e => e.Column == 4), free = Enemies.First(e => e.Column == 6);
		// Three 0s at cells 3-5. The hit leaves the column 4 enemy alive with 1 or 2 HP and an
		// IceSprite child.
		Lay("...000.", ".......", ".......", ".......", ".......");
		Do("tile 3", "wait 1");
		Assert.InRange(frozen.HP, 1, 2);
		Assert.Equal(1, Children(frozen.gameObject, "IceSprite"));
		float y = frozen.transform.position.y, freeY = free.transform.position.y;
		// While frozen it skips this advance, but the column 6 enemy moves 64. The ice is gone a
		// moment later, and the next turn it moves again.
		Turn();
		Assert.Equal(y, frozen.transform.position.y);
		Assert.Equal(freeY - 64, free.transform.position.y);
		Do("wait 0.1");
		Assert.Equal(0, Children(frozen.gameObject, "IceSprite"));
		Turn();
		Assert.Equal(y - 64, frozen.transform.position.y);
	}

	[Fact]
	public void APoisonedEnemyLosesHPOnEachAdvance()
	{
		Battle(6, "StageStar", Stars(5));
		Turn();
		EnemyController poisoned = Enemies.First(e => e.Column == 4);
		// Three 4s at cells 3-5 poison the column 4 enemy, marked by a PoisonParticle child. Each
		// later turn takes some of its HP.
		Lay("...444.", ".......", ".......", ".......", ".......");
		Do("tile 3", "wait 1");
		Assert.Equal(1, Children(poisoned.gameObject, "PoisonParticle"));
		float hp = poisoned.HP;
		Turn();
		Assert.True(poisoned.HP < hp);
		hp = poisoned.HP;
		Turn();
		Assert.True(poisoned.HP < hp);
	}

	[Fact]
	public void AnEnemyPastABrokenWallEndsTheStageOnce()
	{
		Battle(1);
		WallController wall = WallGenerator.sInstance.GetWall(2);
		// Damage equal to MaxHP breaks wall 2.
		wall.Damage(wall.MaxHP);
		Do("wait 1");
		Assert.True(wall.IsBroken);
		// Seven turns do not yet lose the stage. Three more end it, and the lose page is tracked
		// exactly once.
		for (int i = 0; i < 7; i++) Turn();
		Assert.DoesNotContain("trackPageView /Lose/0", Android.Device.Calls);
		for (int i = 0; i < 3; i++) Turn();
		Assert.Single(Android.Device.Calls, "trackPageView /Lose/0");
		Assert.NotNull(Find("GUIFace/GameOver"));
	}
}
