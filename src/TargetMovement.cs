using UnityEngine;

//put in the bridle Manager
public class TargetMovement : MonoBehaviour {
    //it is include horiziontal for line and vibrate or parabola
    public AnimationCurve curveMove;
    public MoveType movenType;

    //gameObject
    public GameObject target;

    //_净状态
    private Vector3 initPostion;
    public bool isTiming = true;

    private float moveTime;
    public float movexDistance = 5; //plus or minus 
    public float moveCycle = 10;
    public float moveStartTime = 1;

    void Start()
    {
        initPostion = target.transform.position;
        
		// Only non-vibrate movers take their type, range and cycle from the level data. Vibrate
		// settings come from the inspector.
		if (movenType != MoveType.vibrate) {
            GameLevData gameLevData = GameDataManager.GetGameLevData();
            movenType = gameLevData.bridleMoveType;
            movexDistance = gameLevData.bridleMoveRange;
            moveCycle = gameLevData.bridleMoveCycle;
        }
        ResetMoveTime();
    }

    //重置参数
    public void ResetParam()
    {
        moveTime = 0;
        moveStartTime = 0;
        initPostion = target.transform.position;
    }

    //when moveStart
    public float GetMoveTime()
    {
        return moveTime;
    }

    public float GetMoveStartTime()
    {
        return moveStartTime;
    }

    private void ResetMoveTime()
    {
        moveTime = 0;
    }

    public void SetStartTime(float time)
    {
        moveStartTime = time;
    }

    public void Move()
    {
        if (isTiming)
        {
            moveTime += Time.deltaTime;
        }

        switch(movenType)
        {
            case MoveType.line: MoveLine(); break;
            case MoveType.vibrate: Movevibrate(); break;
            default:break;
        }

    }

    //object move
    private void MoveLine()
    {
        Vector3 curPosition = initPostion;
        // A quarter cycle maps to curve input 1. For example, moveCycle 10 gives input 1 at 2.5 s
        // after the start time.
        float timeScale = (moveTime - moveStartTime)/(moveCycle / 4);//move cycle
        float moveOffset = curveMove.Evaluate(timeScale) * movexDistance;//init param ,because animationUrve  from 0 to 1
        curPosition.x += moveOffset;

        target.transform.position = curPosition;
    }

    private void Movevibrate()
    {
        //vibrate not actually moving,but the target carry the vibration effect
        if (moveTime - moveStartTime >= moveCycle)
        {
            target.transform.position = initPostion;
        }
        else
        {
            float timeScale = (moveTime - moveStartTime)/(moveCycle / 4);
            float moveOffset = curveMove.Evaluate(timeScale) * movexDistance;//init param ,because animationUrve  from 0 to 1

            target.transform.position = new Vector3(initPostion.x, initPostion.y, initPostion.z + moveOffset);
        }
    }
   
	public Vector3 GetPredictionMoveLine(float predictionTime)
	{
		
		Vector3 curPosition = initPostion;
		// Uses the same mapping as MoveLine, shifted by the flight time, so the prediction matches
		// the position the target will have at impact.
		float timeScale = (moveTime + predictionTime - moveStartTime) / (moveCycle / 4);//move cycle
		float moveOffset = curveMove.Evaluate(timeScale) * movexDistance;//init param ,because animationUrve  from 0 to 1
		curPosition.x += moveOffset;

		return curPosition;
	}
}
