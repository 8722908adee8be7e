/*** The start: does Unity's part for the game's scripts. It loads the level, runs the frame loop and turns typed lines
 *   into the joystick and the buttons; `battles` as the argument chooses the battle game type, as the menu would. ***/
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// Uses the invariant culture, so "0.5" parses the same under any locale. A word that isn't a
	/// number throws FormatException, which the loop reports as not a command.
	/// </summary>
	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	public static void Main(string[] args)
	{
		if (args.Contains("battles"))
			Controller.SetGameType(Constants.GameType.kGameTypeBattles);
		GameController game = Scenes.BuildLevel();
		Scenes.PlayIntro(game);
		Show(game);

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				continue;
			Console.WriteLine("> " + line);
			try
			{
				switch (words[0])
				{
				// wait 2 runs Math.Round(2 / 0.02) = 100 frames, and the frame after the switch
				// makes 101.
				case "wait": Engine.Run(Number(words[1])); break;
				case "move":
					Vector2 joystick = new Vector2(Number(words[1]), Number(words[2]));
					// A joystick longer than 0.5 runs and anything else walks: move 0.3 0.3 has
					// length about 0.42 and walks, while move 1 0 runs.
					game.player.Move(joystick, joystick.magnitude > 0.5f ? Constants.PlayerState.kPlayerRunning : Constants.PlayerState.kPlayerWalking);
					break;
				case "stop": game.player.Move(Vector2.zero, Constants.PlayerState.kPlayerIdle); break;
				case "attack": game.player.Attack(); break;
				case "help": Console.WriteLine(game.player.CallFamilyMembers()); break;
				// Members are given 1-based, so back 1 sends familyMembers[0] home. back 0 or back
				// 5 throws IndexOutOfRangeException and is reported as not a command.
				case "back": game.player.familyMembers[(int)Number(words[1]) - 1].ReturnBack(); break;
				case "reset": KTPlayerPrefs.Reset(); break;
				// These three commands and unknown ones continue rather than break, so the main
				// loop runs no frame and prints no state for them.
				case "map": ShowMap(); continue;
				case "live": ShowLive(); continue;
				case "timer": RunTimer(Number(words[1])); continue;
				default: Console.WriteLine("not a command: " + line); continue;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				// A missing argument, as in a bare wait, throws IndexOutOfRangeException from
				// words[1]. Other exceptions are not caught here and end the program.
				Console.WriteLine("not a command: " + line);
				continue;
			}
			Engine.Frame();
			Show(game);
		}
	}

	/*** what a player would see ***/
	static void Show(GameController game)
	{
		KTPlayer player = game.player;
		Console.WriteLine("player at {0}, {1}, health {2}", player.transform.position, player.State, game.playerHealth);
		foreach (FamilyMember member in player.familyMembers.Where(m => m.CanHelp))
			Console.WriteLine("  family member {0} at {1}{2}", member.familyNumber, member.transform.position, member.IsHelping ? ", helping" : "");
		foreach (Enemy enemy in Enemies().Where(e => e.gameObject.activeInHierarchy))
			Console.WriteLine("  {0} {1} {2}, health {3}, {4:F1} away", enemy.name, enemy.Type, enemy.State, enemy.energyBar.valueCurrent, Vector3.Distance(enemy.transform.position, player.transform.position));
		// Kills are summed over the keys Kills0 to Kills8, one per enemy generator slot, and
		// unlocked members are checked for numbers 1 to 4.
		Console.WriteLine("earned {0} this level; saved currency {1}, kills {2}, family unlocked: {3}", game.LevelEarnings, KTPlayerPrefs.GetInt("Currency"),
			Enumerable.Range(0, 9).Sum(i => KTPlayerPrefs.GetInt("Kills" + i)), string.Join(" ", Enumerable.Range(1, 4).Where(Controller.IsFamilyMemberUnlocked)));
	}

	static Enemy[] Enemies()
	{
		// Only direct children that carry an Enemy are kept, so the battle place's triggers drop
		// out at the null filter.
		return GameObject.Find("EnemyPool").transform.Cast<Transform>().Concat(GameObject.Find("BattlePlace").transform.Cast<Transform>())
			.Select(t => t.GetComponent<Enemy>()).Where(e => e != null).ToArray();
	}

	/*** the other scenes, loaded beside the level and unloaded after ***/
	static void ShowMap()
	{
		LevelButton[] buttons = Scenes.BuildMap();
		buttons[0].Init(1, true, 3);
		buttons[1].Init(2, true, 1);
		buttons[2].Init(3, false, 0);
		foreach (LevelButton button in buttons)
		{
			Console.WriteLine("level {0}{1}: {2}", button.numberLabel.text, button.lockSprite.gameObject.activeSelf ? " locked" : "",
				string.Join(" ", button.starSprites.Where(s => s.gameObject.activeSelf).Select(s => s.spriteName)));
			UnityEngine.Object.Destroy(button.gameObject);
		}
	}

	static void ShowLive()
	{
		LiveSceneHandler handler = Scenes.BuildLive();
		// One frame lets the handler's Start run before the active combination is looked up. If
		// none is active, First throws InvalidOperationException, which the main loop's filter
		// does not catch.
		Engine.Frame();
		Console.WriteLine("live scene shows " + handler.liveCombinations.First(c => c.activeSelf).name);
		UnityEngine.Object.Destroy(handler.gameObject);
	}

	static void RunTimer(float seconds)
	{
		KTSlider slider = new GameObject("Timer").AddComponent<KTSlider>();
		UISlider bar = slider.gameObject.AddComponent<UISlider>();
		float start = Time.time;
		slider.SliderEmpty += () => Console.WriteLine("timer empty after {0:F2} s", Time.time - start);
		slider.Init(seconds);
		// frame == 1 makes the loop run at least once, whatever the bar shows before its first
		// update. A line is printed every 50 frames, which is one simulated second.
		for (int frame = 1; bar.value > 0 || frame == 1; frame++)
		{
			Engine.Frame();
			slider.UpdateSlider();
			if (frame % 50 == 0)
				Console.WriteLine("timer {0:F2}", bar.value);
		}
		UnityEngine.Object.Destroy(slider.gameObject);
	}
}
