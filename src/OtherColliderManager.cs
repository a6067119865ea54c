/*
 * Placed on scenery. When an arrow hits it, the arrow is frozen in place as a child, the miss is
 * counted, the target's timer stops, and a shot still in flight moves the shooter to the result
 * phase, after updating challenge ranks in challenge mode.
 */
using UnityEngine;

public class OtherColliderManager : MonoBehaviour {

    public ShootManager shootManager;
    BridleManager bridleManager;

    // Use this for initialization
    void Start () {

        // Both lookups need objects named "ShootPlayer" and "bridle" in the scene at Start.
        shootManager = GameObject.Find("ShootPlayer").GetComponent<ShootManager>();
        bridleManager = GameObject.Find("bridle").GetComponent<BridleManager>();
    }

    //箭射中其他物体
    void OnCollisionEnter(Collision e)
    {
        if (e.gameObject.tag.CompareTo("Arrow") == 0)
        {
            Debug.Log("Arrow hit some other Things!");

            e.gameObject.GetComponent<ArrowObj>().StopRotaion();
            e.gameObject.transform.SetParent(this.transform);

            // Removing the rigidbody and collider leaves the arrow stuck and stops it from
            // colliding again.
            Rigidbody arrowRigidbody = e.gameObject.GetComponent<Rigidbody>();
            Object.Destroy(arrowRigidbody);

            CapsuleCollider arrowRigidCapC = e.gameObject.GetComponent<CapsuleCollider>();
            Object.Destroy(arrowRigidCapC);

            e.gameObject.transform.Find("erraweffect").gameObject.SetActive(false);

            // Feeds the miss counters of MissArrowLessThan targets.
            GameLevTargetManager.CheckChangeTargetRecOutObj();

            bridleManager.movement.GetComponent<TargetMovement>().isTiming = false;

            // Only a shot still in flight moves to the result phase, so a later arrow contact does
            // not repeat it.
            if (shootManager.getShootStatus() == ShootStatus.shooting)
            {
                if (GameDataManager.gameMode == GameMode.challenge)
                {
                    ChallengeDataManager.UpdateRank(RingsManager.totalScore, shootManager.aiManager);
                    shootManager.gameUiManager.RefreshPalTotalRank();
                }
                shootManager.setShootStatus(ShootStatus.showResult);
                
            }
        }
    }

 


}
