/*
 * Shows a row of page markers, a highlight object and left/right arrows for a paged view. Awake
 * looks up the child objects and builds the markers. setTotalPage rebuilds them when the page
 * count changes. UpdateCurrentPage moves the highlight, toggles the arrows and notifies listeners
 * through onChangeCurrentPage. The highlight is parented under the current page's marker, so any
 * rebuild must detach it first.
 */
using UnityEngine;
using System;
using Jalriren.Util;
using UniRx;
using UnityEngine.UI;

namespace Jalriren.UI
{
    public class UIIndicator : MonoBehaviour
    {
        public bool _hidePages;
        public Transform _pagePrefab;
        public int _pageNum;

        private float DISTANCE_BETWEEN_PAGES = 80f;

        private GameObject _pages;
        private GameObject _pageOn;
        private int _currentPage;

        private GameObject _rightArrow;
        private GameObject _leftArrow;
        
        public int currentPage
        {   
			get { return _currentPage; }
		}

        public Action<int> onChangeCurrentPage;

        void Awake()
        {
            // Starting at -1 means the first UpdateCurrentPage call, even for page 0, is not
            // skipped by the same-page check.
            _currentPage = -1;
            _pages = transform.FindDeep("Pages", false);
            _pageOn = transform.FindDeep("PageOn", false);
            _rightArrow = transform.FindDeep("RightArrow", false);
            _leftArrow = transform.FindDeep("LeftArrow", false);

            if (_hidePages)
            {
                _pages.SetActive(false);
                _pageOn.SetActive(false);
            }
            else
            {
                setStartPage();
            }
            
        }

		/// <summary>
		/// Adds markers without clearing existing ones; setTotalPage clears the container before
		/// calling this.
		/// </summary>
		public void setStartPage()
		{
			if(_hidePages)
            {
                _pages.SetActive(false);
                _pageOn.SetActive(false);
                return;
            }

			// Markers are centered on x = 0. For an odd count of 3, -3 / 2 is -1 in integer
			// division, so the positions are -80, 0 and 80.
			if(_pageNum % 2 == 1)
			{
	            for( int tPage = 0; tPage < _pageNum; tPage++)
	            {
	                Transform tPageObject = Instantiate(_pagePrefab);
	                float tPosX = - _pageNum / 2 * DISTANCE_BETWEEN_PAGES + tPage * DISTANCE_BETWEEN_PAGES;
	                tPageObject.SetParent(_pages.transform,false);
	                RectTransform tRect = tPageObject as RectTransform;
	                tRect.anchoredPosition = new Vector2(tPosX, tRect.anchoredPosition.y);
	            }
			}
			else
			{
				// For an even count of 4, the first position is -40 - 80 * (2 - 1) = -120, giving
				// -120, -40, 40 and 120, so the middle gap straddles zero.
				for( int tPage = 0; tPage < _pageNum; tPage++)
	            {
	                Transform tPageObject = Instantiate(_pagePrefab);
	                float tPosX = -DISTANCE_BETWEEN_PAGES / 2 - DISTANCE_BETWEEN_PAGES * (_pageNum / 2 - 1 ) + tPage * DISTANCE_BETWEEN_PAGES;
	                tPageObject.SetParent(_pages.transform,false);
	                RectTransform tRect = tPageObject as RectTransform;
	                tRect.anchoredPosition = new Vector2(tPosX, tRect.anchoredPosition.y);
	            }
			}
		}
		
		public void setTotalPage(int totalPage)
		{
			_pageNum = totalPage;
			// The highlight is moved out of the markers' container first, so it is not destroyed
			// along with its marker parent.
			if (_pageOn != null && _pageOn.transform.IsChildOf(_pages.transform))
				_pageOn.transform.SetParent(_pages.transform.parent, false);
			for (int i = _pages.transform.childCount - 1; i >= 0; i--)
			{
				Transform tOldPage = _pages.transform.GetChild(i);
				// Destroy only takes effect at the end of the frame. Detaching first removes the
				// child from the container right away, so the new markers do not share child
				// indices with the old ones.
				tOldPage.SetParent(null, false);
				Destroy(tOldPage.gameObject);
			}
			setStartPage();
			// The highlight is reattached only if the current page still exists under the new
			// count.
			if (!_hidePages && _pageOn != null && _currentPage >= 0 && _currentPage < _pageNum)
			{
				_pageOn.transform.SetParent(_pages.transform.GetChild(_currentPage), false);
				(_pageOn.transform as RectTransform).anchoredPosition = Vector2.zero;
			}
		}

        public void UpdateCurrentPage(int page)
        {
            if(_pages == null || _pageOn == null || _rightArrow == null || _leftArrow == null) return;
            if (_currentPage == page) return;

            // The page is clamped after the same-page check, e.g. a request for 7 with 5 pages
            // becomes 4.
            page = Mathf.Clamp(page, 0, _pageNum - 1);
            _currentPage = page;

            if(page == 0) _leftArrow.SetActive(false);
            else _leftArrow.SetActive(true);
			// Each page change resets the arrow color to white and restarts any BlinkGraphic on
			// the arrow.
			_leftArrow.GetComponent<Image>().color = Color.white;
			BlinkGraphic leftArrowBlink = _leftArrow.GetComponent<BlinkGraphic>();
			if (leftArrowBlink != null) leftArrowBlink.Initialize ();

            if(page == _pageNum-1) _rightArrow.SetActive(false);
            else _rightArrow.SetActive(true);
			_rightArrow.GetComponent<Image>().color = Color.white;
			BlinkGraphic rightAroowBlink = _rightArrow.GetComponent<BlinkGraphic>();
			if (rightAroowBlink != null) rightAroowBlink.Initialize ();   

            // Listeners are called before the _hidePages check, so they fire even when the markers
            // are hidden.
            if (onChangeCurrentPage != null) onChangeCurrentPage(_currentPage);

            
			if(_hidePages) return;
            
            for( int i = 0; i < _pageNum; i++)
            {
                if(page == i)
                {
                    _pageOn.transform.SetParent(_pages.transform.GetChild(i),false);
                    (_pageOn.transform as RectTransform).anchoredPosition = Vector2.zero;
                    break;
                }
            }
            
        }


    }
}
