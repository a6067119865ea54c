/*
 * Scores arrows by how far they land from the target's center on the target face, then pins them
 * to the target and reports the result. Awake takes the shooter and info objects from the scene
 * initializer and moves the parent frame the level's distance ahead of the shooter along z. Each
 * frame the target runs its movement, and after a hit it also runs a vibration movement. The
 * trigger and collision handlers both turn the hit distance into a ring score with CalScore, then
 * update the awards, the UI and the ring totals, and switch the shoot controller to showResult.
 * Only the trigger path treats a score of 0 as a miss and destroys the arrow after a delay.
 */
using UnityEngine;
using DG.Tweening;
public class BridleManager : MonoBehaviour {
	public GameObject shootPlayer;
	public GameObject bridleFrame;
	public GameObject movement;
	public GameObject vibrateMovement;
	public bool isVibrating;
	public GameObject gameInfo;
	ShootManager shootController;
	RingsManager ringsManager;
	/// <summary>
	/// Width of one scoring ring in world units; CalScore divides the hit distance by it to count
	/// rings out from the center.
	/// </summary>
	float radiusPerRing = 0.04075f;
	/// <summary>
	/// Ring value at or above which CalScore returns 11 instead of a plain ring score.
	/// </summary>
	float minBullEye = 9.5f;
	public float distBridle = 10.0f;
	void Awake () {
		// InitBridleDist moves this parent frame, not this object, so the target and everything
		// under the frame shift together.
		bridleFrame = transform.parent.gameObject;
		GameSenceInitor gameSenceInit = GameObject.Find ("SenceInit").GetComponent<GameSenceInitor> ();
		shootPlayer = gameSenceInit.shootPlayer;
		gameInfo = gameSenceInit.gameInfo;
		shootController = shootPlayer.GetComponent<ShootManager> ();
		isVibrating = false;
		minBullEye = 9.5f;
		InitBridleDist ();
	}
	void Start(){
		// Looked up in Start, after Awake has assigned gameInfo.
		ringsManager = gameInfo.transform.Find ("GameUiShow").GetComponent<RingsManager> ();
	}
	void Update () {
		movement.GetComponent<TargetMovement> ().Move ();
		// The vibration movement only runs after a hit sets isVibrating; nothing in this class
		// clears it again.
		if (isVibrating) {
			vibrateMovement.GetComponent<TargetMovement> ().Move ();
		}
	}

	void InitBridleDist(){
		Vector3 pos = bridleFrame.transform.position;
		distBridle = GameDataManager.GetGameLevData ().distBridle;
		// Only z changes, so the frame keeps its x and y; for example, a shooter at z 0 and a
		// distBridle of 30 put the frame at z 30.
		pos.z = shootPlayer.transform.position.z + distBridle;
		bridleFrame.transform.position = pos;
	}

	public Vector3 GetBridleCenterPos(){
		return transform.position;
	}

