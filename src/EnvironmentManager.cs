/*
 * Keeps the level's current wind and applies it to objects. Awake reads the level's wind range,
 * picks a random strength and side, and shows them on the UI. After that, other code calls
 * AddWindOffset each interval to drift an object sideways, or AddWindImpulse to push a rigidbody
 * once. windForce holds the strength, rounded down to one decimal, and windDirection holds the
 * side separately.
 */
using UnityEngine;
using UnityEngine.UI;

//外部环境对象的管理
public class EnvironmentManager : MonoBehaviour {
  public WindDirection windDirection;
  public Text txtWindForce;
  public Image imgWindForce;
  [Header("Impulse of the wind trend to move")]
  public float windImpulse;

  public float minWind = 1.0f;
  public float maxWind = 2.0f;
  float windOffset;
  float windForce;

  GameUiManger gameUiManager;

  /// <summary>
  /// In challenge mode, round 0 sets maxWind to 0/3+1 = 1, which replaces the level's maxWind.
  /// </summary>
  void Awake() {
    GameLevData gameLevData = GameDataManager.GetGameLevData();
    this.minWind = gameLevData.minWind;
    this.maxWind = gameLevData.maxWind;
    gameUiManager = GameObject.Find("GameUiController").GetComponent<GameUiManger>();
    if(GameDataManager.gameMode == GameMode.challenge)
      resetWindForceForChallenge(0);
    else
      resetWindForce();
  }

  public void AddWindOffset(GameObject obj, float time) {
    EquipData curArrowData = EquipDataManager.GetCurEquipData(EquipType.arrow);
    float windResistance = EquipDataManager.GetEquipPropData(curArrowData, PropType.windResistance);
    // The current arrow's windResistance is taken off the wind's magnitude and clamped at zero.
    // For example, windForce 1.5 with resistance 0.5 gives offset 1.0, and resistance 2 gives 0.
    float offset = Mathf.Abs(windForce) - windResistance;
    if (offset < 0) {
      offset = 0;
    }

    // Zero wind is handled separately because the sign term below divides by Mathf.Abs(windForce).
    if (windForce == 0) {
      windOffset = 0;
    } else {
      
      // windForce / |windForce| is +1 or -1, so the drift keeps windForce's sign while its size is
      // the reduced offset scaled by the global coefficient.
      windOffset = (offset * windForce / Mathf.Abs(windForce)) * GameConfig.windCoefficient; 
    }

    Vector3 offsetVec;
    // Multiplying by time makes the move a distance for this interval, so callers should pass the
    // elapsed time since the last call.
    if (windDirection == WindDirection.right)
      offsetVec = Vector3.right * windOffset * time;
    else
      offsetVec = Vector3.left * windOffset * time;

    obj.transform.position = obj.transform.position + offsetVec;
  }

  //增加一个风的冲量
  public void AddWindImpulse(Rigidbody rb) {
    // The impulse uses the raw windForce with no arrow resistance, and it overwrites the inspector
    // value of windImpulse.
    windImpulse = windForce * GameConfig.windCoefficient;
    Vector3 windVector;
    if (windDirection == WindDirection.right)
      windVector = Vector3.right;
    else
      windVector = Vector3.left;

    rb.AddForce(windVector * windImpulse, ForceMode.Impulse);
  }

  public void ShowWindFore() {
    this.txtWindForce.text = windForce.ToString();
    // The enum value times 180 turns the icon about Y: 0 leaves it unrotated and 1 flips it 180
    // degrees.
    Vector3 imgRoteat = new Vector3(0f, (int)windDirection * 180, 0f);
    imgWindForce.transform.rotation = Quaternion.Euler(imgRoteat);
  }

  public void resetWindForce() {
    windForce = Random.Range(minWind, maxWind);
    // Floors to one decimal, so 1.37 becomes 1.3.
    windForce = Mathf.Floor(windForce * 10.0f) / 10.0f;
    if (windForce == 0)
      windDirection = WindDirection.right;
    else
      windDirection = (WindDirection)(Random.Range(0, 2));
    
    ShowWindFore();
  }

  public void resetWindForceForChallenge(int round) {
    // Integer division raises the cap every three rounds: rounds 0–2 give 1 and rounds 3–5 give 2,
    // limited by GameConfig.maxWindInChallenge. minWind stays as the level set it.
    maxWind = round / 3 + 1;
    if (maxWind > GameConfig.maxWindInChallenge)
      maxWind = GameConfig.maxWindInChallenge;
    windForce = Random.Range(minWind, maxWind);
    windForce = Mathf.Floor(windForce * 10.0f) / 10.0f;
    if(windForce == 0)
      windDirection = WindDirection.right;
    else
      windDirection = (WindDirection)(Random.Range(0, 2));

    ShowWindFore();
  }

}
