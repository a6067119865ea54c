/*
 * Plain record of one leaderboard entry: id, name, score, rank, picture URI.
 */
using UnityEngine;

public class GooglePlayScoreInfo
{
    public string id;
    public string name;
    public int score;
    public int rank;
    public string headUri;
}