	/// <summary>
	/// The radius counts down from 10 at the center by one per ring width. For example, a distance
	/// of 0.1 gives 0.1/0.04075 ≈ 2.45, so the radius is 7.55, the floor is 7 and the score is 8. A
	/// distance of 0.02 gives a radius of about 9.51, which is at least 9.5, so the score is 11. A
	/// distance of 0.5 gives a radius of about -2.27, which scores 0.
	/// </summary>
	public int CalScore(float magnitude){
		int score = 0;
		int maxR = 10;

		float radius = maxR - magnitude * (1 / radiusPerRing);
		if (radius >= minBullEye) {
			score = 11;
		}else{
			int scoreTemp = Mathf.FloorToInt (radius);
			if(scoreTemp >= maxR){
				score = maxR;
			}else if (scoreTemp >= 0) {
				score = scoreTemp + 1;
			}else{
				score = 0;
			}
		}
		return score;
	}
	void OnTriggerEnter(Collider e){
		// After a miss has been handled, further trigger calls return at once while this flag
		// stays set.
		if (shootController.isIgnoreOutArrow) {
			return;
		}
		if (e.gameObject.tag.CompareTo ("Arrow") == 0) {
			Vector3 v = e.gameObject.transform.position - transform.position;
			// Zeroing z measures the distance on the target face only, so how deep the arrow sits
			// does not change the score.
			v.z = 0;
			float distance = v.magnitude;
			int score = CalScore (distance);
			int Allscore = 0;
			if (score > 10) {
				Allscore = 10;
			}else if (score <= 0) {
				shootController.isIgnoreOutArrow = true;
				GameLevTargetManager.CheckChangeTargetRecOutObj();
				shootController.setShootStatus (ShootStatus.showResult);
				shootController.Invoke ("DestroyCurArrow", shootController.timeWhenshowResult);
				return;
			} else {
				Allscore = score;
			}
			Debug.Log ("hit bridle! time=" + Time.time);
			MusicManager.PlaySound ("sound/ArrowImpactTarget");
			e.gameObject.GetComponent<ArrowObj> ().StopRotaion ();
			// Parenting the arrow to the target and removing its rigidbody and collider pin it in
			// place, so it moves and vibrates with the target and raises no further contacts.
			e.gameObject.transform.SetParent (transform);
			Rigidbody arrowRigidBody = e.gameObject.GetComponent<Rigidbody> ();
			Destroy (arrowRigidBody);
			CapsuleCollider c = e.gameObject.GetComponent<CapsuleCollider> ();
			Destroy(c);
			isVibrating = true;
			movement.GetComponent<TargetMovement> ().isTiming = false;
			vibrateMovement.GetComponent<TargetMovement> ().ResetParam ();
			GameLevTargetManager.AddAwardWhenHitBridle (Allscore);
			GameUiManger gameUi = GameObject.Find ("GameUiController").GetComponent<GameUiManger> ();
			gameUi.showPoint (Allscore);
			ringsManager.AddScore (Allscore);
			if (Allscore > 0) {
				GameLevTargetManager.CheckChangeTargetRecWithRing (Allscore);
			}
			if (score == 11) {
				GameLevTargetManager.CheckChangeTargetRecHitSomeThing ();
			}
			shootController.PassTargetShow (false);
			shootController.setShootStatus (ShootStatus.showResult);
		}
	}
	public void OnCollisionEnter(Collision e){
		if (e.gameObject.tag.CompareTo ("Arrow") == 0) {
			Debug.Log ("hit bridle! time=" + Time.time);
			// Shifts the arrow 0.03 along z in its current parent's space before it is measured
			// and parented to the target.
			e.gameObject.transform.localPosition = e.gameObject.transform.localPosition + new Vector3 (0, 0, 0.03f);
			Vector3 v = e.gameObject.transform.position - transform.position;
			v.z = 0;
			float distance = v.magnitude;
			int score = CalScore (distance);
			int Allscore;
			if (score > 10) {
				Allscore = 10;
			} else{
				Allscore = score;
			}
			MusicManager.PlaySound ("sound/ArrowImpactTarget");
			e.gameObject.GetComponent<ArrowObj> ().StopRotaion ();
			e.gameObject.transform.SetParent (transform);
			Rigidbody arrowRigidBody = e.gameObject.GetComponent<Rigidbody> ();
			Destroy (arrowRigidBody);
			CapsuleCollider c = e.gameObject.GetComponent<CapsuleCollider> ();
			Destroy(c);
			e.gameObject.transform.Find ("erraweffect").gameObject.SetActive(false);
			isVibrating = true;
			movement.GetComponent<TargetMovement> ().isTiming = false;
			vibrateMovement.GetComponent<TargetMovement> ().ResetParam ();
			// Unlike the trigger path, this path gives the award only in train mode, and it scores
			// a 0 as a normal hit rather than a miss.
			if(GameDataManager.gameMode == GameMode.train)
			{
				GameLevTargetManager.AddAwardWhenHitBridle (Allscore);
			}
			GameUiManger gameUi = GameObject.Find ("GameUiController").GetComponent<GameUiManger> ();
			gameUi.showPoint (Allscore);
			RingsManager.curRing = Allscore;
			ringsManager.AddScore (Allscore);
			gameUi.RefreshScoreUi ();
			if (Allscore > 0) {
				GameLevTargetManager.CheckChangeTargetRecWithRing (Allscore);
			}
			if (score == 11) {
				GameLevTargetManager.CheckChangeTargetRecHitSomeThing ();
			}
			if (GameDataManager.gameMode == GameMode.challenge || GameDataManager.gameMode == GameMode.olymics) {
				// Bonus arrows: a 9 or a 10 gives one and an 11 gives two, while lower scores give
				// none.
				int countArrow = 0;
				if(score >= 9 && score < 11){
					countArrow = 1;
				}else if(score == 11){
					countArrow = 2;
				}
				if (countArrow > 0) {
					shootController.arrowCountManager.arrowCount += countArrow;
					gameUi.ShowAddArrow (countArrow);
					gameUi.RefreshArrowCountUi ();
				}
			}
			shootController.PassTargetShow (false);
			if (GameDataManager.gameMode == GameMode.challenge) {
				ChallengeDataManager.UpdateRank (RingsManager.totalScore, shootController.aiManager);
				gameUi.RefreshPalTotalRank ();
			}
			shootController.setShootStatus (ShootStatus.showResult);
		}
	}
}
