// The start: the engine's part and no more. It builds the scene that the scene file would hold and
// plays a touch script on it, frame by frame.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// The first argument is the path of the touch script, read whole before the first command
	/// runs.
	/// </summary>
	public static void Main(string[] args)
	{
		Build();
		Play(File.ReadAllLines(args[0]));
	}

	public static void Build()
	{
		// Destroys every root object left by an earlier Build and makes PlayerPrefs be read again
		// from their file, so a second Build starts from what was last saved.
		Engine.Reset();
		GameObject main = Make("Main Camera", tag: "MainCamera");
		main.AddComponent<Camera>();
		main.AddComponent<AudioSource>();
		SoundManager sound = main.AddComponent<SoundManager>();
		// Each AudioClip field of SoundManager gets a clip named after the field, so the printed
		// music and sound lines show the field's name.
		foreach (var field in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
			field.SetValue(sound, new AudioClip { name = field.Name });

		GameObject camera = Make("GameCamera");
		camera.AddComponent<Camera>().depth = 1;
		GameManager game = camera.AddComponent<GameManager>();
		game.currentLevel = 1;
		game.lineRender = Make("Line");
		game.lineRender.AddComponent<LineRenderer>();
		game.SparkSpriteAnimator = Make("Spark");
		game.FadeInFadeOutImage = Make("Fade").AddComponent<tk2dSprite>();
		// Both instruction boxes sit at z = -5, nearer than the other boxes at z = 0. While one is
		// active, a tap inside its 20 by 8 area centred on (6, 0) hits it rather than a number
		// under it.
		game.InsructionSprite = Box("Instructions", null, 6, 0, -5, 20, 8);
		game.ManiaInsructionSprite = Box("ManiaInstruction", null, 6, 0, -5, 20, 8);
		game.InsructionSprite.SetActive(false);
		game.ManiaInsructionSprite.SetActive(false);
		game.levelNum = Label("LevelNum");
		game.levelNum2 = Label("LevelNum2");
		// The four buttons form a row at y = 6, at x = 0, 2, 4 and 6 (mode, replay, back, help).
		// Box tags each one with its own name.
		Box("Mode_Button", null, 0, 6, 0, 1, 1);
		game.replayBtn = Box("Replay_Button", null, 2, 6, 0, 1, 1);
		game.backBtn = Box("Back_Button", null, 4, 6, 0, 1, 1);
		Box("Help_Button", null, 6, 6, 0, 1, 1);
		Make("ModeText", Make("BG").transform).AddComponent<tk2dSprite>().SetSprite("Classic");

		UIManager ui = Make("UIManager").AddComponent<UIManager>();
		ui.GameplayType = Make("GameplayType");
		ui.LevelSelection = Make("LevelSelection");
		ui.LevelComplete = Make("LevelComplete");
		ui.LevelSelection.SetActive(false);
		ui.LevelComplete.SetActive(false);
		// The first frame: GameManager stores each level's value, which gives its prefab's children.
		Engine.Frame();
		ui.levels = new GameObject[24];
		for (int i = 1; i <= 24; i++)
			ui.levels[i - 1] = Level(i, PlayerPrefs.GetInt("Level" + i));
	}

	/// <summary>
	/// Children "1" up to the value: the numbers 2 apart in a row from (0, 0), each with its mark,
	/// then blank placeholders; an Obstacle, an Arrow and the board.
	/// </summary>
	static GameObject Level(int i, int value)
	{
		GameObject level = Make("Level" + i, tag: "Scene");
		for (int k = 1; k <= value; k++)
		{
			// Only the first half are numbers. With a value of 10, children "1" to "5" are boxes
			// at x = 0, 2, 4, 6 and 8, and "6" to "10" are empty objects.
			if (k <= value / 2)
				Make("Mark", Box("" + k, level.transform, 2 * (k - 1), 0, 0, 1, 1, "Number" + k).transform, 2 * (k - 1), 0).SetActive(false);
			else
				Make("" + k, level.transform);
		}
		Box("Obstacle", level.transform, 4, -2, 0, 1, 1);
		Box("Arrow", level.transform, 2, 2, 0, 1, 1);
		// The board's 20 by 8 box centred on (6, 0) spans x from -4 to 16 and y from -4 to 4, so a
		// point such as (2, -5) misses it.
		Make("Board", level.transform, 6, 0).AddComponent<BoxCollider2D>().size = new Vector2(20, 8);
		// The prefab stays inactive, so FindWithTag("Scene") and the frame loop see only the
		// active copy made from it.
		level.SetActive(false);
		return level;
	}

	static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0, float z = 0, string tag = "Untagged")
	{
		GameObject o = new GameObject(name);
		o.tag = tag;
		// The position is stored as given, as a world position; the parent only links the child
		// for hierarchy and activity checks.
		o.transform.parent = parent;
		o.transform.position = new Vector3(x, y, z);
		return o;
	}

	static GameObject Box(string name, Transform parent, float x, float y, float z, float width, float height, string tag = null)
	{
		GameObject o = Make(name, parent, x, y, z, tag ?? name);
		o.AddComponent<BoxCollider>().size = new Vector3(width, height, 1);
		return o;
	}

	static GameObject Label(string name)
	{
		GameObject o = Make(name, null, 0, 8);
		o.AddComponent<TextMesh>();
		o.AddComponent<LabelScript>();
		return o;
	}

	/// <summary>
	/// Plays a touch script, one command a line: down X Y, move X Y, up, tap X Y, wait S,
	/// send OBJECT METHOD [INT], show. '#' starts a comment.
	/// </summary>
	public static void Play(params string[] lines)
	{
		foreach (string line in lines)
		{
			// Text after '#' is dropped and runs of spaces give no empty words, so a blank or
			// comment-only line is skipped.
			string[] w = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0)
				continue;
			if (w[0] == "down" || w[0] == "move")
			{
				// down and move each set the pointer and run one frame; only down raises the press
				// flag, which Frame clears at its end.
				Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0);
				Input.buttonDown = w[0] == "down";
				Engine.Frame();
			}
			else if (w[0] == "up")
			{
				// up raises only the release flag; the pointer stays where the last down or move
				// put it.
				Input.buttonUp = true;
				Engine.Frame();
			}
			else if (w[0] == "tap")
				Play("down " + w[1] + " " + w[2], "up");
			else if (w[0] == "wait")
				for (float t = Number(w[1]); t > 0; t -= Time.deltaTime)
					Engine.Frame();
			else if (w[0] == "send")
			{
				// The object's name may hold spaces ("Main Camera"); an INT comes last.
				int value, n = w.Length;
				// For "send Main Camera setSoundPlay" the last word is no number, so the name is
				// "Main Camera" and the method is setSoundPlay. For "send UIManager playLevel 1",
				// n drops to 3, giving the name "UIManager", the method playLevel and the argument
				// 1.
				bool withValue = int.TryParse(w[n - 1], out value);
				if (withValue)
					n--;
				// Find returns only an active object, so the target must be active when the
				// command runs.
				GameObject.Find(string.Join(" ", w, 1, n - 2)).SendMessage(w[n - 1], withValue ? value : null);
			}
			else if (w[0] == "show")
				Console.WriteLine(Show());
			else
				throw new ArgumentException("unknown command: " + line);
		}
	}

	public static string Show()
	{
		GameManager game = GameManager.instance;
		// Only the active copy of a level is both tagged Scene and active, so "none" means no
		// level is in play.
		GameObject level = GameObject.FindWithTag("Scene");
		AudioSource music = Camera.main.GetComponent<AudioSource>();
		return "mode " + GameManager.GAME_MODE
			+ " | level " + (level == null ? "none" : level.name + ", " + Enumerable.Range(0, level.transform.childCount).Count(i => level.transform.GetChild(i).gameObject.activeSelf) + " children visible")
			+ " | line " + game.lineRender.GetComponent<LineRenderer>().points.Count + " points"
			+ " | stars " + game.StarsCount + ", saved " + PlayerPrefs.GetInt("Level" + game.currentLevel + "Stars")
			+ " | unlocked " + Camera.main.GetComponent<SoundManager>().getUnlockedLevels()
			+ " | music " + (music.clip == null ? "none" : music.clip.name) + (music.isPlaying ? " playing" : " stopped")
			+ " | sound " + (Camera.main.GetComponent<SoundManager>().isSoundPlay ? "on" : "off")
			+ " | depth " + game.GetComponent<Camera>().depth
			+ " | mode text " + GameObject.Find("BG").transform.Find("ModeText").GetComponent<tk2dSprite>().spriteName
			+ " | font " + game.levelNum.GetComponent<TextMesh>().fontSize
			+ " | active: " + string.Join(", ", Engine.objects.Where(o => o.transform.parent == null && o.activeSelf).Select(o => o.name));
	}

	static float Number(string s)
	{
		// The invariant culture makes "0.5" parse the same on every locale.
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
