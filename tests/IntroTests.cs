/*
 * Tests of the intro scene: each drives a Session with text commands such as wait and click, reads
 * back its screen text, and checks Application.loadedLevelName to see which scene is loaded. Each
 * test works in a new temporary folder named with a random GUID and deletes it once its checks
 * pass. A second Session on the same folder stands for the next start of the game, so a choice
 * saved in one run can be seen in the next.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class IntroTests
{
	static string NewDir()
	{
		return Path.Combine(Path.GetTempPath(), "intro-" + Guid.NewGuid().ToString("N"));
	}

	[Fact]
	public void SkipAfterFiveSecondsOpensTheMenu()
	{
		var dir = NewDir();
		var s = new Session(dir, 1);
		var screen = s.Execute("wait 6");
		Assert.Contains("[Button] Skip >>", screen);
		// At six seconds only the plain skip is offered; the next test waits eleven seconds before
		// clicking Skip Forever, so that button comes later.
		Assert.DoesNotContain("Skip Forever", screen);
		s.Execute("click Skip >>");
		// The menu is already loaded right after the click, with no wait in between.
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Contains("[Button] OFFLINE - MOD jdoe", s.Screen());
		Directory.Delete(dir, true);
	}

	[Fact]
	public void SkipForeverOpensTheMenuOnTheNextStart()
	{
		var dir = NewDir();
		var s = new Session(dir, 1);
		s.Execute("wait 11");
		s.Execute("click Skip Forever >>");
		Assert.Equal("menu", Application.loadedLevelName);
		s = new Session(dir, 1);
		// One second is far short of the six needed for any skip button, so being in the menu here
		// comes from the choice saved by Skip Forever.
		s.Execute("wait 1");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Contains("[Button] ONLINE - modsite.example", s.Screen());
		Directory.Delete(dir, true);
	}

	// The animation's flash of 0 turns the black flicker off, whatever its phase.
	[Fact]
	public void FlashZeroEndsTheFlicker()
	{
		var dir = NewDir();
		var s = new Session(dir, 1);
		var intro = UnityEngine.Object.FindObjectOfType<IntroAnimation>();
		intro.screenAlphaTo = 0f;
		intro.flash = 0.1f;
		s.Execute("wait 3");
		// The screen counts as black while some drawn control has the text screen; the loop checks
		// every 0.02 seconds, at most 50 times, that is one second of game time.
		Func<bool> black = () => GUI.Controls.Any(c => c.Text == "screen");
		for (int i = 0; i < 50 && !black(); i++) s.Execute("wait 0.02");
		Assert.True(black());
		intro.flash = 0f;
		s.Execute("wait 1");
		Assert.False(black());
		Directory.Delete(dir, true);
	}
}
