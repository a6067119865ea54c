/*
 * Plain data rows for in-round ranking lists and challenge leaderboard entries.
 */
using UnityEngine;

public class CurRoundRankRst
{
	public int id;
	public int rank;
	public bool isUpdate;
}

public class ChallengeRankData
{
	public string id;
	public string name;
	public int rank;
	public string head;
	public int points;
}
