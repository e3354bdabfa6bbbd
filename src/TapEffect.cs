/*
 * Moves this object to Input.mousePosition whenever the first touch begins and restarts the
 * TapEffectStart animation from its start. Show and Hide switch its Image on and off.
 */
using UnityEngine;
using UnityEngine.UI;

public class TapEffect : MonoBehaviour {

	public TapEffect() {
	}

	// Update is called once per frame
	void Update () {
		if(Input.touchCount > 0){
			if(Input.touches[0].phase == TouchPhase.Began) {
				this.gameObject.transform.position = Input.mousePosition;
				GetComponent<Animator>().Play("TapEffectStart", 0, 0 );
			}
		}
	}

	public void Show() {
		GetComponent<Image> ().enabled = true;
	}

	public void Hide() {
		GetComponent<Image> ().enabled = false;
	}
}
