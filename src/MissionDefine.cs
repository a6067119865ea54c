using UnityEngine;  

//游戏模式
public enum GameMode
{
	/// <summary>
	/// Training mode.
	/// </summary>
	train,      //训练
	mission,    //任务
	challenge,   //挑战
	/// <summary>
	/// Competition mode.
	/// </summary>
	olymics   //比赛
}

//移动类型
public enum MoveType
{
	stationary,
	line,
	vibrate  //vibrate
}

//测试科目类型
public enum CourseIndex
{
	/// <summary>
	/// Numbering starts at 1, so a value of 0 names no course.
	/// </summary>
	shooting = 1,
	wind,
	move
}

//装备栏种类
public enum EquipType
{
	/// <summary>
	/// Numbering starts at 1, so a value of 0 names no equipment slot.
	/// </summary>
	bow = 1,  //弓
	arrow    //箭
}

//属性类别
public enum PropType
{
	/// <summary>
	/// Numbering starts at 1, so a value of 0 names no property.
	/// </summary>
	strength = 1, //强度
	stability,    //稳定性
	windResistance //抗风
}

//游戏目标类型
public enum GameTargetType
{
	/// <summary>
	/// None is last, so adding a target type before it shifts None's numeric value.
	/// </summary>
	RequireSocre,
	MissArrowLessThan,
	MoreTanRings,
	HitBullEye,
	JustSocre,
	AtRing,
	None
}
