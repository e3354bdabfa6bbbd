/*
 * Base class for 3D-layer chips: Initialize names the object and places it in parent-local space,
 * and Execute does nothing until overridden.
 */
using UnityEngine;

// キャラベース
// 3Dレイヤの物
public class NVObject3d : MonoBehaviour {
	// 初期化関数
	public void Initialize(string name, Vector3 position, Quaternion rotation) {
		gameObject.name = name;
		transform.localPosition = position;
		transform.localRotation = rotation;
	}

	// 実行関数
	public virtual void Execute() { }
}
