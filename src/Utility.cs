/*
 * Static helpers with no instance state: XP-to-level math, random call-sign names built from the
 * two word tables, UV rectangles for one cell of an 8-by-8 flag sheet, and an Android rate-app
 * prompt. The XP helpers form a chain: every helper after the first two is built by feeding
 * XPToLevel into LevelToXP.
 */
using UnityEngine;

public class Utility
{
	public static string[] MilitaryCodes = new string[]{
		"Alfa",
		"Bravo",
		"Charlie",
		"Delta",
		"Echo",
		"Foxtrot",
		"Golf",
		"Hotel",
		"India",
		"Juliett",
		"Kilo",
		"Lima",
		"Mike",
		"November",
		"Oscar",
		"Papa",
		"Quebec",
		"Romeo",
		"Sierra",
		"Tango",
		"Uniform",
		"Victor",
		"Whiskey",
		"X-Ray",
		"Yankee",
		"Zulu"
	};
	
	public static string[] MilitaryDigits = new string[] {
		"Zero",
		"One",
		"Two",
		"Three",
		"Four",
		"Five",
		"Six",
		"Seven",
		"Eight",
		"Nine"
	};
	
	/// <summary>
	/// Level grows with the square root of XP. For example, 500 XP gives floor(0.06 × 22.36) + 1 =
	/// 2.
	/// </summary>
	public static int XPToLevel(int experiencePoints)
	{
		return Mathf.FloorToInt(0.06f * Mathf.Sqrt(experiencePoints)) + 1;
	}
	
	/// <summary>
	/// Returns the first XP of the level after the one given. LevelToXP(1) = floor(16.67²) + 1 =
	/// 278, where level 2 begins, and LevelToXP(0) = 1.
	/// </summary>
	public static int LevelToXP(int level)
	{
		return Mathf.FloorToInt(Mathf.Pow(level / 0.06f, 2)) + 1;
	}
	
	//Returns the XP points at which the current level starts
	public static int LevelStartXP(int experiencePoints)
	{
		return LevelToXP(XPToLevel(experiencePoints) - 1);
	}
	
	//Returns the XP points that is required to get to the next level
	public static int UntilNextLevel(int experiencePoints)
	{
		return LevelToXP(XPToLevel(experiencePoints));
	}
	
	/// <summary>
	/// At 500 XP this gives (500 − 278) / (1112 − 278) ≈ 0.27. At 0 XP the level start is 1, so the
	/// raw ratio is negative and the clamp returns 0.
	/// </summary>
	public static float CurrentXPLevelUpRatio(int experiencePoints)
	{
		int levelStart = LevelStartXP(experiencePoints);
		int nextLevelStart = UntilNextLevel(experiencePoints);
		return Mathf.Clamp((float)(experiencePoints - levelStart)/(float)(nextLevelStart - levelStart), 0, 1);	
	}
	
	//Returns how much is required to level up
	public static int LevelUp(int experiencePoints)
	{
		// Logs a breakdown, then returns the width of the current level rather than the XP still
		// missing. That width is 834 anywhere in level 2.
		Debug.Log("Experience points : " + experiencePoints + "\nCurrent level : " +
			XPToLevel(experiencePoints) + "\nNext level : " +
			XPToLevel(UntilNextLevel(experiencePoints)) + "; " +
			UntilNextLevel(experiencePoints) + "\nCurrent level : " + 
			XPToLevel(LevelStartXP(experiencePoints)) + "; " +
			LevelStartXP(experiencePoints) + "\nRequired for next: " + 
			(UntilNextLevel(experiencePoints) - LevelStartXP(experiencePoints)) +
			"\nLevel up: " + 
			XPToLevel(experiencePoints + UntilNextLevel(experiencePoints) - LevelStartXP(experiencePoints)) +
			";" +
			(experiencePoints + UntilNextLevel(experiencePoints) - LevelStartXP(experiencePoints)));
			
		return UntilNextLevel(experiencePoints) - LevelStartXP(experiencePoints);
	}
	
	public static string RandomRoomName()
	{
		return MilitaryCodes[Random.Range(0, MilitaryCodes.Length)] +
			" " + MilitaryCodes[Random.Range(0, MilitaryCodes.Length)] +
			" " +  MilitaryDigits[Random.Range(0, MilitaryDigits.Length)];
	}
	
	public static string RandomName()
	{
		return MilitaryCodes[Random.Range(0, MilitaryCodes.Length)] +
			" " +  MilitaryDigits[Random.Range(0, MilitaryDigits.Length)];
	}
	
	/// <summary>
	/// Cell f sits in column f % 8 and row f / 8, counted from the top, so y is flipped for UVs
	/// starting at the bottom. The rect keeps the middle half of the cell's height. For f = 10 it
	/// gives (0.25, 0.78125, 0.125, 0.0625).
	/// </summary>
	public static Rect GetFlag(int f)
	{
		int x = f % 8;
		int y = 7 - f / 8;
		float size = 1f / 8f;
		
		return new Rect(x * size, y * size + size / 4f, size, size - size / 2f);
	}
	
	public static Vector2 GetFlagOffset(int f)
	{
		int x = f % 8;
		int y = f / 8;
		return new Vector2(x / 8f, 1f - y / 8f);
	}
	
	public static void RateApp()
	{
		// The button titles are set before askForReview so that the prompt it opens uses them.
		Prime31.EtceteraAndroid.askForReviewSetButtonTitles("I'm gonna rate it later", "Don't ask me to rate it again!", "Why not! Let's rate it quickly.");
		Prime31.EtceteraAndroid.askForReview(6, 48, 168, "Have fun with the game?", "Why don't you rate it!", false);
	}
}
