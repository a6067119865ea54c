using UnityEngine;
using SimpleJSON;

public class UmengTrack
{
	public enum TRACK_ID{
		Level=1,    //1关卡统计
		OlympicsScore = 3,//奥运成绩
		Missions=4, //万里挑一
		MissionsRound=5,//万里挑一轮成绩
		BuyItem=6,  //商城购买
		UseProp=7,  //使用道具
		WatchVedio=8,//观看视频
		Iap = 9,//充值
        Bonus = 10,//抽奖
	}

	/// <summary>
	/// Track the specified id, para1, spara1, spara2, fpara1 and fpara2.
	/// </summary>
	/// <param name="id">ID.</param>

	/// <param name="para1">Para1.</param>
	/// <param name="spara1">Spara1.</param>
	/// <param name="spara2">Spara2.</param>
	/// <param name="fpara1">Fpara1.</param>
	/// <param name="fpara2">Fpara2.</param>
	public static void Track(UmengTrack.TRACK_ID id, int para1, string spara1, string spara2 = "", float fpara1 = 0, float fpara2 = 0)
	{
		// Logs on every platform, but the event is sent only on Android; elsewhere the call does
		// nothing else.
		Debug.Log("CallAndroid track:onUmengEvent");
		
		if (Application.platform == RuntimePlatform.Android)
		{
			using(AndroidJavaClass businessHelperClass = new AndroidJavaClass("org.GameJavaHelper"))
			{
				// The Java side receives one JSON array string in fixed order: id, int, two
				// strings, two floats, with numbers sent as text.
				JSONArray paramArry = new JSONArray();
				paramArry[0] = ""+(int)id;
				paramArry[1] = ""+para1;
				paramArry[2] = spara1;
				paramArry[3] = spara2;
				paramArry[4] = ""+fpara1;
				paramArry[5] = ""+fpara2;

				
				businessHelperClass.CallStatic("onUmengEvent", new object[]
				                               {
					paramArry.ToString()
				});
				
			}
		}
}
}
