/*
 * Builds a row of up to three attribute icons from a prefab as children of this object. SetAttr
 * takes the first attribute of each bonus list, or 0 when a list is empty. CreateAttrIcons always
 * makes the first icon, even for 0, but adds the second and third only for nonzero codes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalriren.UI
{
    public class AttributeIconsComplex : MonoBehaviour
    {
        public Transform _attributeIcon;
        private const int ICON_SIZE = 16;
		private const int INTERVAL_X = 35;

        public void SetAttr( List<int> bonus1_attrs,  List<int> bonus2_attrs,  List<int> bonus3_attrs )
		{
			int attr1 = (bonus1_attrs.Count <= 0) ? 0 : bonus1_attrs[0];
			int attr2 = (bonus2_attrs.Count <= 0) ? 0 : bonus2_attrs[0];
			int attr3 = (bonus3_attrs.Count <= 0) ? 0 : bonus3_attrs[0];
			CreateAttrIcons(attr1, attr2, attr3);
		}

		public void CreateAttrIcons( int attr1, int attr2, int attr3)
		{
			// The first icon keeps the prefab's own position, since no position is passed.
			var bonus1_iconTransform = (Transform)Instantiate( _attributeIcon );
			AddIcon(bonus1_iconTransform, attr1);

			if(attr2 != 0)
			{
				// Placed at x = 35*1 + 16 = 51; the third goes to 35*2 + 16 = 86, even when the
				// second was skipped.
				var bonus2_iconTransform = (Transform)Instantiate( _attributeIcon, new Vector3( INTERVAL_X * 1.0f + 16, 0, 0 ), Quaternion.identity );
				AddIcon(bonus2_iconTransform, attr2);
			}

			if(attr3 != 0)
			{
				var bonus3_iconTransform = (Transform)Instantiate( _attributeIcon, new Vector3( INTERVAL_X * 2.0f + 16, 0, 0 ), Quaternion.identity );
				AddIcon(bonus3_iconTransform, attr3);
			}
		}

		private void AddIcon( Transform icoTransform, int attr )
		{
			// With worldPositionStays false, the position given to Instantiate becomes the local
			// position under this transform.
			icoTransform.SetParent( this.transform, false );
			var attributeIconScript = icoTransform.GetComponent<AttributeIcon>();
			attributeIconScript.SetAttributeIcon(attr);
		}
    }
}
