/*
 * Runs the game's jobs as xUnit tests against the example's scene. Each test's constructor empties
 * PlayerPrefs and their file, sets Classic mode and rebuilds the scene. The test then plays touch
 * scripts through Run and checks the level's copy, its line, the stars, PlayerPrefs and the
 * printed music and sound lines. The tests run one at a time because they share the engine's
 * static objects, time, input, mode and PlayerPrefs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of ../shared/JOBS.md, each on a fresh start of the example's scene.
/// </summary>
public class JobTests
{
	/// <summary>
	/// Four strokes join numbers 1 to 5 of level 1 at x = 0, 2, 4, 6 and 8; each is pressed on one
	/// number and released on the next.
	/// </summary>
	static readonly string[] Finish = { "down 0 0", "move 2 0", "up", "down 2 0", "move 4 0", "up", "down 4 0", "move 6 0", "up", "down 6 0", "move 8 0", "up" };

	public JobTests()
	{
		// Save writes the emptied values to the file, which Build's Engine.Reset makes PlayerPrefs
		// read again.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		// The mode is static and would otherwise carry over from an earlier test.
		GameManager.GAME_MODE = GameManager.GameMode.CLASSIC;
		Scene.Build();
	}

	static string Run(params string[] script)
	{
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		Scene.Play(script);
		// Each printed line ends in a comma, so "music stopped,music backGroundMusic," is two
		// lines.
		return output.ToString().Replace(Environment.NewLine, ",");
	}

	static Transform Level()
	{
		return GameObject.FindWithTag("Scene").transform;
	}

	static int LinePoints()
	{
		return GameManager.instance.lineRender.GetComponent<LineRenderer>().points.Count;
	}

	static SoundManager Sound()
	{
		return Camera.main.GetComponent<SoundManager>();
	}

	[Fact]
	public void J1_ClassicLevelIsPlayedToTheEnd()
	{
		// Only the first stroke, from number 1 to number 2, is played here. It lights the mark of
		// 2 and leaves a two-point line.
		Assert.Equal("music stopped,music backGroundMusic,sound numberTouched,sound numberTouched,", Run(new[] { "send UIManager playLevel 1" }.Concat(Finish.Take(3)).ToArray()));
		Assert.Equal("Level1(Clone)", Level().gameObject.name);
		Assert.True(Level().Find("2").GetChild(0).gameObject.activeSelf);
		Assert.False(Level().Find("3").GetChild(0).gameObject.activeSelf);
		Assert.Equal(2, LinePoints());
		Run(Finish.Skip(3).ToArray());
		// After the last stroke the level's copy is gone, 3 stars are saved and level 2 is
		// unlocked.
		Assert.Null(GameObject.FindWithTag("Scene"));
		Assert.Equal(3, PlayerPrefs.GetInt("Level1Stars"));
		Assert.NotNull(GameObject.Find("LevelComplete"));
		Assert.Equal(2, Sound().getUnlockedLevels());
	}

	[Fact]
	public void J2_EachMistakeCancelsTheStroke()
	{
		// From here each mistake starts on number 2, where the finished first stroke ended.
		Run("send UIManager playLevel 1", "down 0 0", "move 2 0", "up");
		string[][] mistakes = {
			new[] { "down 2 0", "move 3 0", "up", "sound onTouchEnd" },
			new[] { "down 2 0", "move 2 -5", "sound onWrongTouch" },
			new[] { "down 2 0", "move 4 -2", "sound onWrongTouch" },
			new[] { "down 2 0", "move 2 1", "move 3 1", "move 3 0", "move 1 0.5", "sound onWrongTouch" },
			new[] { "down 2 0", "move 1 2", "move 2 2", "sound onWrongTouch" },
			new[] { "down 2 0.4", "move 1 1", "move 1 -1", "sound onWrongTouch" },
			new[] { "down 2 0.4", "move 5 0.4", "move 4.2 -1", "move 4 0.45", "sound onWrongTouch" },
		};
		foreach (string[] mistake in mistakes)
		{
			// The last entry of each mistake is the expected sound line; the rest is the script.
			Assert.EndsWith(mistake.Last() + ",", Run(mistake.SkipLast(1).ToArray()));
			Assert.Equal(2, LinePoints());
			// After the mistake the stroke stays cancelled, so reaching number 3 and releasing
			// adds no points.
			Run("move 4 0", "up");
			Assert.Equal(2, LinePoints());
		}
		// Six of the seven mistakes end in onWrongTouch, and six spark copies are expected.
		Assert.Equal(6, Engine.objects.Count(o => o.name == "Spark(Clone)"));
		Run(Finish.Skip(3).ToArray());
		// Seven mistakes leave the finished level with one star.
		Assert.Equal(1, GameManager.instance.StarsCount);
	}

	[Fact]
	public void J3_StarsFollowTheMistakesAndTheSavedBestStays()
	{
		// Each round lists mistakes, stars and saved stars. Six mistakes give 1 star, four give 2
		// and three give 3, and the last round's 1 star leaves the saved 3.
		foreach (int[] round in new[] { new[] { 6, 1, 1 }, new[] { 4, 2, 2 }, new[] { 3, 3, 3 }, new[] { 6, 1, 3 } })
		{
			Run("send UIManager playLevel 1");
			// A press and release on number 1 with no move counts here as one mistake.
			for (int i = 0; i < round[0]; i++)
				Run("down 0 0", "up");
			Run(Finish);
			Assert.Equal(round[1], GameManager.instance.StarsCount);
			Assert.Equal(round[2], PlayerPrefs.GetInt("Level1Stars"));
		}
	}

	[Fact]
	public void J4_ManiaShowsNumbersOneByOneAfterATimedInstruction()
	{
		Run("send GameCamera TellThisGameIsMania", "send UIManager playLevel 1");
		Assert.True(Level().Find("2").gameObject.activeSelf);
		Assert.False(Level().Find("3").gameObject.activeSelf);
		Assert.False(Level().Find("10").gameObject.activeSelf);
		// After the tap, 4.5 seconds print nothing and the instruction is still shown; by 5
		// seconds it is gone.
		Assert.Equal("", Run("tap 0 0", "wait 4.5"));
		Assert.True(GameManager.instance.ManiaInsructionSprite.activeSelf);
		Run("wait 0.5");
		Assert.False(GameManager.instance.ManiaInsructionSprite.activeSelf);
		Run("down 0 0", "move 2 0", "up");
		Assert.True(Level().Find("3").gameObject.activeSelf);
		Assert.False(Level().Find("4").gameObject.activeSelf);
	}

	[Fact]
	public void J5_ModeButtonFlipsTheModeAndReplaysTheLevel()
	{
		// (0, 6) is the mode button; the level restarts in Mania with its line and marks cleared.
		Run("send UIManager playLevel 1", "down 0 0", "move 2 0", "up", "tap 0 6");
		Assert.Equal(GameManager.GameMode.MANIA, GameManager.GAME_MODE);
		Assert.Equal("Mania", GameObject.Find("ModeText").GetComponent<tk2dSprite>().spriteName);
		Assert.False(Level().Find("2").GetChild(0).gameObject.activeSelf);
		Assert.False(Level().Find("3").gameObject.activeSelf);
		Assert.Equal(0, LinePoints());
		Run("tap 0 6");
		Assert.Equal(GameManager.GameMode.CLASSIC, GameManager.GAME_MODE);
		Assert.Equal("Classic", GameObject.Find("ModeText").GetComponent<tk2dSprite>().spriteName);
		Assert.True(Level().Find("3").gameObject.activeSelf);
	}

	[Fact]
	public void J6_ReplayButtonOpensTheLevelFresh()
	{
		Run("send UIManager playLevel 1");
		for (int i = 0; i < 4; i++)
			Run("down 0 0", "up");
		// (2, 6) is Replay. The four mistakes are forgotten, so Finish earns 3 stars rather than
		// the 2 that four mistakes give in J3.
		Run("down 0 0", "move 2 0", "up", "tap 2 6");
		Assert.Equal(0, LinePoints());
		Assert.False(Level().Find("2").GetChild(0).gameObject.activeSelf);
		Run(Finish);
		Assert.Equal(3, GameManager.instance.StarsCount);
	}

	[Fact]
	public void J7_BackButtonLeavesForTheMenuOfTheMode()
	{
		Run("send UIManager playLevel 1");
		// (4, 6) is Back; in Classic it goes to level selection with the menu music.
		Assert.EndsWith("music mainMenuBackgroundMusic,", Run("tap 4 6"));
		Assert.Null(GameObject.FindWithTag("Scene"));
		Assert.NotNull(GameObject.Find("LevelSelection"));
		// After replayGame2, Back goes to the gameplay type menu instead, and the game camera's
		// depth ends at 0.
		Run("send GameCamera replayGame2", "tap 4 6");
		Assert.Null(GameObject.FindWithTag("Scene"));
		Assert.NotNull(GameObject.Find("GameplayType"));
		Assert.Null(GameObject.Find("LevelSelection"));
		Assert.Equal(0, GameManager.instance.GetComponent<Camera>().depth);
	}

	[Fact]
	public void J8_InstructionsHideTheButtonsUntilTapped()
	{
		GameManager game = GameManager.instance;
		// (6, 6) is Help; the later tap at (6, 0) hits the instruction box, which lies in front.
		Run("send UIManager playLevel 1", "tap 6 6");
		Assert.True(game.InsructionSprite.activeSelf);
		Assert.All(new[] { game.levelNum, game.levelNum2, game.replayBtn, game.backBtn }, o => Assert.False(o.activeSelf));
		Run("tap 6 0");
		Assert.False(game.InsructionSprite.activeSelf);
		Assert.All(new[] { game.levelNum, game.levelNum2, game.replayBtn, game.backBtn }, o => Assert.True(o.activeSelf));
		Run("send GameCamera replayGame2", "wait 5", "tap 6 6", "tap 6 0");
		Assert.False(game.InsructionSprite.activeSelf);
		Assert.All(new[] { game.replayBtn, game.backBtn }, o => Assert.True(o.activeSelf));
		Assert.All(new[] { game.levelNum, game.levelNum2 }, o => Assert.False(o.activeSelf));
	}

	[Fact]
	public void J9_EffectsAndMusicPlayOnlyWhileSoundIsOn()
	{
		// Only one sound numberTouched line appears, so the effect sent after the first
		// setSoundPlay prints nothing.
		Assert.Equal("sound numberTouched,sound onTouchEnd,sound onWrongTouch,music stopped,music backGroundMusic,music stopped,music stopped,music mainMenuBackgroundMusic,",
			Run("send Main Camera onNumberTouchedPlay", "send Main Camera onTouchEndPlay", "send Main Camera onWrongTouchPlay", "send Main Camera mainMenuBackgroundMusicPlay",
				"send Main Camera backGroundMusicPlay", "send Main Camera backGroundMusicPlay", "send Main Camera setSoundPlay",
				"send Main Camera onNumberTouchedPlay", "send Main Camera backGroundMusicPlay", "send Main Camera setSoundPlay"));
	}

	[Fact]
	public void J10_LevelsUnlockOneByOneAndAreKept()
	{
		Assert.Equal(1, Sound().getUnlockedLevels());
		Run("send UIManager playLevel 2");
		// Level 2 is still locked, so playLevel opens nothing.
		Assert.Null(GameObject.FindWithTag("Scene"));
		// Finishing level 1 twice unlocks only level 2, since the second finish is no longer of
		// the highest unlocked level.
		Run(new[] { "send UIManager playLevel 1" }.Concat(Finish).Concat(new[] { "send UIManager playLevel 1" }).Concat(Finish).ToArray());
		Assert.Equal(2, Sound().getUnlockedLevels());
		for (int i = 0; i < 30; i++)
			Sound().increaseUnlockedLevels();
		// The count stops at 24, the number of levels.
		Assert.Equal(24, Sound().getUnlockedLevels());
		// Build drops the scene and has PlayerPrefs read again from their file, and the count is
		// still 24.
		Scene.Build();
		Assert.Equal(24, Sound().getUnlockedLevels());
		Run("send UIManager playLevel 24");
		Assert.Equal("Level24(Clone)", Level().gameObject.name);
	}

	[Fact]
	public void J11_LabelFontSizeIs100OnceStarted()
	{
		// This is read right after the constructor, whose Build has run a single frame.
		Assert.Equal(100, GameManager.instance.levelNum.GetComponent<TextMesh>().fontSize);
	}
}
