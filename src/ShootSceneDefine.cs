/*
 * Enums for the shooting scene: the shooting states, the three shot result grades, and which side
 * the wind blows from.
 */
using UnityEngine;  

//射击状态
public enum ShootStatus
{
	idle,
	showTarget,
	coursePause,
	drawArrow,
	aiming,
	shootForecast,
	shooting,
	showResult,
	moveToBridleCenter,
	moveBridleCenterOver,
	nextRound,
	waitContinue,
	finish,
	pause,
	Fail,
	Sucess,
	waitAiGame
}

//射击结果
public enum ShootResult
{
	perfecet,
	hitBridle,
	outBridle
}

//风的方向
public enum WindDirection
{
	right = 0, //右风
	left       //左风
}
