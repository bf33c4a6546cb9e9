// The game's jobs, played through the example host.
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameTests
{
	/// <summary>
	/// Tap heights from the screen's top, used with x = 320.
	/// </summary>
	private const int EASY = 508, HARD = 636;
	/// <summary>
	/// xUnit creates a new instance per test, so every test starts from a fresh Load and its one
	/// frame.
	/// </summary>
	private GameObject game = Program.Load();

	private static void Frames(int a_count)
	{
		for (int i = 0; i < a_count; i++)
		{
			Program.Frame();
		}
	}

	private static bool Drew(string a_start) => GUI.Drawn.Any(l => l.StartsWith(a_start));

	// Starts play and runs it to the first throw.
	private static GameObject Throw(int a_button_y)
	{
		// Reloading keeps calls independent; Instantiate appends, so Scene.Last() is the newest
		// copy after 24 frames, 0.8 s of game time.
		Program.Load();
		Program.Tap(320, a_button_y);
		Frames(24);
		return Object.Scene.Last();
	}

	[Fact]
	public void TitleRocksItsImagesAndQuitQuits()
	{
		string[] images = GUI.Drawn.Where(l => l.StartsWith("image")).ToArray();
		// The expected angle uses Time.time after Load's single frame, 1/30 s, formatted with
		// 0.### as the stub draws it.
		Assert.Equal("image (0, 0.75, 0.5, 0.25) at (32, 0, 512, 256) turned "
			+ (7.0f * Mathf.Sin(0.7f * Time.time)).ToString("0.###"), images[0]);
		Assert.All(images.Skip(2), l => Assert.EndsWith(" turned 0", l));
		Program.Tap(320, 764);
		Assert.True(Application.HasQuit);
	}

	[Theory]
	[InlineData(EASY, "Fruit")]
	[InlineData(HARD, "Bad Fruit")]
	public void PlayCountsDownAndThrows(int a_button_y, string a_kinds)
	{
		// Tags of 20 independent throws, deduplicated and sorted, so the hard case must yield both
		// kinds within 20 tries.
		Assert.Equal(a_kinds, string.Join(" ", Enumerable.Range(0, 20).Select(i => Throw(a_button_y).tag).Distinct().Order()));
		Frames(51);
		Assert.True(Drew("label 97 ") && Drew("label 2 "));
	}

	[Theory]
	[InlineData(EASY, "Fruit", "label 103 ", "good")]
	[InlineData(HARD, "Fruit", "label 101 ", "good")]
	[InlineData(HARD, "Bad", "label 94 ", "bad")]
	public void TappingAnItemChangesTheCountdown(int a_button_y, string a_kind, string a_countdown, string a_sound)
	{
		// Reloads up to 50 times until a throw has the wanted tag; First throws if none appears.
		GameObject item = Enumerable.Range(0, 50).Select(i => Throw(a_button_y)).First(o => o.tag == a_kind);
		Vector3 at = Camera.main.WorldToScreenPoint(item.transform.position);
		for (int i = 0; i < 2; i++)
		{
			// Screen y is flipped to top-left as Tap expects; the second tap finds only the game
			// object left, so the label and sounds must stay as they were after the first.
			Program.Tap(at.x, Screen.height - at.y);
			Assert.True(Drew(a_countdown));
			Assert.Equal(new[] { a_sound }, AudioSource.Played);
			Assert.Single(Object.Scene);
		}
	}

	[Fact]
	public void RunningOutOfTimeShowsTheTimeSurvivedAndLeadsBackToTheTitle()
	{
		Program.Tap(320, EASY);
		// 3001 frames at 1/30 s is just over 100 s of game time.
		Frames(3001);
		Assert.True(Drew("image (0, 0, 0.563, 0.25) ") && Drew("label 100 "));
		Program.Tap(320, 480);
		Program.Frame();
		Assert.True(Drew("image (0, 0.75, 0.5, 0.25) "));
	}

	[Fact]
	public void ItemsFallingThroughTheTriggerAreRemoved()
	{
		GameObject item = Throw(EASY);
		// Still present 90 frames after the throw, but gone by 110, after falling past the trigger
		// height of -5.
		Frames(90);
		Assert.Contains(item, Object.Scene);
		Frames(20);
		Assert.DoesNotContain(item, Object.Scene);
	}

	[Fact]
	public void MusicToggleSwitchesVolumeAndIconAndEscapeQuits()
	{
		foreach ((string icon, float volume) in new[] { ("0.875", 0.0f), ("0.75", 1.0f) })
		{
			Program.Tap(608, 828);
			Program.Frame();
			Assert.True(Drew("image (" + icon + ", 0.625, "));
			Assert.Equal(volume, game.GetComponent<AudioSource>().volume);
		}
		// Frame clears Keys at its end, so Escape is held for this one frame only.
		Input.Keys.Add(KeyCode.Escape);
		Program.Frame();
		Assert.True(Application.HasQuit);
	}

	[Fact]
	public void LoadedBannerIsShownAndTheButtonsMakeRoom()
	{
		Assert.True(game.GetComponent<AdMobPlugin>().Shown);
		Assert.True(Drew("button at (128, 444, "));
	}
}
