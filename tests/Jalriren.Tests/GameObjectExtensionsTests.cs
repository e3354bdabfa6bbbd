/*
 * Tests FindDeep, which looks up objects by name on a GameObject or a Transform, and
 * DoParentEventSystemHandler, which passes an event up to an ancestor. Each test builds its own
 * small tree of plain GameObjects with Child and then checks which object a lookup or an event
 * reaches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Jalriren.Tests
{
	// FindDeep is how the UI code reaches the parts of its prefabs by name.
	public class GameObjectExtensionsTests
	{
		/// <summary>
		/// Makes a named GameObject under the parent; passing false to SetParent keeps its local
		/// transform values.
		/// </summary>
		static GameObject Child(GameObject parent, string name)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		[Fact]
		public void FindDeepFindsADescendantByName() {
			var root = new GameObject("Root");
			var label = Child(Child(Child(root, "Panel"), "Header"), "Label");

			Assert.Same(label, root.FindDeep("Label"));
			Assert.Same(label, root.transform.FindDeep("Label"));
		}

		[Fact]
		public void FindDeepPrefersADirectChildThenTheFirstMatchDepthFirst() {
			var root = new GameObject("Root");
			var deepA = Child(Child(root, "A"), "Icon");
			// This second Icon comes after A's Icon in a depth-first walk, so A's is returned
			// while the root has no direct child named Icon.
			Child(Child(root, "B"), "Icon");
			Assert.Same(deepA, root.FindDeep("Icon"));

			// A direct child added after the deep ones still wins, so a direct child is checked
			// before any descendant.
			var direct = Child(root, "Icon");
			Assert.Same(direct, root.FindDeep("Icon"));
		}

		[Fact]
		public void FindDeepReachesInactiveObjectsOnlyAsDirectChildrenOrWithIncludeInactive() {
			var root = new GameObject("Root");
			var hiddenChild = Child(root, "Stamp");
			hiddenChild.SetActive(false);
			var hiddenPanel = Child(root, "Panel");
			var deep = Child(hiddenPanel, "Text");
			hiddenPanel.SetActive(false);

			// A child switched off is found again, so it can be switched back on.
			Assert.Same(hiddenChild, root.FindDeep("Stamp"));
			Assert.Null(root.FindDeep("Text", false, hideLog: true));
			Assert.Same(deep, root.FindDeep("Text", true));
		}

		[Fact]
		public void FindDeepGivesNullForAMissingNameAndTheComponentForAnExistingOne() {
			var root = new GameObject("Root");
			var text = Child(root, "Title").AddComponent<Text>();

			Assert.Null(root.FindDeep("Nothing", isErrorCheck: true, hideLog: true));
			Assert.Null(root.FindDeep<Text>("Nothing"));
			Assert.Same(text, root.FindDeep<Text>("Title"));
		}

		/// <summary>
		/// Counts its OnDrag calls so the test can see which object in the chain got the event.
		/// </summary>
		class DragTarget : MonoBehaviour, IDragHandler
		{
			public int drags;
			public void OnDrag(PointerEventData eventData) { drags++; }
		}

		[Fact]
		public void DoParentEventSystemHandlerReachesOnlyTheNearestHandlingAncestor() {
			var outer = new GameObject("Outer");
			var outerTarget = outer.AddComponent<DragTarget>();
			var inner = Child(outer, "Inner");
			var innerTarget = inner.AddComponent<DragTarget>();
			var plain = Child(inner, "Plain");
			var view = Child(plain, "View");
			view.AddComponent<DragTarget>();

			// View's own handler stays at zero and Plain has none, so the call lands on Inner and
			// stops there, leaving Outer at zero.
			view.transform.DoParentEventSystemHandler<IDragHandler>(parent => parent.OnDrag(null));

			Assert.Equal(1, innerTarget.drags);
			Assert.Equal(0, outerTarget.drags);
			Assert.Equal(0, view.GetComponent<DragTarget>().drags);
		}
	}
}
