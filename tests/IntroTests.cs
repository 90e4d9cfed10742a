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
		var s = new Session(NewDir(), 1);
		Assert.Contains("[Button] Skip >>", s.Execute("wait 6"));
		s.Execute("click Skip >>");
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Contains("[Button] OFFLINE - MOD jdoe", s.Screen());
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
		Assert.Contains("ONLINE - modsite.example", s.Screen());
	}
}
