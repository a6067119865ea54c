/*
 * Drives the shooting camera through each shot, choosing a behavior in LateUpdate from the shoot
 * controller's status. While an arrow flies, the camera either trails it with a changing offset or
 * uses CameraFollowPerfectArrow, which sweeps from one of four random start offsets toward a
 * paired end offset over two timed halves of the flight. Both modes stop moving the camera once it
 * is distLastBtwCameraAndArrow short of the target on z, and from then on they only turn it toward
 * the arrow. After the result, the camera glides to a point in front of the target center and then
 * eases back to its aim position along curveBack. The flags isFollowArrow, isCameraToBridleMoving
 * and isCameraBack record that a phase's setup has run, so each phase computes its speeds on its
 * first frame and moves the camera on later frames.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
public class CameraManager : MonoBehaviour {
	/// <summary>
	/// Total time allowed for the move to the target center; CameraViewBridle spends this minus
	/// timeSmooth seconds travelling.
	/// </summary>
	public float timeWhenshowResult;
	public Camera mapCamera;
	public Camera shootCamera;

	public GameObject shootPlayer;
	public GameObject bridle;
	public Vector3 offset;  //相机目标偏移量
	public Vector3 initOffsetPerf;
	public Vector3 minOffsetPerf;
	public bool isCameraBack = false;
	Vector3 curOffset;
	/// <summary>
	/// Half the arrow's flight time, set by CalCameraToBridlePerfSpeed; lastTimeShooting counts up
	/// against it to switch between the two halves of the perfect follow.
	/// </summary>
	public float timeShooting;
	public float lastTimeShooting;
	public bool isFollowArrow = false;
	public GameObject gameInfo;
	public AnimationCurve curveBack;
	ShootManager shootController;
	Camera curCamera;
	GameObject arrow;
	float distInitBtwArrowAndBridle;
	float distBtwCameraAndBridle;
	/// <summary>
	/// Z gap to the target at which following stops and the camera only rotates; FollowArrowOver
	/// also uses it as the final viewing distance.
	/// </summary>
	float distLastBtwCameraAndArrow = 2.5f;
	/// <summary>
	/// In Start, the shoot camera is placed 1.2 units behind the sum of the bow and sight local
	/// positions.
	/// </summary>
	Vector3 distBtwSghtAndCame = new Vector3(0.0f, 0.0f, -1.2f);
	Vector3 initposShootCamera;
	Vector3 initLocalposShootCamera;
	Vector3 flySpeedPerf;
	float perfSpeedFirstHalfZ;
	float perfSpeedSecondHalfZ;
	bool isCameraToBridleMoving;
	bool isCameraArriveCenter;
	Vector3 vectorMove;
	ArrowCountManager arrowCountManager;
	float distFrmCmrToBrl;
	Vector3 startPostionCamera;
	public bool isCameraBackStart = false;
	float timeSmooth =1.0f;


	float backLastTime;
	/// <summary>
	/// Maximum turn rate in degrees per second; it is multiplied by Time.deltaTime before each use.
	/// </summary>
	float defRotation = 6000.0f;
	/// <summary>
	/// offsetadd and curoffset serve CameraFollowArrow, while curOffset and flySpeedPerf serve the
	/// perfect follow; the two offset names differ only in case.
	/// </summary>
	Vector3 offsetadd;
	Vector3 curoffset = new Vector3(0.0f, 0.0f, 0.0f);
	/// <summary>
	/// Parallel lists: entry i of initOffsetPerfList is a start offset and entry i of
	/// minOffsetPerfList is its matching end offset.
	/// </summary>
	List<Vector3> initOffsetPerfList;
	List<Vector3> minOffsetPerfList;
	void Awake(){
		shootController = shootPlayer.GetComponent<ShootManager> ();
		arrowCountManager = gameInfo.transform.Find ("GameUiShow").GetComponent<ArrowCountManager> ();
		isCameraToBridleMoving = false;
		isCameraBack = false;
		isFollowArrow = false;
		resetCamera ();
	}
	void Start () {
		GameSenceInitor gameSenceInit = GameObject.Find ("SenceInit").GetComponent<GameSenceInitor> ();
		bridle = gameSenceInit.bridleFrame.transform.Find ("bridle").gameObject;
		shootCamera.transform.localPosition = shootController.bow.transform.localPosition + shootController.sight.transform.localPosition + distBtwSghtAndCame;
		arrow = shootController.GetCurArrow ();
		Vector3 arrowPos = arrow.transform.position;
		shootCamera.GetComponent<UnityStandardAssets.ImageEffects.CameraMotionBlur> ().enabled = false;
		initposShootCamera = shootPlayer.transform.Find ("AimCamera").position;
		initLocalposShootCamera = shootPlayer.transform.Find ("AimCamera").localPosition;
		Vector3 camPos = initposShootCamera;
		float bridleZpos = bridle.transform.position.z;
		distInitBtwArrowAndBridle = bridleZpos - arrowPos.z;
		distBtwCameraAndBridle = bridleZpos - camPos.z;
		// Built here because the lists depend on the level's distBridle; they must exist before
		// any perfect follow picks an offset.
		ResetInitPerfList ();
	}

	void ResetInitPerfPosition(){
		GameLevData targetData = GameDataManager.GetGameLevData ();
		// Only exact float matches change anything; any other distance leaves initOffsetPerf.z as
		// it was.
		if (targetData.distBridle == 10.0f) {
			initOffsetPerf.z = 2.8f;
		} else if(targetData.distBridle == 20.0f){
			initOffsetPerf.z = 3.5f;
		}else if(targetData.distBridle == 30.0f){
			initOffsetPerf.z = 4.0f;
		}else if(targetData.distBridle == 40.0f){
			initOffsetPerf.z = 4.5f;
		}else if(targetData.distBridle == 50.0f){
			initOffsetPerf.z = 5.0f;
		}
	}

	void ResetInitPerfOffset(){
		 // Random.Range with int bounds excludes the upper bound, so rand is 0 to 3, picking one
		 // of the four pairs, and the shared index keeps each start offset matched with its end
		 // offset.
		 int rand = Random.Range (0, 4);
		initOffsetPerf = initOffsetPerfList[rand];
		 minOffsetPerf = minOffsetPerfList[rand];
	}

	void ResetInitPerfList(){
		initOffsetPerfList = new List<Vector3>();
		minOffsetPerfList = new List<Vector3>();
		Vector3 initO1 = new Vector3 (0, 0, 0);
		Vector3 initO2 = new Vector3 (0, 0, 0);
		Vector3 initO3 = new Vector3 (0, 0, 0);
		Vector3 initO4 = new Vector3 (0, 0, 0);
		Vector3 initO5 = new Vector3 (0, 0, 0);
		Vector3 initO6 = new Vector3 (0, 0, 0);
		Vector3 initO7 = new Vector3 (0, 0, 0);
		Vector3 initO8 = new Vector3 (0, 0, 0);
		GameLevData targetData = GameDataManager.GetGameLevData ();
		// Odd-numbered vectors are start offsets and even-numbered ones are the end offsets paired
		// with them; if distBridle is not 10, 20, 30, 40 or 50, all eight stay zero.
		if (targetData.distBridle == 10.0f) {
			initO1 = new Vector3 (2.0f, 0.0f, 3.3f);
			initO2 = new Vector3 (0.4f, 0.0f, 3.3f);

			initO3 = new Vector3 (2.0f, -0.2f, 3.2f);
			initO4 = new Vector3 (0.4f, -0.2f, 3.2f);

			initO5 = new Vector3 (0.1f, -0.3f, 1.0f);
			initO6 = new Vector3 (0.1f, -0.3f, 1.0f);

			initO7 = new Vector3 (1.5f, 0.1f, 2.8f);
			initO8 = new Vector3 (0.4f, 0.1f, 2.5f);

		} else if(targetData.distBridle == 20.0f){
			initO1 = new Vector3 (2.0f, 0.0f, 3.3f);
			initO2 = new Vector3 (0.4f, 0.0f, 3.3f);

			initO3 = new Vector3 (2.0f, -0.2f, 3.5f);
			initO4 = new Vector3 (0.4f, -0.2f, 3.5f);

			initO5 = new Vector3 (0.4f, -0.3f, 1.6f);
			initO6 = new Vector3 (0.1f, -0.3f, 1.0f);

			initO7 = new Vector3 (1.5f, 0.1f, 3.0f);
			initO8 = new Vector3 (0.4f, 0.1f, 3.0f);
		}else if(targetData.distBridle == 30.0f){
			initO1 = new Vector3 (2.0f, 0.0f, 3.3f);
			initO2 = new Vector3 (0.4f, 0.0f, 3.3f);

			initO3 = new Vector3 (2.0f, -0.2f, 3.5f);
			initO4 = new Vector3 (0.4f, -0.2f, 3.5f);

			initO5 = new Vector3 (0.4f, -0.3f, 1.8f);
			initO6 = new Vector3 (0.1f, -0.3f, 1.5f);

			initO7 = new Vector3 (1.5f, 0.1f, 3.0f);
			initO8 = new Vector3 (0.4f, 0.1f, 3.0f);
		}else if(targetData.distBridle == 40.0f){
			initO1 = new Vector3 (2.0f, 0.0f, 4.0f);
			initO2 = new Vector3 (0.4f, 0.0f, 4.0f);

			initO3 = new Vector3 (2.0f, -0.2f, 4.0f);
			initO4 = new Vector3 (0.4f, -0.2f, 4.0f);

			initO5 = new Vector3 (0.4f, -0.3f, 2.0f);
			initO6 = new Vector3 (0.1f, -0.3f, 1.5f);

			initO7 = new Vector3 (1.5f, 0.1f, 3.0f);
			initO8 = new Vector3 (0.4f, 0.1f, 3.0f);
		}else if(targetData.distBridle == 50.0f){
			initO1 = new Vector3 (2.0f, 0.0f, 5.0f);
			initO2 = new Vector3 (0.4f, 0.0f, 2.2f);

			initO3 = new Vector3 (2.0f, -0.2f, 4.0f);
			initO4 = new Vector3 (0.4f, -0.2f, 3.0f);

			initO5 = new Vector3 (0.1f, -0.4f, 1.0f);
			initO6 = new Vector3 (0.1f, -0.4f, 1.0f);

			initO7 = new Vector3 (1.5f, 0.1f, 4.0f);
			initO8 = new Vector3 (0.4f, 0.1f, 4.0f);
		}
		initOffsetPerfList.Add (initO1);
		initOffsetPerfList.Add (initO3);
		initOffsetPerfList.Add (initO5);
		initOffsetPerfList.Add (initO7);

		minOffsetPerfList.Add (initO2);
		minOffsetPerfList.Add (initO4);
		minOffsetPerfList.Add (initO6);
		minOffsetPerfList.Add (initO8);
	}
	void LateUpdate () {
		//摄像机跟随目标
		ShootStatus curStatus = shootController.getShootStatus ();
		if (curStatus == ShootStatus.drawArrow) {

		}else if(curStatus == ShootStatus.shooting){
			// A miss always uses the perfect follow. A hit uses it only outside challenge mode,
			// and only once no arrows remain; every other case trails the arrow.
			if (shootController.shootResult != ShootResult.outBridle) {
				if (GameDataManager.gameMode == GameMode.challenge) {
					CameraFollowArrow ();
				} else {
					if(arrowCountManager.arrowCount <=0 && shootController.shootResult == ShootResult.hitBridle){
						CameraFollowPerfectArrow ();
					}else{
						CameraFollowArrow ();
					}
				}
			}else{
				CameraFollowPerfectArrow ();	
			}
		}else if (curStatus == ShootStatus.showResult) {
			// FollowArrowOver clears isFollowArrow, so it runs only once per shot.
			if (isFollowArrow) {
				FollowArrowOver ();
			}
		}else if (curStatus == ShootStatus.moveToBridleCenter) {
			CameraViewBridle ();
		} else if (curStatus == ShootStatus.nextRound) {
			// If the camera moved to the target center this round, it is first squared up and the
			// next round begun; the return trip then runs on later frames through CameraBack.
			if (isCameraToBridleMoving) {
				ViewBridleOver ();
			} else {
				CameraBack ();
			}
		}else if(curStatus == ShootStatus.finish){
			if(isCameraBack)
			{
				isCameraBack = false;
			}
		}
	}
	public void ResetShootCamera(){
		isCameraBack = false;
		shootCamera.transform.localPosition = initLocalposShootCamera;
		// The follow methods read the cached arrow, so this must run whenever the current arrow
		// changes.
		arrow = shootController.GetCurArrow ();
	}

	void SmoothAfterMoveToBridle(){
		isCameraToBridleMoving = false;
		Vector3 targetPos = bridle.transform.position;
		targetPos.z = shootCamera.transform.position.z;
		shootCamera.transform.position = targetPos;
		shootController.ChangeShootStatutsDelay ();
	}

	/// <summary>
	/// Snaps the camera to the target's x and y at its current z and zeroes its local rotation
	/// before handing over to the next round.
	/// </summary>
	void ViewBridleOver(){
		isCameraToBridleMoving = false;
		isCameraArriveCenter = false;
		Vector3 targetPos = bridle.transform.position;
		targetPos.z = shootCamera.transform.position.z;
		shootCamera.transform.position = targetPos;
		shootCamera.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
		shootController.ChangeShootStatutsDelay ();
		shootController.gotoNextRound ();
	}

	void FollowArrowOver(){
		isFollowArrow = false;
		curoffset = new Vector3 (0.0f, 0.0f, 0.0f);
		flySpeedPerf = new Vector3 (0.0f, 0.0f, 0.0f);
		curOffset = new Vector3 (0.0f, 0.0f, 0.0f);
		timeShooting = 0;
		lastTimeShooting = 0;
		shootCamera.GetComponent<UnityStandardAssets.ImageEffects.TiltShift> ().enabled = false;
		shootCamera.GetComponent<UnityStandardAssets.ImageEffects.CameraMotionBlur> ().enabled = false;
		Vector3 camPos = shootCamera.transform.position;
		// Places the camera exactly distLastBtwCameraAndArrow short of the target on z, correcting
		// any overshoot from the last follow frame.
		float curDis = bridle.transform.position.z - shootCamera.transform.position.z;
		if (curDis != distLastBtwCameraAndArrow) {
			camPos.z = bridle.transform.position.z - distLastBtwCameraAndArrow;
			shootCamera.transform.position = camPos;
		}
		shootController.ChangeShootStatutsDelay ();
	}
		
	void CameraViewBridle(){
		Transform camTransform = shootPlayer.transform.Find ("AimCamera");

		// On the first frame, this computes a constant world velocity that covers the path in
		// timeWhenshowResult minus timeSmooth seconds; for example, 3 s minus 1 gives 2 s. The end
		// point is 3.5 units short of the target on z, one unit further back than the follow
		// distance.
		if (!isCameraToBridleMoving) {
			Vector3 camposbegin = camTransform.position;
			Vector3 targetPos = bridle.transform.position;
			startPostionCamera = camposbegin;
			targetPos.z = bridle.transform.position.z - distLastBtwCameraAndArrow - 1.0f;
			float timeMove = timeWhenshowResult - timeSmooth;
			vectorMove = (targetPos - camposbegin) / timeMove;
			distFrmCmrToBrl = (targetPos - camposbegin).magnitude;
			isCameraToBridleMoving = true;
			shootController.ChangeShootStatutsDelay ();
			return;
		}
		if (!isCameraArriveCenter) {
			// Progress is measured as the distance from the start point, so the move ends on the
			// first frame that reaches or passes the path length, and the camera then snaps
			// exactly to the end point.
			float curDis = (camTransform.position - startPostionCamera).magnitude;
			if(curDis >= distFrmCmrToBrl){
				Vector3 targetPos = bridle.transform.position;
				targetPos.z = bridle.transform.position.z - distLastBtwCameraAndArrow - 1.0f;
				shootCamera.transform.position = targetPos;
				isCameraArriveCenter = true;
			}else{
				camTransform.Translate (vectorMove * Time.deltaTime,Space.World);
			}
		}

		// Turns toward world +z at up to 12 degrees per second on every frame, including after
		// arrival.
		LookFoward (shootCamera.gameObject, 12.0f * Time.deltaTime);
	}

	void CameraBack(){
		Transform camTransform = shootPlayer.transform.Find ("AimCamera");
		// On the first frame, this plans the return to the aim position, converted to world space
		// through the shooter's transform, so that it lasts timeBtwRound minus 0.2 seconds.
		if (!isCameraBack) {
			Vector3 camposbegin = camTransform.position;
			startPostionCamera = camposbegin;
			Vector3 targetPos = shootController.transform.TransformPoint (initLocalposShootCamera);
			shootController = shootPlayer.GetComponent<ShootManager> ();
			float timeMove = shootController.timeBtwRound - 0.2f;
			vectorMove = (targetPos - camposbegin) / timeMove;
			distFrmCmrToBrl = (targetPos - camposbegin).magnitude;
			isCameraBack = true;
			backLastTime= 0.0f;

		}else if(!isCameraBackStart){
			float curDisFrmInit = (camTransform.position - startPostionCamera).magnitude;
			if (curDisFrmInit >= distFrmCmrToBrl) {
				shootCamera.transform.localPosition = initLocalposShootCamera;
				isCameraBackStart = true;
				return;
			} else {
				backLastTime += Time.deltaTime;
				// Position is the start point plus the path direction times curveBack at the
				// elapsed fraction times the path length, so a curve value of 1 reaches the end
				// and the curve's shape sets the easing.
				camTransform.position = startPostionCamera + vectorMove.normalized * curveBack.Evaluate (backLastTime / (shootController.timeBtwRound-0.2f)) * distFrmCmrToBrl;
			}
		}
	}

	void CameraFollowArrow(){
		// If the arrow has no z velocity yet, setup returns false and isFollowArrow stays false,
		// so setup is retried on the next frame.
		if (!isFollowArrow) {
			shootCamera.GetComponent<UnityStandardAssets.ImageEffects.TiltShift> ().enabled = true;
			CalCameraToBridleSpeed ();
		}else{
			float distCurArrowBrl = (bridle.transform.position.z - shootCamera.transform.position.z);
			// Once the camera is within distLastBtwCameraAndArrow of the target on z, it stops
			// moving and only turns toward the arrow.
			if (distCurArrowBrl <= distLastBtwCameraAndArrow) {
				LookatTarget (shootCamera.gameObject, arrow, defRotation * Time.deltaTime);
			} else {
				curoffset+= offsetadd *  Time.deltaTime;
				shootCamera.transform.position = arrow.transform.position + curoffset;
				LookatTarget (shootCamera.gameObject, arrow, defRotation * Time.deltaTime);
			}
		}
	}

	void LookatTarget(GameObject srcObj, GameObject targetObj, float maxDegressDetal = 0.5f){
		Vector3 frmVec3 = srcObj.transform.position;
		Quaternion frmQuat = srcObj.transform.rotation;
		Vector3 vec3 = (targetObj.transform.position - frmVec3).normalized;
		Quaternion quatMiddle = Quaternion.LookRotation (vec3);
		// RotateTowards caps the turn per call at maxDegressDetal degrees; 6000 degrees per second
		// at 60 fps allows 100 degrees per frame, which is close to an instant snap.
		srcObj.transform.rotation = Quaternion.RotateTowards (frmQuat, quatMiddle, maxDegressDetal);
	}

	void LookFoward(GameObject srcObj,float maxDegressDetal = 0.2f){
		Quaternion frmQuat = srcObj.transform.rotation;
		Vector3 vec3 = new Vector3(0.0f, 0.0f, 1.0f);
		Quaternion quatMiddle = Quaternion.LookRotation (vec3);
		srcObj.transform.rotation = Quaternion.RotateTowards (frmQuat, quatMiddle, maxDegressDetal);
	}
		
	void CameraFollowPerfectArrow(){
		Vector3 arrowPos = arrow.transform.position;
		if (!isFollowArrow) {
			shootCamera.GetComponent<UnityStandardAssets.ImageEffects.TiltShift> ().enabled = true;
			CalCameraToBridlePerfSpeed ();
		} else {
			lastTimeShooting += Time.deltaTime;
			float distCurArrowBrl = (bridle.transform.position.z - shootCamera.transform.position.z);
			if (distCurArrowBrl <= distLastBtwCameraAndArrow) {
				LookatTarget (shootCamera.gameObject, arrow, defRotation * Time.deltaTime);
			} else {
				// For the first half of the flight, x and y slide toward the end offset while z
				// closes the camera's lead on the arrow; after that, only z moves, out to the
				// final trailing distance.
				if (lastTimeShooting <= timeShooting) {
					flySpeedPerf.z = perfSpeedFirstHalfZ;
				} else {
					flySpeedPerf.x = 0;
					flySpeedPerf.y = 0;
					flySpeedPerf.z = perfSpeedSecondHalfZ;
				}
				curOffset += flySpeedPerf * Time.deltaTime;
				arrowPos += curOffset;
				shootCamera.transform.position = arrowPos;
				LookatTarget (shootCamera.gameObject, arrow, defRotation * Time.deltaTime);
			}
		}
	}

	public bool CheckIsArriveShootingCenter(){
		// True once the x offset has dropped to the end offset's x; when the start and end x are
		// equal, this is true from the start.
		if (curOffset.x <= minOffsetPerf.x) {
			return true;
		}
		return false;
	}

	IEnumerator CheckPerfTime(){
		// Polls once per frame for at most 2000 frames; when the x offset reaches minOffsetPerf.x,
		// it sets Time.timeScale to 1, doubles Time.fixedDeltaTime and ends.
		int duration = 2000;
		for (int i = 0; i != duration; ++i) {
			if (curOffset.x <= minOffsetPerf.x) {
				Time.timeScale = 1.0f;
				Time.fixedDeltaTime *= 2;
				yield break;
			}
			yield return null;
		}
	}
	Quaternion RotateToTarget(Transform frmTransform, Vector3 targetPos){
		Vector3 frmVec3 = frmTransform.position;
		Vector3 vec3 = (targetPos - frmVec3).normalized;
		// Only computes the facing rotation; the caller must apply it.
		Quaternion quat = Quaternion.LookRotation (vec3);
		return quat;
	}
	//跟随子弹
	public bool CalCameraToBridleSpeed(){
		Rigidbody rigibodyArrow = arrow.GetComponent<Rigidbody> ();
		if (rigibodyArrow.velocity.z == 0) {
			return false;
		}
		Vector3 arrowPos = arrow.transform.position;
		isFollowArrow = true;
		arrowPos += offset;
		curoffset = offset;
		shootCamera.transform.position = arrowPos;
		LookatTarget (shootCamera.gameObject, arrow, 200.0f);
		shootCamera.GetComponent<UnityStandardAssets.ImageEffects.CameraMotionBlur> ().enabled = true;
		float bridleZPos = GameObject.Find ("bridle").transform.position.z;
		Vector3 arrowPostEditor = arrow.transform.position;
		distInitBtwArrowAndBridle = bridleZPos - arrowPostEditor.z;
		float objMovetime = distInitBtwArrowAndBridle / rigibodyArrow.velocity.z;
		offsetadd.x = 0;
		offsetadd.y = 0;
		// The camera starts at the arrow plus offset, and curoffset.z shifts so the camera trails
		// by distLastBtwCameraAndArrow when the arrow arrives. For example, with offset.z -1, a
		// 10-unit gap and a z velocity of 20, the flight lasts 0.5 s and offsetadd.z is -(2.5 -
		// 1)/0.5 = -3 per second, ending at -2.5.
		offsetadd.z = -(distLastBtwCameraAndArrow - Mathf.Abs(offset.z)) / objMovetime;
		return true;
	}

	public bool CalCameraToBridlePerfSpeed(){
		Rigidbody rigibodyArrow = arrow.GetComponent<Rigidbody> ();
		if (rigibodyArrow.velocity.z == 0) {
			flySpeedPerf = new Vector3(0.0f, 0.0f, 0.0f);
			return false;
		}
		ResetInitPerfOffset ();
		Vector3 arrowPos = arrow.transform.position;
		isFollowArrow = true;
		arrowPos += initOffsetPerf;
		float curDist = arrowPos.z - shootController.transform.position.z;
		// Keeps the camera's starting point no further than halfway from the shooter to the target
		// on z.
		if (curDist > bridle.GetComponent<BridleManager> ().distBridle/2) {
			arrowPos.z = shootController.transform.position.z + bridle.GetComponent<BridleManager> ().distBridle/2;
		}
		curOffset = initOffsetPerf;
		shootCamera.transform.position = arrowPos;
		LookatTarget (shootCamera.gameObject, arrow, 200.0f);
		shootController.startTime = Time.time;
		shootCamera.GetComponent<UnityStandardAssets.ImageEffects.CameraMotionBlur> ().enabled = true;
		float bridleZPos = GameObject.Find ("bridle").transform.position.z;
		Vector3 camPos = shootCamera.transform.position;
		float curDistCmraBrl = bridleZPos - camPos.z;
		float xOffset = minOffsetPerf.x - initOffsetPerf.x;
		float yOffset = minOffsetPerf.y - initOffsetPerf.y;
		Vector3 arrowPosEditor = arrow.transform.position;
		distInitBtwArrowAndBridle = bridleZPos - arrowPosEditor.z;
		// CameraFollowPerfectArrow replaces this z speed on every frame with one of the two
		// half-flight speeds below.
		flySpeedPerf.z = rigibodyArrow.velocity.z*(curDistCmraBrl - distLastBtwCameraAndArrow) / distInitBtwArrowAndBridle;
		// Example: a 20-unit gap and a z velocity of 40 give a flight of 0.5 s and a timeShooting
		// of 0.25. Offsets from (2,0,3.3) to (0.4,0,3.3) give an x speed of -6.4 per second. An
		// unclamped 3.3 lead gives -13.2 per second in the first half, bringing the offset to 0,
		// then -10 per second in the second half, ending 2.5 behind the arrow.
		timeShooting = distInitBtwArrowAndBridle / rigibodyArrow.velocity.z / 2;
		lastTimeShooting = 0;
		flySpeedPerf.x = xOffset / timeShooting;
		flySpeedPerf.y = yOffset / timeShooting;
		perfSpeedFirstHalfZ = -(camPos.z - arrowPosEditor.z)/ timeShooting;
		perfSpeedSecondHalfZ = -distLastBtwCameraAndArrow / timeShooting;
		return true;
	}

	void resetCamera(){
		ChangeCamera ();
	}

	public void ChangeCamera(){
		ShootManager shootController = shootPlayer.GetComponent<ShootManager> ();
		ShootStatus curStatus = shootController.getShootStatus ();
		// Only one camera is active at a time. It is the map camera in idle status and the shoot
		// camera otherwise.
		if (curStatus == ShootStatus.idle) {
			mapCamera.gameObject.SetActive (true);
			shootCamera.gameObject.SetActive (false);
			curCamera = mapCamera;
		} else {
			mapCamera.gameObject.SetActive (false);
			shootCamera.gameObject.SetActive (true);
			curCamera = shootCamera;
		}
	}
	/// <summary>
	/// Set only by ChangeCamera, so it reflects the status at the last call, not the current
	/// status.
	/// </summary>
	public Camera GetCurCamera(){
		return curCamera;
	}
}
