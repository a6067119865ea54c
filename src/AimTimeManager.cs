/*
 * Counts aim time up each frame while isTiming is set, capped at GameConfig.maxAimTime. The time
 * left is shown on the slider and as text. reset clears the count, fills the slider and stops
 * timing.
 */
using UnityEngine;
using UnityEngine.UI;

public class AimTimeManager : MonoBehaviour {

   


	public float duration;
	public Text txtAimTime;
	public bool isTiming;
	public Slider slider;



	void Awake()
	{
        reset();
			
				
	}

    // Update is called once per frame

    void Update()
    {
        if (isTiming)
        {
            duration += Time.deltaTime;
            if (duration > GameConfig.maxAimTime)
            {
                duration = GameConfig.maxAimTime;
            }
        }

        float curTime = GameConfig.maxAimTime-duration;
        slider.value = curTime;
        // Rounds to one decimal place. For example, 3.47 left becomes 34.7, then 35, and is shown
        // as 3.5.
        float roundValue = Mathf.Round(curTime* 10F) / 10F;
        txtAimTime.text = roundValue.ToString();
		

    }

	public void reset()
	{
		duration = 0;
		slider.maxValue = GameConfig.maxAimTime;
		slider.value = GameConfig.maxAimTime;
		isTiming = false;
	}
}
