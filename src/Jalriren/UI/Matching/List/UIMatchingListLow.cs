/*
 * Stands for one row of the matching list; update and reset have empty bodies, so calls to them
 * change nothing.
 */
using UnityEngine;
using System.Collections.Generic;


using Jalriren.Util;
using Jalriren.VO;
using Jalriren.Core;

namespace Jalriren.UI.Matching.List
{
    public class UIMatchingListLow
	{
        public UIMatchingListLow()
		{
		}
		
		public void update(MatchingVO vo)
		{
		}
		
		public void reset()
		{

		}
	}
}
