/*
 * When a non-empty appIdentifier differs from Application.identifier, Start destroys
 * scriptsGameObject and quits.
 */
using UnityEngine;

public class SecurityManager : MonoBehaviour {

	public GameObject scriptsGameObject;
	public string appIdentifier;


	void Start () {

		if (appIdentifier != string.Empty &&
			appIdentifier != Application.identifier) {
			Destroy (scriptsGameObject);
			Application.Quit ();
		}
	}


}
