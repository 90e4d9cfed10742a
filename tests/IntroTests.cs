using System;
using System.IO;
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
		Assert.DoesNotContain("Skip Forever", screen);
		s.Execute("click Skip >>");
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
		s.Execute("wait 1");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Contains("[Button] ONLINE - modsite.example", s.Screen());
		Directory.Delete(dir, true);
	}
}
