/*
 * A category header toggle in a ToggleGroup. Turning it on sends its title to the info callback,
 * sends its cursor and content to the description callback, and plays a sound. Any change of the
 * toggle shows or hides its items. CribNotesWindow calls Initialize and CreateItems after
 * instantiating it, and Start then writes the title into the child Text.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalriren.Sound;
using System;
using System.Collections.Generic;
using Jalriren.VO;

namespace Scenes.School.CribNotes
{
	public class CribNotesCategory : MonoBehaviour
	{
		[SerializeField]
		GameObject ItemPrefab;

		[SerializeField]
		GameObject Cursor;
		
		[SerializeField]
		SEContainer SelectSE;
		
		List<CribNotesItem> _items;

		Toggle _toggle;
		
		string _title;

		string _content;
		
		Action<string> _infoAction;
		
		Action<GameObject, string> _descAction;

		void Awake()
		{
			_toggle = GetComponent<Toggle>();
			_toggle.onValueChanged.AddListener(OnToggleChange);
			_items = new List<CribNotesItem>();
		}
		
		void Start()
		{
			Text text = GetComponentInChildren<Text>();
			if(text != null)
			{
				text.text = _title;
			}

			this.Cursor.SetActive(false);
		}
		
		public void Initialize(ToggleGroup grp, string title, string content, Action<string> infoFunc, Action<GameObject,string> descFunc)
		{
			// Uses the _toggle fetched in Awake, so the component must have woken before this
			// call.
			_toggle.group = grp;
			_title = title;
			_content = content;
			_infoAction = infoFunc;
			_descAction = descFunc;
		}

		public List<CribNotesItem> CreateItems(List<CribVO> cribV0List, Action<GameObject,string> descFunc)
		{
			foreach(CribVO cribVO in cribV0List)
			{
				CribNotesItem item = Instantiate(ItemPrefab).GetComponent<CribNotesItem>();
				item.Initialize(cribVO.title, cribVO.content, descFunc);
				_items.Add(item);
			}
			// Returns the internal list, so a second call would return the items from both calls;
			// the items are not parented here.
			return _items;
		}
		
		public void OnToggleChange(bool flag)
		{
			if(flag)
			{
				_infoAction(_title);
				_descAction(this.Cursor, _content);
				SelectSE.PlaySE();
			}
			// Items open when the toggle turns on and collapse when it turns off, including when
			// the group switches to another category.
			foreach( CribNotesItem item in _items)
			{
				item.Show(flag);
			}
		}
	}
}
