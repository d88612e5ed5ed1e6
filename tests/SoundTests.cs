using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SoundTests
{
	static SoundManager MainCamera()
	{
		Engine.Reset();
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
		SoundManager sound = camera.AddComponent<SoundManager>();
		foreach (var field in typeof(SoundManager).GetFields())
			if (field.FieldType == typeof(AudioClip))
				field.SetValue(sound, new AudioClip { name = field.Name });
		Engine.Frame();
		return sound;
	}

	[Fact]
	public void EffectsAndMusicPlayOnlyWhileSoundIsOn()
	{
		SoundManager sound = MainCamera();
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		foreach (string message in new[] { "onNumberTouchedPlay", "onTouchEndPlay", "onWrongTouchPlay", "mainMenuBackgroundMusicPlay", "mainMenuBackgroundMusicPlay", "backGroundMusicPlay" })
			sound.SendMessage(message);
		sound.setSoundPlay();
		sound.SendMessage("onNumberTouchedPlay");
		sound.SendMessage("backGroundMusicPlay");
		sound.setSoundPlay();
		Assert.Equal("sound numberTouched,sound onTouchEnd,sound onWrongTouch,music stopped,music mainMenuBackgroundMusic,"
			+ "music stopped,music backGroundMusic,music stopped,music stopped,music mainMenuBackgroundMusic,", output.ToString().Replace(Environment.NewLine, ","));
	}

	[Fact]
	public void UnlockedLevelsStartAtOneGrowToTwentyFourAndAreKept()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		SoundManager sound = MainCamera();
		Assert.Equal(1, sound.getUnlockedLevels());
		sound.increaseUnlockedLevels();
		Assert.Equal(2, sound.getUnlockedLevels());
		for (int i = 0; i < 30; i++)
			sound.increaseUnlockedLevels();
		Assert.Equal(24, sound.getUnlockedLevels());
		Assert.Equal(24, MainCamera().getUnlockedLevels());
	}

	[Fact]
	public void LabelFontSizeIs100OnceStarted()
	{
		Engine.Reset();
		GameObject label = new GameObject("LevelNum");
		TextMesh text = label.AddComponent<TextMesh>();
		label.AddComponent<LabelScript>();
		Engine.Frame();
		Assert.Equal(100, text.fontSize);
	}
}
