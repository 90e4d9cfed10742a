using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class EffectsTests
{
	static string NewDir()
	{
		return Path.Combine(Path.GetTempPath(), "effects-" + Guid.NewGuid().ToString("N"));
	}

	// ScreenshotManager: Z writes a screen-sized PNG named after the saved counter, which goes on in the next run.
	[Fact]
	public void ScreenshotsAreNumberedAcrossRuns()
	{
		var dir = NewDir();
		var s = new Session(dir, 1);
		s.Execute("wait 1");
		Assert.Contains("Screenshot captured by name S1.png", s.Execute("key Z"));
		s = new Session(dir, 1);
		s.Execute("wait 1");
		Assert.Contains("Screenshot captured by name S2.png", s.Execute("key Z"));
		var png = File.ReadAllBytes(Directory.GetFiles(dir, "*S2.png").Single());
		Assert.Single(Directory.GetDirectories(dir, "*Screenshots*"));
		Assert.Equal(new byte[] { 0, 0, 7, 128, 0, 0, 4, 56 }, png.Skip(16).Take(8).ToArray());
		Directory.Delete(dir, true);
	}

	// Mivalix.GameConsole: the backquote shows and hides it; Enter echoes the typed command into it.
	[Fact]
	public void ConsoleEchoesTheEnteredCommand()
	{
		var dir = NewDir();
		var s = new Session(dir, 1);
		s.Execute("wait 1");
		Assert.DoesNotContain("[TextField]", s.Execute("screen"));
		s.Execute("key BackQuote");
		s.Execute("type hello");
		Assert.Contains("[TextArea]  hello", s.Execute("click Enter"));
		Assert.DoesNotContain("[TextArea]", s.Execute("key BackQuote"));
		Directory.Delete(dir, true);
	}
}
