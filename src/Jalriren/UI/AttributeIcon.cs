/*
 * Sets a child Text named "AttributeText" to a single-character label for a numeric attribute
 * code. Codes 0–3, 10–12, 20 and 21 each have their own character. Any other code leaves the text
 * unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI
{
	public class AttributeIcon : MonoBehaviour
	{
		private Text _attributeText;

		private void Awake()
		{
			// Runs in Awake, so the label is found before SetAttributeIcon can be called on a new
			// instance.
			_attributeText = transform.FindDeep("AttributeText").GetComponent<Text>();
		}

		public void SetAttributeIcon( int attribute )
		{
			if(attribute == 1) { _attributeText.text = "打";}
			else if(attribute == 2) { _attributeText.text = "斬"; }
			else if(attribute == 3) { _attributeText.text = "突"; }
			else if(attribute == 10) { _attributeText.text = "火"; }
			else if(attribute == 11) { _attributeText.text = "水"; }
			else if(attribute == 12) { _attributeText.text = "風"; }
			else if(attribute == 20) { _attributeText.text = "聖"; }
			else if(attribute == 21) { _attributeText.text = "呪"; }
			else if(attribute == 0) { _attributeText.text = "無"; }
		}
	}
}
