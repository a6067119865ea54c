/*
 * Runs at most one tutorial per level as a step-by-step state machine driven from Update. Awake
 * caches and hides the prompt, operation and mask panels. It then picks the first unfinished
 * course that applies: shooting first, then moving a line-moving target, then wind when the
 * level's minWind is above zero. If none applies it destroys this object. Each course procedure
 * advances step on shooting status or a press or release, pausing play with coursePause and
 * resuming it with beginShoot. CourseOver sets the course's bit and destroys the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameCourseManager : MonoBehaviour {
  public ShootManager shootManager;
  public Text txtFlow;

  Image palCoursePrompt;
  Text txtCoursePrompt;

  Image palOperation;
  Image imgFinger;
  Image imgPoint;
  GameObject operatorObj;

  Image palCourseMask;

  int step;
  GameCourseData courseData;

  void Awake() {
    palCoursePrompt = transform.Find("palCoursePrompt").GetComponent<Image>();
    txtCoursePrompt = palCoursePrompt.transform.Find("txtCoursePrompt").GetComponent<Text>();
    palCoursePrompt.gameObject.SetActive(false);

    palOperation = transform.Find("palOperation").GetComponent<Image>();
    operatorObj = palOperation.transform.Find("operatioobj").gameObject;
    palOperation.gameObject.SetActive(false);
    imgFinger = operatorObj.transform.Find("imgFinger").GetComponent<Image>();
    imgPoint = operatorObj.transform.Find("imgPoint").GetComponent<Image>();
    // Centres the hint's circular motion on the operation panel.
    operatorObj.GetComponent<CircleMovement>().SetCircle(palOperation.transform.position);

    palCourseMask = transform.Find("palCourseMask").GetComponent<Image>();
    palCourseMask.gameObject.SetActive(false);

    // When no course applies, courseData stays unset and the object is destroyed.
    if (!CheckNeedCourse())
    {
      Destroy(gameObject);
    }
  }

  void Update() {
    if (courseData.id == (int)CourseIndex.shooting) {
      ShootingCourseProc();
    } else if (courseData.id == (int)CourseIndex.wind) {
      ShootWithWindCourseProc();
    } else if (courseData.id == (int)CourseIndex.move) {
      MoveBridleCourseProc();
    }
  }


  bool CheckNeedCourse()
  {
    // Completion bits are zero-based while course ids start at 1, hence the -1.
    if (!GameCourseDataManager.GetBitmapCourse((int)CourseIndex.shooting - 1))
    {
      courseData = GameCourseDataManager.GetCourseData((int)CourseIndex.shooting);
      step = 0;
      return true;
    }

    GameLevData gameLevData = GameDataManager.GetGameLevData();
    if (!GameCourseDataManager.GetBitmapCourse((int)CourseIndex.move - 1))
    {
      MoveType moveType = gameLevData.bridleMoveType;
      if (moveType == MoveType.line)
      {
        courseData = GameCourseDataManager.GetCourseData((int)CourseIndex.move);
        step = 0;
        return true;
      }
    }

    if (!GameCourseDataManager.GetBitmapCourse((int)CourseIndex.wind - 1))
    {
      if (gameLevData.minWind > 0)
      {
        courseData = GameCourseDataManager.GetCourseData((int)CourseIndex.wind);
        step = 0;
        return true;
      }
    }

    return false;
  }

  void ShowCoursePrompt() {
    palCoursePrompt.gameObject.SetActive(true);

    txtCoursePrompt.DOKill(false);
    // Callers increment step before calling, so step 1 shows steps[0].
    txtCoursePrompt.text = courseData.steps[step - 1].desc;
    Color tmpColor = txtCoursePrompt.color;
    tmpColor.a = 1f;
    txtCoursePrompt.color = tmpColor;
    // DOKill above stops the previous fade, and alpha is reset to 1 so each prompt restarts fully
    // visible before fading repeatedly.
    txtCoursePrompt.DOFade(0, 2f).SetEase(Ease.InQuad).SetLoops(100);
  }

  void ShowAimOperator() {
    palOperation.gameObject.SetActive(true);
  }

  void TouchPromp() {
    imgPoint.DOKill(false);
    Color tmpColor = imgPoint.color;
    tmpColor.a = 1f;
    imgPoint.color = tmpColor;
    imgPoint.DOFade(0, 1f).SetLoops(1000);
  }

  void MovePromp() {
    operatorObj.GetComponent<CircleMovement>().Move();
  }

  void CourseOver() {
    GameCourseDataManager.SetBitmapCourse(courseData.id - 1, true);
    GameCourseDataManager.SaveLoacalMapsetCourse();
    Destroy(gameObject);
  }

  void ShootingCourseProc() {
    if (step == 0) {
      // Step 0 waits for the player to start drawing, then freezes shooting until the prompt is
      // dismissed.
      if (shootManager.getShootStatus() == ShootStatus.drawArrow) {
        step = step + 1;
        shootManager.setShootStatus(ShootStatus.coursePause);
        ShowCoursePrompt();
      }
    } else if (step == 1) {
      // A release from either the mouse or a single touch counts.
      if (Input.GetMouseButtonUp(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended)) {
        step = step + 1;
        shootManager.beginShoot();
        ShowCoursePrompt();
        ShowAimOperator();
        TouchPromp();
      }
    } else if (step == 2) {
      if (Input.GetMouseButtonDown(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)) {
        step = step + 1;
        ShowCoursePrompt();
      }
    } else if (step == 3) {
      // Once the status has moved past drawing and aiming, the shot has gone and the course ends.
      if (shootManager.getShootStatus() != ShootStatus.drawArrow && shootManager.getShootStatus() != ShootStatus.aiming) {
        CourseOver();

      }
      // Releasing while the status is still drawArrow returns to step 2 and stops the circling
      // hint. Otherwise, while the player is not releasing, the hint keeps moving.
      if (Input.GetMouseButtonUp(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended)) {
        if (shootManager.getShootStatus() == ShootStatus.drawArrow) {
          step = step - 1;
          ShowCoursePrompt();
          TouchPromp();
          operatorObj.GetComponent<CircleMovement>().PauseMove();
        } else {
          CourseOver();
        }
      } else {
        MovePromp();
      }
    }

  }

  void MoveBridleCourseProc() {
    if (step == 0) {
      if (shootManager.getShootStatus() == ShootStatus.drawArrow) {
        step = step + 1;
        shootManager.setShootStatus(ShootStatus.coursePause);
        ShowCoursePrompt();
      }
    } else if (step == 1) {
      if (Input.GetMouseButtonUp(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended)) {
        shootManager.beginShoot();
        CourseOver();
      }
    }
  }

  void SetWindHighLight() {

    palCourseMask.gameObject.SetActive(true);
    // The wind text grows to double size and repeats. CloseWindHighLight kills this tween and
    // restores scale 1.
    txtFlow.rectTransform.DOScale(new Vector3(2, 2, 2), 1).SetEase(Ease.OutBack).SetLoops(1000);

  }
  void CloseWindHighLight() {
    palCourseMask.gameObject.SetActive(false);
    txtFlow.rectTransform.DOKill(false);
    txtFlow.rectTransform.localScale = new Vector3(1, 1, 1);
  }
  void ShootWithWindCourseProc() {
    if (step == 0) {
      if (shootManager.getShootStatus() == ShootStatus.drawArrow) {
        step = step + 1;
        shootManager.setShootStatus(ShootStatus.coursePause);
        ShowCoursePrompt();
        SetWindHighLight();
      }
    } else if (step == 1) {
      if (Input.GetMouseButtonUp(0) || (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended)) {
        shootManager.beginShoot();
        CloseWindHighLight();
        // The highlight is closed before CourseOver destroys this object.
        CourseOver();
      }
    }
  }


}
