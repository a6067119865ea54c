/*
 * Tracks a cooldown for the gold-reward ad, kept both as a Time.time start for the session and as
 * a wall-clock timestamp in PlayerPrefs so it survives restarts. InitCD rebuilds the session state
 * from the saved timestamp, SetAdvGoldCD starts the cooldown and CancelAdvGoldCD clears both
 * copies. Only CheckCDForAdvGold ends an expired cooldown; IsAdvGoldInCD just reads the flag.
 */
using UnityEngine;
using System;

public class CDManager  {
    // advCool down
    public static bool isAdvGoldCd;
    public static float lastCDStartForAdvGold=0;
    

    //set advGold prop cd
    public static void SetAdvGoldCD() 
    {
		isAdvGoldCd = true;
        lastCDStartForAdvGold = Time.time;
		
		DateTime currentTime = DateTime.Now;
		String advCd = currentTime.ToString();    
		PlayerPrefs.SetString("AdvGoldCD",advCd);
		PlayerPrefs.Save ();
    }

    public static void CancelAdvGoldCD()
    {
        isAdvGoldCd = false;
        PlayerPrefs.SetString("AdvGoldCD", string.Empty);
        PlayerPrefs.Save ();
    }

    public static float CalSurplusTimeForAdvTime()
    {
        if (isAdvGoldCd)
        {
            // Goes negative once the cooldown has run out, since this method never clears the
            // flag.
            float surplusTime = GameConfig.advCdTimeForGold - (Time.time - lastCDStartForAdvGold);
            return surplusTime;
        }
        return 0;
    }


	public static string TransToDataTime(float lastTime)
	{
		// Example: 125.7 seconds gives 2 minutes and 5 seconds, shown as 02:05.
		int lastMin = (int)(lastTime / 60);
		int lastSec = (int)(lastTime % 60);
		return string.Format ("{0:D2}:{1:D2}", lastMin, lastSec);
	}

    // check cd
    public static bool IsAdvGoldInCD() {

		return isAdvGoldCd;
    }

    public static bool CheckCDForAdvGold()
    {
        if (isAdvGoldCd)
        {
            float surplusTime = GameConfig.advCdTimeForGold - (Time.time - lastCDStartForAdvGold);
            if (surplusTime <= 0)
            {
                isAdvGoldCd = false;
            }
        }
        
        return isAdvGoldCd;
    }

    public static void InitCD() {

        GetLocalAdvGoldCd();
    }

	private static void GetLocalAdvGoldCd()
	{
		DateTime currentTime = DateTime.Now;
		string curCd =PlayerPrefs.GetString ("AdvGoldCD", string.Empty);
		if (curCd == string.Empty) {
			isAdvGoldCd=false;
				return ;
		}
		DateTime lastCDTime = Convert.ToDateTime (curCd);
		TimeSpan diff = currentTime - lastCDTime;
		float elapsedTime = (float)diff.TotalSeconds;
		if (elapsedTime >= GameConfig.advCdTimeForGold) {
			isAdvGoldCd=false;
		} else {
			isAdvGoldCd=true;
			// Back-dates the session start so the remaining time is advCdTimeForGold minus the 30
			// s elapsed, for example.
			lastCDStartForAdvGold = Time.time - elapsedTime;
		}
	}

}
