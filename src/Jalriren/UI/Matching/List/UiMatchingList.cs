/*
 * Holds the read-only window-open flag that UiMatchingEntryList checks before redrawing rows;
 * update has an empty body.
 */
using UnityEngine;
using System.Collections.Generic;

using Jalriren.Core;
using Jalriren.VO;

namespace Jalriren.UI.Matching.List
{
    public class UiMatchingList
	{
		private bool _windowOpen;

		public UiMatchingList()
		{
		}
		
		public bool windowOpen
		{
			get
			{
				return this._windowOpen;
			}
		}

		public void update(MatchingVO vo)
		{
		}
	}
}
