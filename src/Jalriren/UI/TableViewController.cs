using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Jalriren.UI {
/// <summary>
/// A vertical list on a ScrollRect: one TableViewCell&lt;T&gt; per entry of tableData, stacked from
/// the top of the scroll content with the heights CellHeightAtIndex gives. Rows are clones of the
/// cellBase template (kept hidden), put under the content and reused by the next UpdateContents.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class TableViewController<T> : ViewController
{
	protected List<T> tableData = new List<T>();

	/// <summary>
	/// The row template; it carries the TableViewCell&lt;T&gt; subclass of the list.
	/// </summary>
	public GameObject cellBase;

	private ScrollRect cachedScrollRect;
	private readonly List<TableViewCell<T>> cells = new List<TableViewCell<T>>();

	/// <summary>
	/// Height of the row at index; subclasses give their row height.
	/// </summary>
	protected virtual float CellHeightAtIndex(int index)
	{
		return 0f;
	}

	/// <summary>
	/// Lays out one cell per entry of tableData from the top down, fills each through
	/// UpdateContent, hides the cells left over and sizes the content to the rows.
	/// </summary>
	public void UpdateContents()
	{
		if (cachedScrollRect == null)
		{
			cachedScrollRect = GetComponent<ScrollRect>();
		}
		RectTransform content = cachedScrollRect.content;
		cellBase.SetActive(false);

		int count = tableData.Count;
		float y = 0f;
		for (int i = 0; i < count; i++)
		{
			if (cells.Count <= i)
			{
				cells.Add(Instantiate(cellBase, content, false).GetComponent<TableViewCell<T>>());
			}
			TableViewCell<T> cell = cells[i];
			cell.gameObject.SetActive(true);
			cell.DataIndex = i;
			cell.Height = CellHeightAtIndex(i);
			cell.Top = new Vector2(0f, -y);
			cell.UpdateContent(tableData[i]);
			y += cell.Height;
		}
		for (int i = count; i < cells.Count; i++)
		{
			cells[i].gameObject.SetActive(false);
		}

		Vector2 size = content.sizeDelta;
		size.y = y;
		content.sizeDelta = size;
	}

	/// <summary>
	/// Disposes every row cell and destroys it; the next UpdateContents makes new ones.
	/// </summary>
	public void Dispose()
	{
		foreach (TableViewCell<T> cell in cells)
		{
			if (cell == null)
			{
				continue;
			}
			cell.Dispose();
			Destroy(cell.gameObject);
		}
		cells.Clear();
	}
}
} // Jalriren.UI
