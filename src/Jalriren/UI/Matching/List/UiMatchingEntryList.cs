/*
 * Shows App.core's current matching list in pages of ENTRY_MAX_LOWS rows. insertList turns JSON
 * into a matching entry, filters it, appends it, updates the pager's page count and redraws. The
 * pager callback moves the offset and redraws. The constructor sets only _matchingVOs, so
 * _entryLows, _uiMatchingList and _entryPager must be assigned before these methods run.
 */
using System;
using System.Collections.Generic;

using LitJson;

using Jalriren.Core;
using Jalriren.VO;
using Jalriren.UI;

namespace Jalriren.UI.Matching.List
{
    public class UiMatchingEntryList
	{
		public const int ENTRY_MAX_LOWS = 10;

		private List<UIMatchingListLow> _entryLows;
		private List<MatchingVO> _matchingVOs;

        private UiMatchingList _uiMatchingList;
		
        private UiComPage _entryPager;

        private int _entryListOffset;

		public UiMatchingEntryList()
		{
			this._matchingVOs = App.core.currentMatchingList;
		}

		private void resetEntryList()
		{
			for(var i = 0; i < _entryLows.Count; i++)
			{
				_entryLows[i].reset();
			}
		}
		
		/// <summary>
		/// Returns false and adds nothing when the JSON builds no entry, when its owner is blocked,
		/// or when its area is not among the player's open areas. Returns true only after adding
		/// the entry.
		/// </summary>
		public bool insertList(JsonData json)
		{
			var vo = App.proxy.matchingProxy.buildMatchingVO(json);

			if(vo == null)
			{
				return false;
			}

			if (App.proxy.blockProxy.blocked(vo.owner_id))
			{
				return false;
			}

			bool hasSameAreaCode = false;
			for(int i = 0; i < App.core.playerVO.open_area_codes.Count; i++) {
				// The area code is turned into a string because open_area_codes holds strings.
				if(App.core.playerVO.open_area_codes[i] == vo.area_code.ToString()) {
					hasSameAreaCode = true;
					break;
				}
			}
			if(!hasSameAreaCode) {
				return false;
			}

			_matchingVOs.Add(vo);
			_entryPager.updateMaxPage(this.maxEntryPage());
			this.updateEntryList();
			return true;
		}
		
		public void updateEntryList()
		{
			if(!_uiMatchingList.windowOpen)
			{
				return;
			}
			
			// Fills all ten rows every time; rows past the end of the list get null.
			for(var j = 0; j < ENTRY_MAX_LOWS; j++)
			{
				var k = _entryListOffset + j;
				MatchingVO vo;
				
				if(k >= _matchingVOs.Count)
				{
					vo = null;
				}
				else
				{
					vo = _matchingVOs[k];
				}
				
				_entryLows[j].update(vo);
			}
		}

		private void entryPagerCallback(int page)
		{
			// Pages are 1-based: page 1 gives offset 0 and page 3 gives offset 20.
			this._entryListOffset = page * ENTRY_MAX_LOWS - ENTRY_MAX_LOWS;
			
			this.resetEntryList();
			
			this.updateEntryList();
		}

		/// <summary>
		/// Rounds up: 25 entries with 10 rows give 2 remainder 5, so 3 pages. 20 entries give 2
		/// pages, and 0 entries give 0 pages.
		/// </summary>
		private int maxPage(List<MatchingVO> targets, int maxLows)
		{
			var page = targets.Count / maxLows;
			
			if(targets.Count % maxLows == 0)
			{
				return page;
			}
			
			return page + 1;
		}

		private int maxEntryPage()
		{
			return this.maxPage(this._matchingVOs, ENTRY_MAX_LOWS);
		}
	}
}
