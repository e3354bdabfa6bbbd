/*
 * Builds scroll lists in code and checks how TableViewController lays out, reuses and disposes
 * their cells. MakeList wires a view, its content and a cell template; each view's Init hands it a
 * list of exchange entries; the tests then read the content's children in order.
 */
using System.Collections.Generic;
using Jalriren.UI;
using Jalriren.VO;
using Scenes.School.ExchangeItemList;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Jalriren.Tests
{
	// The scroll lists (quests, exchanges, friends, ...) stack one cell per entry under the
	// ScrollRect's content, from the top down.
	public class TableViewControllerTests
	{
		/// <summary>
		/// Keeps the last entry passed to UpdateContent and counts Dispose calls, so a test can see
		/// what a cell shows and whether a reused cell was updated.
		/// </summary>
		class RecordingCell : TableViewCell<ExchangeItemVO>
		{
			public ExchangeItemVO shown;
			public int disposed;
			public override void UpdateContent(ExchangeItemVO itemData) { shown = itemData; }
			public override void Dispose() { disposed++; }
		}

		/// <summary>
		/// Row i is 10·(i+1) high, so rows of 10, 20 and 30 have tops at 0, -10 and -30, the last
		/// bottom at -60, and the content is 60 high.
		/// </summary>
		class GrowingRows : TableViewController<ExchangeItemVO>
		{
			public void Init(List<ExchangeItemVO> vos) { tableData = vos; UpdateContents(); }
			protected override float CellHeightAtIndex(int index) { return 10f * (index + 1); }
		}

		/// <summary>
		/// The template hangs under the view, not under content, so Cells sees only the rows the
		/// controller places.
		/// </summary>
		static T MakeList<T>(out RectTransform content) where T : TableViewController<ExchangeItemVO>
		{
			var view = new GameObject("ScrollView").AddComponent<T>();
			content = (RectTransform)new GameObject("Content").transform;
			content.SetParent(view.transform, false);
			view.GetComponent<ScrollRect>().content = content;
			view.cellBase = new GameObject("Cell");
			view.cellBase.transform.SetParent(view.transform, false);
			view.cellBase.AddComponent<RecordingCell>();
			return view;
		}

		/// <summary>
		/// Children come in sibling order, which the tests take as row order.
		/// </summary>
		static List<RecordingCell> Cells(RectTransform content)
		{
			var cells = new List<RecordingCell>();
			foreach (Transform child in content) cells.Add(child.GetComponent<RecordingCell>());
			return cells;
		}

		static List<ExchangeItemVO> Items(int count)
		{
			var items = new List<ExchangeItemVO>();
			for (int i = 0; i < count; i++) items.Add(new ExchangeItemVO());
			return items;
		}

		[Fact]
		public void RowsAreStackedFromTheTopWithTheirHeights() {
			RectTransform content;
			var list = MakeList<ExchangeItemListScrollView>(out content);
			var items = Items(3);

			list.Init(items);

			var cells = Cells(content);
			Assert.Equal(3, cells.Count);
			for (int i = 0; i < 3; i++) {
				Assert.Equal(i, cells[i].DataIndex);
				Assert.Same(items[i], cells[i].shown);
				// Each exchange row is 108 high, so row i tops at -108·i and three rows make the
				// content 324 high.
				Assert.Equal(108f, cells[i].Height);
				Assert.Equal(-108f * i, cells[i].Top.y, 3);
				Assert.True(cells[i].gameObject.activeSelf);
			}
			Assert.Equal(324f, content.sizeDelta.y);
			Assert.False(list.cellBase.activeSelf);
		}

		[Fact]
		public void RowsOfDifferentHeightsFollowEachOther() {
			RectTransform content;
			var list = MakeList<GrowingRows>(out content);

			list.Init(Items(3));

			var cells = Cells(content);
			Assert.Equal(0f, cells[0].Top.y, 3);
			Assert.Equal(-10f, cells[1].Top.y, 3);
			Assert.Equal(-30f, cells[2].Top.y, 3);
			Assert.Equal(-60f, cells[2].Bottom.y, 3);
			Assert.Equal(60f, content.sizeDelta.y);
		}

		[Fact]
		public void ANewListReusesTheCellsAndHidesTheRest() {
			RectTransform content;
			var list = MakeList<ExchangeItemListScrollView>(out content);
			list.Init(Items(3));
			var first = Cells(content)[0];
			var shorter = Items(1);

			// A shorter list keeps all three cells: the first shows the new entry, the other two
			// are hidden, and the content shrinks to one row.
			list.Init(shorter);

			var cells = Cells(content);
			Assert.Equal(3, cells.Count);
			Assert.Same(first, cells[0]);
			Assert.Same(shorter[0], first.shown);
			Assert.False(cells[1].gameObject.activeSelf);
			Assert.False(cells[2].gameObject.activeSelf);
			Assert.Equal(108f, content.sizeDelta.y);
		}

		[Fact]
		public void DisposeDisposesEveryCellAndLaterRowsAreNewCells() {
			RectTransform content;
			var list = MakeList<ExchangeItemListScrollView>(out content);
			list.Init(Items(2));
			var old = Cells(content);

			list.Dispose();
			list.Init(Items(1));

			// Each old cell is disposed exactly once, and the row built afterwards is a cell not
			// among the old ones.
			Assert.All(old, cell => Assert.Equal(1, cell.disposed));
			var shown = Cells(content).FindAll(cell => cell.gameObject.activeSelf && !old.Contains(cell));
			Assert.Single(shown);
		}
	}
}
