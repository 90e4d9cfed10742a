using UnityEngine;

/// <summary>
/// Colours player and team names for the game log: red and blue teams in LevelManager's team
/// colours, anyone without a team in orange.
/// </summary>
public class TeamManager : MonoBehaviour
{
	public static string GetPlayerNameWithColor(string playerName, Team team)
	{
		return "<color=" + GetTeamColor(team) + ">" + playerName + "</color>";
	}

	public static string GetTeamNameWithColor(Team team)
	{
		return "<color=" + GetTeamColor(team) + ">" + team.ToString().ToLower() + "</color>";
	}

	static string GetTeamColor(Team team)
	{
		switch (team)
		{
			case Team.Red:
				return LevelManager.instance.redColorString;
			case Team.Blue:
				return LevelManager.instance.blueColorString;
			default:
				return LevelManager.instance.orangeColorString;
		}
	}
}
