/*
 * Logs a message when a trigger or collision reaches this object; Start and Update do nothing.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class ExtraObjManager : MonoBehaviour {

  void Start() {

  }

  void Update() {

  }

  void OnTriggerEnter(Collider e) {
    Debug.Log("something hit me!");
  }

  void OnCollisionEnter(Collision e) {
    Debug.Log("something hit me!");
  }

}
