/*
 * Exposes one public method that closes the running application through Unity's Application.Quit.
 */
using UnityEngine;

public class ApplicationManager : MonoBehaviour {

	public void Quit()
	{
		Application.Quit();
	}
}
