/*
 * Declares a MonoBehaviour whose constructor, Start and Update are empty.
 */
using UnityEngine;

public class ShikihimeCatalogSceneController : MonoBehaviour {
  public ShikihimeCatalogSceneController() {
  }

	void Start () {
	}
  
	void Update () {
	
	}
}
