using UnityEngine;

/// <summary>
/// The arrow prefab's component: in flight the arrow spins about its own flight (z) axis; once it
/// sticks it stays as it is.
/// </summary>
public class ArrowObj : MonoBehaviour {

    // Degrees a second about the arrow's z axis.
    public float rotateSpeed = 720f;

    private bool isRotating = false;

    void Update()
    {
        if (isRotating)
        {
            transform.Rotate(new Vector3(0, 0, rotateSpeed * Time.deltaTime), Space.Self);
        }
    }

    // Called when the arrow leaves the bow.
    public void StartRotaion()
    {
        isRotating = true;
    }

    // Called when the arrow sticks in the target or in anything else.
    public void StopRotaion()
    {
        isRotating = false;
    }
}
