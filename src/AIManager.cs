using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the challenge's virtual archers beside the player: each one shoots an arrow when the
/// player begins one, and the rest of their arrows once the player's challenge is over. Sits on
/// the challenge scene's object "AiController".
/// </summary>
public class AIManager : MonoBehaviour
{
    // A ring falls up to this far from the opponent's strength, nearer more often than farther.
    public float ringSpread = 3f;

    /// <summary>
    /// Every opponent still playing shoots one arrow for the player's current arrow.
    /// </summary>
    public void BeginAiPlayRound()
    {
        AIChallegeDataManager.isRoundArrowCompelete = false;

        ShootOneRound();

        AIChallegeDataManager.isRoundArrowCompelete = true;
    }

    /// <summary>
    /// The player has finished: the opponents still playing shoot on, one arrow each a frame,
    /// until every one has finished; then the game is over.
    /// </summary>
    public void ContinueAiPlay()
    {
        StartCoroutine(ContinueAiPlayProcess());
    }

    IEnumerator ContinueAiPlayProcess()
    {
        while (!IsAllAiFinish())
        {
            yield return null;
            ShootOneRound();
        }

        AIChallegeDataManager.isGameOver = true;
    }

    /// <summary>
    /// The player's place among the opponents: an opponent with the same rings stays behind.
    /// </summary>
    public int CalRank(int playerRings)
    {
        int rank = 1;
        int count = AIChallegeDataManager.GetAiPlayerCount();
        for (int i = 0; i < count; i++)
        {
            if (AIChallegeDataManager.GetAiPlayerData(i).aiChallengeData.totalRings > playerRings)
            {
                rank++;
            }
        }
        return rank;
    }

    private void ShootOneRound()
    {
        int count = AIChallegeDataManager.GetAiPlayerCount();
        for (int i = 0; i < count; i++)
        {
            AIPlayer aiPlayer = AIChallegeDataManager.GetAiPlayerData(i);
            if (!aiPlayer.aiChallengeData.isFinish)
            {
                ShootOneArrow(aiPlayer);
            }
        }
    }

    /// <summary>
    /// Draws a ring from 0 to 10 around the opponent's strength. As for the player, a 9 or 10
    /// gives the arrow back. Out of arrows, or with every round's arrow shot, it has finished.
    /// </summary>
    private void ShootOneArrow(AIPlayer aiPlayer)
    {
        AIChallengeData data = aiPlayer.aiChallengeData;

        // The sum of two draws leans toward the middle: strength 8 mostly gives 7 to 9.
        float offset = (Random.value + Random.value - 1) * ringSpread;
        int ring = (int)Mathf.Round(aiPlayer.strength + offset);
        if (ring < 0)
        {
            ring = 0;
        }
        else if (ring > 10)
        {
            ring = 10;
        }

        data.curArrowRing = ring;
        data.totalRings += ring;
        data.arrowCount--;
        data.shotCount++;
        if (ring >= 9)
        {
            data.arrowCount++;
        }

        if (data.arrowCount <= 0 || data.shotCount >= ChallengeDataManager.fullArrowCounts)
        {
            data.isFinish = true;
        }
    }

    private bool IsAllAiFinish()
    {
        int count = AIChallegeDataManager.GetAiPlayerCount();
        for (int i = 0; i < count; i++)
        {
            if (!AIChallegeDataManager.GetAiPlayerData(i).aiChallengeData.isFinish)
            {
                return false;
            }
        }
        return true;
    }
}
