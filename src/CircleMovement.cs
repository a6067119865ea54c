/*
 * Moves an object around a fixed centre at constant angular speed once Move is called, keeping z
 * unchanged. SetCircle sets the centre and takes the radius from the object's current distance to
 * it.
 */
using UnityEngine;

public class CircleMovement : MonoBehaviour
{

    public float r; // 运动圆的半径，在圆上的每点速度方向与圆半径垂直，即圆上一点圆心夹角是直角在xoy里
    public float w; //当前角度
    public float speed;// 角速度
    public Vector3 dotCircle; // 不动点，即圆心点

    private float x;//物体点坐标x  
    private float y;//物体点坐标y  
    private bool isRun=false; // 是否运动

	// Use this for initialization
	void Start () {
        isRun = false;
        // Overrides inspector values: the angle starts at 120 degrees and drops by 120 degrees per
        // second, turning clockwise.
        w = 120f; speed =-120f;
	}
    // 设置圆心位置
    public void SetCircle(Vector3 position)
    {
        dotCircle =position;
        r = Vector3.Distance(transform.position, dotCircle); 
    }

    // Update is called once per frame
    void Update()
    {
        if (isRun) {

            w += speed * Time.deltaTime;
            // 位置给赋值
            x = Mathf.Cos(w * Mathf.Deg2Rad) * r;
            y = Mathf.Sin(w * Mathf.Deg2Rad) * r;
            transform.position = new Vector3(dotCircle.x + x, dotCircle.y + y, transform.position.z);  
        }
       
    }
    public void Move()
    {
        isRun = true;
    }
    public void PauseMove() { 
        isRun= false;
    }

}
