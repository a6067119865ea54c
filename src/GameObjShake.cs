using UnityEngine;


//抖动特效
[RequireComponent(typeof(Transform))]
public class GameObjShake : MonoBehaviour
{
    // Transform of the camera to shake. Grabs the gameObject's transform
    // if null.
    public Transform camTransform;

    // How long the object should shake for.
    public float shake = 0f;

    // Amplitude of the shake. A larger value shakes the camera harder.
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;

    public float frame = 1.0f;
    Vector3 originalPos;

    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }

    void OnEnable()
    {
        // Records the rest position so the shake can return to it.
        originalPos = camTransform.localPosition;
    }

    public void BeginShake(float duration)
    {
        shake = duration;
        // Re-reads the position so a moved object shakes around where it now is.
        originalPos = camTransform.localPosition;
    }

    void Update()
    {
        if (shake > 0)
        {
            // Offsets span -shakeAmount to +shakeAmount per axis, around the rest place.
            Vector3 randomVec = new Vector3((Random.value * 2 - 1) * shakeAmount, (Random.value * 2 - 1) * shakeAmount, 0);
            randomVec = randomVec * frame;
            camTransform.localPosition = originalPos + randomVec;

            // Duration counts down in seconds scaled by decreaseFactor.
            shake -= Time.deltaTime * decreaseFactor;
            // Back at the rest place once the shake ends; while idle the object is left free to move.
            if (shake <= 0)
                camTransform.localPosition = originalPos;
        }
        else
        {
            shake = 0f;
        }
    }

}
