using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Answers GameSDKManager's sign-in and leaderboard requests where there is no SDK
/// (GameConfig.isUseSDK false), as the Android helper does on success: each request calls the
/// matching OnMessage handler at once, with a payload in the shape that handler parses.
/// The board is the local player, who scores the saved best challenge rings, and a few sample
/// archers with fixed scores; the Facebook friends are the same.
/// </summary>
public static class SDKTestCaseManager
{
	const string selfId = "g00000000000000000000";
	const string selfName = "LocalArcher";

	static string[] sampleIds = {
		"g00000000000000000001", "g00000000000000000002", "g00000000000000000003", "g00000000000000000004",
		"g00000000000000000005", "g00000000000000000006", "g00000000000000000007"
	};
	static string[] sampleNames = {
		"SampleArcher001", "SampleArcher002", "SampleArcher003", "SampleArcher004",
		"SampleArcher005", "SampleArcher006", "SampleArcher007"
	};
	// Highest first.
	static int[] sampleScores = { 480, 400, 320, 250, 180, 120, 60 };

	/**-------------------------Google-------------------------**/
	public static void TestGGPLoginSuccess() {
		GameSDKManager.s_instance.OnMessageGoogleLogin("true");
	}

	public static void TestLoadGGPSelfLBSuccess() {
		GameSDKManager.s_instance.OnMessageLoadSelfGGPLB(SelfLBJson());
	}

	public static void TestUpdateGGPSelfLBSuccess() {
		GameSDKManager.s_instance.OnMessageUpdateSelfGGPLB(SelfLBJson());
	}

	public static void TestLoadGGPLBSuccess() {
		JSONArray data = new JSONArray();
		foreach (GooglePlayScoreInfo info in BuildBoard()) {
			data.Add(LBEntry(info));
		}
		JSONClass json = new JSONClass();
		json["data"] = data;
		GameSDKManager.s_instance.OnMessageLoadGGPLB(json.ToString());
	}

	/**-------------------------Facebook-------------------------**/
	public static void TestFBLoginSuccess() {
		GameSDKManager.s_instance.OnMessageFacebookLogin("true");
	}

	public static void TestFBGetSelfInfoSuccess() {
		JSONClass json = new JSONClass();
		json["id"] = selfId;
		json["name"] = selfName;
		json["picture"] = Picture();
		GameSDKManager.s_instance.OnMessageFBGetSelfInfo(json.ToString());
	}

	// The own score is read from the first item's "data".
	public static void TestFBGetSelfScoreSuccess() {
		JSONArray json = new JSONArray();
		json.Add(FBScores());
		GameSDKManager.s_instance.OnMessageFacebookGetScore(json.ToString());
	}

	public static void TestFBUpSocreSuccess() {
		GameSDKManager.s_instance.OnMessageFacebookUpload("true");
	}

	public static void TestFBGetRankScoreSuccess() {
		GameSDKManager.s_instance.OnMessageFacebookGetScore(FBScores().ToString());
	}

	// v is the friend's place in the list that TestFBGetRankScoreSuccess gave.
	public static void TestFBGetRankUsrInfoSuccess(int v) {
		FacebookUserInfo info = (FacebookUserInfo)GameSDKManager.s_instance.GetFacebookRankList()[v];
		JSONClass json = new JSONClass();
		json["id"] = info.id;
		json["picture"] = Picture();
		GameSDKManager.s_instance.OnMessageFacebookGetUserInfo(json.ToString());
	}

	/**-------------------------Data-------------------------**/
	/// <summary>
	/// The sample archers and the local player, highest score first and ranked 1, 2, ...; a sample
	/// archer with the same score stays ahead of the player. A best of 200 ranks 5th.
	/// </summary>
	static List<GooglePlayScoreInfo> BuildBoard() {
		List<GooglePlayScoreInfo> board = new List<GooglePlayScoreInfo>();
		for (int i = 0; i < sampleIds.Length; i++) {
			board.Add(NewEntry(sampleIds[i], sampleNames[i], sampleScores[i]));
		}

		int best = ChallengeDataManager.GetChallengeBestRings();
		int index = 0;
		while (index < board.Count && board[index].score >= best) {
			index++;
		}
		board.Insert(index, NewEntry(selfId, selfName, best));

		for (int i = 0; i < board.Count; i++) {
			board[i].rank = i + 1;
		}
		return board;
	}

	static GooglePlayScoreInfo NewEntry(string id, string name, int score) {
		GooglePlayScoreInfo info = new GooglePlayScoreInfo();
		info.id = id;
		info.name = name;
		info.score = score;
		// There is no picture without the SDK.
		info.headUri = string.Empty;
		return info;
	}

	static string SelfLBJson() {
		foreach (GooglePlayScoreInfo info in BuildBoard()) {
			if (info.id == selfId) {
				JSONClass json = new JSONClass();
				json["data"] = LBEntry(info);
				return json.ToString();
			}
		}
		return string.Empty;
	}

	// {"user":{"id","name"},"headUri","score","rank"}
	static JSONClass LBEntry(GooglePlayScoreInfo info) {
		JSONClass entry = new JSONClass();
		entry["user"] = User(info);
		entry["headUri"] = info.headUri;
		entry["score"] = new JSONData(info.score);
		entry["rank"] = new JSONData(info.rank);
		return entry;
	}

	// {"data":[{"user":{"id","name"},"score"}, ...]}
	static JSONClass FBScores() {
		JSONArray data = new JSONArray();
		foreach (GooglePlayScoreInfo info in BuildBoard()) {
			JSONClass score = new JSONClass();
			score["user"] = User(info);
			score["score"] = new JSONData(info.score);
			data.Add(score);
		}
		JSONClass json = new JSONClass();
		json["data"] = data;
		return json;
	}

	static JSONClass User(GooglePlayScoreInfo info) {
		JSONClass user = new JSONClass();
		user["id"] = info.id;
		user["name"] = info.name;
		return user;
	}

	// {"data":{"url"}}, empty: there is no picture without the SDK.
	static JSONClass Picture() {
		JSONClass url = new JSONClass();
		url["url"] = string.Empty;
		JSONClass picture = new JSONClass();
		picture["data"] = url;
		return picture;
	}
}
