/*
 * Rotates the archer from the movement axes, but only while the shoot manager reports aiming.
 * Start restarts music track 1 and maps the bow's stability divided by 100 through the curve to
 * get moveParam, a dead-zone threshold. Update reads MoveX and MoveY through GameInputManager and
 * passes any nonzero input to Move, which turns it into a local rotation.
 */
using UnityEngine;
using AlbeVex;
using GameInput;

public class shooterMovement : MonoBehaviour
{
    public AnimationCurve curve;
    public float minMoveParam = 0.25f;
    private float speed = 3f;
    private float moveParam = 1f;               // 弓箭手移动相关

    private Vector3 movement;                   // 弓箭手移动方向
    private ShootManager shootController;       // 射击控制相关
    private Vector2 lastMove;

    private void Awake()
    {
        // 获取射击控制脚本引用
        shootController = GetComponent<ShootManager>();
    }

    private void Start()
    {
        MusicManager.StopMusic();
        MusicManager.PlayMusic(1);

        // 设置难度
        EquipData equipData = EquipDataManager.GetCurEquipData(EquipType.bow);
        float stab = EquipDataManager.GetEquipPropData(equipData, PropType.stability);
        float diff = stab / 100.0f;
        moveParam = curve.Evaluate(diff);
    }

    void Update()
    {
        // 射手移动控制
        if (shootController != null)
        {
            var shootStatus = shootController.getShootStatus();
            if (shootStatus == ShootStatus.aiming)
            {
                // 瞄准中才允许移动
                var h = GameInputManager.GetAxis("MoveX");
                var v = GameInputManager.GetAxis("MoveY");
                if (h != 0.0f || v != 0.0f)
                {
                    Move(h, v);
                }
            }
            else
            {
                return;
            }
        }
        else
        {
            Debug.LogError("Script ShootManager is lost, please check it!!!");
            return;
        }
    }

    void Move(float h, float v)
    {
        // 使弓箭手沿着摇杆方向进行移动
        if (Mathf.Abs(h) < moveParam && Mathf.Abs(v) < moveParam)
        {
            // When both axes are under moveParam, the last stronger input is reused, so faint
            // stick movement keeps the previous heading; lastMove stores v in x and h in y, and
            // the same mapping restores them. Before any strong input lastMove is zero, so nothing
            // turns.
            v = lastMove.x;
            h = lastMove.y;
        }
        else
        {
            lastMove.x = v;
            lastMove.y = h;
        }

        // Vertical input turns around negative local X and horizontal around local Y, in degrees
        // scaled by speed; for example, h = 1 held for 0.5 s turns about 1.5 degrees around Y.
        movement.Set(-v, h, 0f);
        movement = movement * speed * Time.deltaTime;
        transform.Rotate(movement, Space.Self);
    }
}
