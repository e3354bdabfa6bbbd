/*
 * Lets the player arrange stamps into three panels of eight slots each, then save them back to
 * CustomizeStamp. The panel layouts are copied into working lists at start-up. The stamp list
 * shows every master stamp that needs no possession or whose item the player owns. Pressing a list
 * button spawns a draggable icon, and ending a drag updates both the slot ids and the slot icon
 * objects of the shown panel, then refreshes the "already placed" overlays. Initialize must run
 * first, and the edits only reach CustomizeStamp when OnClickSaveButton runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalriren;
using Jalriren.Core;
using Jalriren.UI;
using Jalriren.Sound;
using Jalriren.VO;
using Jalriren.Battle.UI;
using Scenes.School.Raidmatching;
using UniLinq;

namespace Jalriren.SceneController {
public class CustomizeStampWindow : WindowBase
{
    /// <summary>
    /// One list per panel, indexed by slot; -1 marks an empty slot. UpdateStampPanel reads eight
    /// entries, so each list needs at least eight.
    /// </summary>
    private List<List<int>> _stampPanelList = new List<List<int>>();
    /// <summary>
    /// Slot index to the icon object for the panel currently shown, or null when the slot is empty;
    /// it is rebuilt whenever the panel changes.
    /// </summary>
    private Dictionary<int, GameObject> _stampPanelGOs = new Dictionary<int, GameObject>();
    /// <summary>
    /// Codes of owned important items of type 600, used to decide which stamps need possession to
    /// be listed.
    /// </summary>
    private List<int> _stampItemCodeList = new List<int>();
    private List<StampVO> _stampMasters = new List<StampVO>();
    /// <summary>
    /// Stamp list button index (page * 12 + position) to the master's index value, which is the id
    /// used in the panels.
    /// </summary>
    private Dictionary<int, int> _stampList = new Dictionary<int, int>();
    public const int PAGE_WIDTH = 600;
    
    public const int STAMP_SIZE = 110;

    public const int SPACE_WIDTH = 30;

    public const int SPACE_HEIGHT = 20;

    public const int LIST_PAGE_NUM = 4;

    public const int STAMP_MAX_IN_PAGE = 12;

    [SerializeField]
    private GameObject _tabGroupGO;

    [SerializeField]
    private GameObject _stampListContent;

    [SerializeField]
    private GameObject _pageIconsGO;

    [SerializeField]
    private Sprite[] _pageImages;

    [SerializeField]
    private GameObject _dragIconGroup;

    [SerializeField]
    private GameObject _dragIcon;

    private GameObject _currentSelectStampGO;

    /// <summary>
    /// One-based panel number, kept in 1..3, and used directly in the "Page" child names.
    /// </summary>
    private int _currentStampPanelIndex = 1;
    /// <summary>
    /// Previous panel number so its page icon can be reset; -1 until the first move.
    /// </summary>
    private int _beforeStampPanelIndex = -1;

    
    public void Initialize()
    {
        for (int i = 0; i < _tabGroupGO.transform.childCount; i++)
        {
            // Copied per iteration so each tab delegate captures its own index rather than the
            // final loop value.
            int tmpIndex = i;

            _tabGroupGO.transform.GetChild(tmpIndex).GetComponent<SpriteChangeTab>().onSelectedFunction = delegate
            {
                MoveStampListToOptionalIndex(tmpIndex);
                _tabGroupGO.GetComponent<TabGroup>().SetOptionalTabSelected(tmpIndex);
                GetComponent<SEContainer>().PlaySEByName("tabclick");
            };
        }

        // StampPanelInit must run before StampListInit, because the list overlays ask
        // IsStampInPanel, which reads the panel lists.
        _tabGroupGO.GetComponent<TabGroup>().SetOptionalTabSelected(0);
        SetStampPanelPageIcon();
        StampPanelInit();
        StampListInit();
    }

    public void OnClickRightArrow()
    {
        MoveStampPanel();
    }

    public void OnClickLeftArrow()
    {
        MoveStampPanel(false);
    }

    public void MoveStampPanel(bool right = true)
    {
        _beforeStampPanelIndex = _currentStampPanelIndex;
        // Wraps around both ways: right from 3 goes to 1, and left from 1 goes to 3.
        if (right)
        {
            _currentStampPanelIndex++;
            if (_currentStampPanelIndex > 3)
            {
                _currentStampPanelIndex = 1;
            }
        }
        else
        {
            _currentStampPanelIndex--;
            if (_currentStampPanelIndex < 1)
            {
                _currentStampPanelIndex = 3;
            }
        }

        SetStampPanelPageIcon();
        UpdateStampPanel();
    }

    public void StampPanelInit()
    {
        // Copies are taken so drags edit only this window's lists until save. Each call appends
        // three more lists.
        _stampPanelList.Add(new List<int>(CustomizeStamp.Instance.stampList1));
        _stampPanelList.Add(new List<int>(CustomizeStamp.Instance.stampList2));
        _stampPanelList.Add(new List<int>(CustomizeStamp.Instance.stampList3));
        UpdateStampPanel();
    }

    public void UpdateStampPanel()
    {
        // All slot icons are destroyed and recreated from the ids of the current panel.
        foreach (Transform icon in _dragIconGroup.transform)
        {
            Destroy(icon.gameObject);
        }

        for (var i = 0; i < 8; i++)
        {
            int id = _stampPanelList[_currentStampPanelIndex - 1][i];
            if (id == -1)
            {
                _stampPanelGOs[i] = null;
                continue;
            }

            Transform icon = Instantiate(_dragIcon).transform;
            icon.SetParent(_dragIconGroup.transform);
            // Slot i sits in column i % 4 and row i / 4, with row 0 on top. For example, i = 5
            // gives x = 140 * 1.5 = 210 and y = 130 * (1.5 - 1) = 65.
            icon.transform.localPosition = new Vector3((STAMP_SIZE + SPACE_WIDTH) * (i % 4 + 0.5f), (STAMP_SIZE + SPACE_HEIGHT) * (1.5f - i / 4));
            icon.transform.localScale = new Vector3(1, 1, 1);
            var dragIcon = icon.GetComponent<DragStampIcon>();
            dragIcon.SetStampData(id, GetStampTextureFromId(id));
            dragIcon.SetDragIcon(() => OnStartDragStampIconCallBack(icon), () => OnEndDragStampIconCallBack(icon));
            _stampPanelGOs[i] = icon.gameObject;
        }
    }

    public void StampListInit()
    {
        //持っているアイコン取得
        _stampItemCodeList = App.core.importantItemVOs.Where(a => a.item_type == 600).Select(a => a.code).ToList();
        //アイコンマスターの取得
        _stampMasters = App.core.stampMasters.Where(a => a.need_possession == 0 || _stampItemCodeList.Contains(a.item_code)).ToList();

        for (int i = 0; i < LIST_PAGE_NUM; i++)
        {
            var page = _stampListContent.transform.FindChild("Page" + (i + 1));
            for (int j = 0; j < STAMP_MAX_IN_PAGE; j++)
            {
                var button = page.GetChild(j);
                // Four pages of 12 buttons give at most 48 stamps. At the first index past the
                // masters the whole method returns, leaving later buttons as they were.
                int index = i * STAMP_MAX_IN_PAGE + j;
                if (index >= _stampMasters.Count)
                {
                    return;
                }

                button.gameObject.SetActive(true);
                _stampList[index] = _stampMasters[index].index;
                var sprite = GetStampTextureFromId(_stampList[index]);
                button.GetComponent<Image>().sprite = sprite;
                // The overlay is shown when the stamp is already in any of the three panels.
                // OnClickStampList uses it to refuse a second copy.
                button.FindDeep("Modal").SetActive(IsStampInPanel(_stampList[index]));

                var entry = new EventTrigger.Entry();
                entry.eventID = EventTriggerType.PointerDown;
                // The id is looked up in _stampList when the press happens, using this iteration's
                // own index.
                entry.callback.AddListener((data) => OnClickStampList(button.gameObject, _stampList[index], sprite));
                button.GetComponent<EventTrigger>().triggers.Add(entry);
            }
        }
    }

    public bool IsStampInPanel(int id)
    {
        // Checks all three panels, not only the one shown, so a stamp can be placed once across
        // the whole set.
        foreach (List<int> panel in _stampPanelList)
        {
            if (panel.Contains(id))
            {
                return true;
            }
        }
        return false;
    }

    public void UpdateStampList()
    {
        // Same walk as StampListInit, but it only refreshes the overlays after the panels change.
        for (int i = 0; i < LIST_PAGE_NUM; i++)
        {
            var page = _stampListContent.transform.FindChild("Page" + (i + 1));
            for (int j = 0; j < STAMP_MAX_IN_PAGE; j++)
            {
                var button = page.GetChild(j);
                int index = i * STAMP_MAX_IN_PAGE + j;
                if (index >= _stampMasters.Count)
                {
                    return;
                }
                button.FindDeep("Modal").SetActive(IsStampInPanel(_stampList[index]));
            }
        }
    }

    public void SetStampPanelPageIcon()
    {
        // _pageImages[0] marks the current panel and _pageImages[1] the one just left.
        _pageIconsGO.transform.FindChild("Page" + _currentStampPanelIndex).GetComponent<Image>().sprite = _pageImages[0];
        if (_beforeStampPanelIndex != -1)
        {
            _pageIconsGO.transform.FindChild("Page" + _beforeStampPanelIndex).GetComponent<Image>().sprite = _pageImages[1];
        }
    }

    public void MoveStampListToOptionalIndex(int index)
    {
        // Shifts the list content by whole pages: index 2 gives x = -1200.
        _stampListContent.GetRectTransform().anchoredPosition = new Vector2(-index * PAGE_WIDTH, 0);
    }

    public void OnClickStampList(GameObject button, int id, Sprite texture)
    {
        if (button.FindDeep("Modal").activeSelf) {
            return;
        }
        Transform icon = Instantiate(_dragIcon).transform;
        icon.SetParent(_dragIconGroup.transform);
        icon.transform.position = Input.mousePosition;
        var dragIcon = icon.GetComponent<DragStampIcon>();
        dragIcon.SetStampData(id, texture);
        // The new icon is passed attach = true, which is not used for panel icons. When its drag
        // ends, it is handled like any other icon.
        dragIcon.SetDragIcon(() => OnStartDragStampIconCallBack(icon), () => OnEndDragStampIconCallBack(icon), true);
    }

    public void SetTabSelected(int index)
    {
        _tabGroupGO.GetComponent<TabGroup>().SetOptionalTabSelected(index);
    }

    public void OnStartDragStampIconCallBack(Transform icon)
    {
        icon.FindChild("Frame").GetComponent<Image>().enabled = true;
        icon.SetAsLastSibling();
        GetComponent<SEContainer>().PlaySEByName("stamp");
    }

    public void OnEndDragStampIconCallBack(Transform icon)
    {
        DragStampIcon dragIcon = icon.GetComponent<DragStampIcon>();
        float x = icon.localPosition.x, y = icon.localPosition.y;
        bool shrink = false;

        // A drop outside the 0..sizeDelta box of the icon group, in local coordinates, removes the
        // stamp from the panel.
        if (x < 0 || _dragIconGroup.GetRectTransform().sizeDelta.x < x ||
            y < 0 || _dragIconGroup.GetRectTransform().sizeDelta.y < y)
        {
            shrink = true;
        }

        // The stamp's current slot in the shown panel, or -1 when the icon came from the stamp
        // list.
        int oldIndex = _stampPanelList[_currentStampPanelIndex - 1].IndexOf(dragIcon.id);

        if (oldIndex != -1)
        {
            _stampPanelList[_currentStampPanelIndex - 1][oldIndex] = -1;
            // When that slot holds a different object than the one dragged, that object is
            // destroyed.
            if (_stampPanelGOs[oldIndex] != icon.gameObject) {
                Destroy(_stampPanelGOs[oldIndex]);
            }
            _stampPanelGOs[oldIndex] = null;
        }

        if (shrink)
        {
            dragIcon.ShrinkAndDestroy();
        }
        else
        {
            icon.scaleTo(0.1f, 1f);
            icon.FindChild("Frame").GetComponent<Image>().enabled = false;
            int dropIndex = GetIndexFromLocalPosition(x, y);
            icon.localPosition = GetLocalPositionFromIndex(dropIndex);

            // Dropping on an occupied slot swaps the two stamps when the dragged one came from a
            // slot. A stamp from the list replaces the occupant instead. Dropping back on its own
            // slot finds it already emptied above and just places it again.
            if (_stampPanelList[_currentStampPanelIndex - 1][dropIndex] != -1)
            {
                if (oldIndex != -1)
                {
                    _stampPanelList[_currentStampPanelIndex - 1][oldIndex] = _stampPanelList[_currentStampPanelIndex - 1][dropIndex];
                    _stampPanelGOs[dropIndex].transform.localPosition = GetLocalPositionFromIndex(oldIndex);
                    _stampPanelGOs[oldIndex] = _stampPanelGOs[dropIndex];
                }
                else
                {
                    Destroy(_stampPanelGOs[dropIndex]);
                }
            }
            _stampPanelList[_currentStampPanelIndex - 1][dropIndex] = dragIcon.id;
            _stampPanelGOs[dropIndex] = icon.gameObject;
        }
        // Refreshes the overlays, so removed stamps become pickable again and placed ones are
        // blocked.
        UpdateStampList();
    }

    private int GetIndexFromLocalPosition(float x, float y)
    {
        // Inverse of GetLocalPositionFromIndex. For example, x = 210 and y = 65 give floor(1.5) +
        // 4 * (1 - floor(0.5)) = 1 + 4 = slot 5.
        return Mathf.FloorToInt(x / (STAMP_SIZE + SPACE_WIDTH)) + 4 * (1 - Mathf.FloorToInt(y / (STAMP_SIZE + SPACE_HEIGHT)));
    }

    private Vector2 GetLocalPositionFromIndex(int index)
    {
        return new Vector2((index % 4 + 0.5f) * (STAMP_SIZE + SPACE_WIDTH), (1.5f - index / 4) * (STAMP_SIZE + SPACE_HEIGHT));
    }

    public Sprite GetStampTextureFromId(int id)
    {
        return GetComponent<RaidStampAsset>().GetStampSprite(id);
    }

    public void OnClickSaveButton()
    {
        // The working lists are assigned themselves rather than copies, and then persisted before
        // the window closes.
        CustomizeStamp.Instance.stampList1 = _stampPanelList[0];
        CustomizeStamp.Instance.stampList2 = _stampPanelList[1];
        CustomizeStamp.Instance.stampList3 = _stampPanelList[2];
        CustomizeStamp.Instance.Save();
        AnimationClose();
    }

    public void OnClickCloseButton()
    {
        AnimationClose();
    }

    protected override void Dispose()
    {
        base.Dispose();
        Destroy(gameObject);
    }
}
}
