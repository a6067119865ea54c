using UnityEngine;

public class Mountain : MonoBehaviour {

 

	// Use this for initialization
	void Start () {

        MeshRenderer oMeshRender = GetComponent<MeshRenderer>();
        // Queue 2800 is between opaque geometry (2000) and transparent (3000), so it draws after
        // other opaque objects.
        oMeshRender.material.renderQueue = 2800;

    }
	
	// Update is called once per frame
	void Update () {
        
    }
}
