/*
 * On Start, tweens each child SpriteRenderer's material "_Color" from red back to its current
 * value over one second with linear easing, repeating without end (-1 iterations). Children are
 * collected only once, so sprites added later are not tweened.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Jalriren.Battle.Unit
{
	public class DamageEffect : MonoBehaviour
	{
		GoTweenConfig _config;

		private void Start()
		{
			_config = new GoTweenConfig();

			_config.setEaseType(GoEaseType.Linear);
			_config.materialColor(Color.red,"_Color",false);
			_config.setIterations(-1);

			ChangeColor();
		}

		private void Update()
		{
		}

		private void ChangeColor()
		{
			var spriteRenderers 
				= GetComponentsInChildren<SpriteRenderer>();

			foreach (SpriteRenderer spriteRenderer in spriteRenderers){
				Go.from(spriteRenderer,1f,_config);
			}
		}
	}
}
