/*
 * Creates a textured quad under this object, tilted 60°, drawn with an additive shader on the
 * "Character" sorting layer with its collider disabled, and spins it each frame. Init must run
 * before Show, Hide or the mask methods, since they all use the quad.
 */
using Jalriren.Core;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Jalriren.Battle.Unit
{
	public class OwnPartyEffect : MonoBehaviour
	{
		private GameObject go;

		public void Init(Texture a_texture)
		{
			this.go = GameObject.CreatePrimitive(PrimitiveType.Quad);
			this.go.name = "OwnPartyEffect";
			this.go.transform.Rotate(new Vector3(60f,0f,0f));
			this.go.transform.SetParent(this.transform,false);
			this.go.GetComponent<MeshRenderer>().sortingLayerName = "Character";
			this.go.GetComponent<MeshRenderer>().sortingOrder = 0;
			this.go.GetComponent<MeshCollider>().enabled = false;

			// Throws when the shader cannot be found, for example when it is not included in the
			// build.
			Shader shader = Shader.Find("Sprites/ZTestOff/Additive");
			if (!shader){
				throw new Exception("[OwnPartyEffect] shader == null");
			}
			Material material = new Material(shader);
			material.mainTexture = a_texture;
			this.go.GetComponent<MeshRenderer>().material = material;
		}

		private void Update()
		{
			if (this.go != null){
				// The turn is per frame, not scaled by time: at 60 fps that is 120° per second.
				this.go.transform.Rotate(new Vector3(0f,0f,-2f));
			}
		}

		public void Show()
		{
			this.enabled = true;
			this.go.SetActive (true);
		}

		public void Hide()
		{
			// Disabling the component also stops the spin in Update.
			this.enabled = false;
			this.go.SetActive (false);
		}

		public void StartMask()
		{
			// The mask halves both the color and the alpha.
			this.go.GetComponent<MeshRenderer>().material.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 0.5f));
		}

		public void StopMask()
		{
			this.go.GetComponent<MeshRenderer>().material.SetColor("_Color", Color.white);
		}
	}
}
