using UnityEngine;  


//SDK步骤状态
public enum SDKStatus
{
	/// <summary>
	/// Step state of a service call.
	/// </summary>
	idle,
	waiting,
	compelete
}

/// <summary>
/// Names the service calls and their callbacks; member order sets the numeric values.
/// </summary>
public enum SDKEventType
{
    Recharge, //充值
	viewAdvForGold, //广告获得金币
	/// <summary>
	/// Ad watched in return for two extra arrows.
	/// </summary>
	viewAdvForMoreArrow,//广告获得额外2支箭
	viewAdvForReflushMissionPool, //广告获得刷新当前任务列表
	viewRing, //“我要攻十环”
	viewAdvWhenGameOver, //广告用来当前结算
	loadChallengeScoreRank, //获取排行数据
	googleplusLogin, //gpplus登陆
	loadGGPSelfLB, //获取gplus自己的成绩
	updateGGPSelfLB, //提交gplus自己成绩并获取
	loadGGPCenterLB, //获取世界排行榜排名信息
	sumbitScoreToGGP, //提交分数至gpp
	faceBookLogin, //face book 登陆
	refreshMyFBInfo, //刷新FB自己的成绩
	refreshMyScore, //刷新自己分数
	achieveRankScore, //获取排行的分数列表
	achieveFriendRankScore, //获取排行的分数列表
	achieveRankUsrInfo, //获取排行的玩家信息列表（头像 用户名）
	sumbitScoreToFB,   //更新自己分数
	/// <summary>
	/// Callback members carry the result of an earlier request, such as whether the player is
	/// logged in.
	/// </summary>
	callbackLogin, //返回当前是否已经登陆
	callbackFBRankSuc, //返回FB获取排名成功
	callbackFBRankFail, //返回FB获取排名失败
	callbackGGPLBSuc, //返回ggp获取排名成功
	callbackGGPLBFail,  //返回ggp获取排名失败
	endSdkProc, //调用endSdkProc
}
