/*
 * Keeps one child cell per list item, cloned from ItemPrefab. UpdateListItem grows or trims the
 * cells to match the count. RefreshItems then lays every cell out along one axis, stepped by the
 * UIGrid's cell size, and asks OnItemChange to fill it. SetDelegate refreshes as well, so cells
 * get filled whichever of the two is called first. Init picks the axis and only takes effect at
 * the next refresh. A UIGrid must sit on the same object whenever there are cells.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AREyeMao
{
	/// <summary>
	/// 列表: one cell a item, made from ItemPrefab under this object and reused when the count changes.
	/// </summary>
	public class LoopScrollView : MonoBehaviour
	{
		public delegate void OnItemDelegate (GameObject go, int position);

		//单元格模板
		public GameObject ItemPrefab;

		private bool Horizontal;
		private List<GameObject> Items = new List<GameObject> ();
		private OnItemDelegate OnItemChange;
		private OnItemDelegate OnClickItem;

		public void Init (bool horizontal)
		{
			Horizontal = horizontal;
		}

		public void SetDelegate (OnItemDelegate onItemChange, OnItemDelegate onClickItem)
		{
			OnItemChange = onItemChange;
			OnClickItem = onClickItem;
			RefreshItems ();
		}

		public void UpdateListItem (int count)
		{
			while (Items.Count < count) {
				GameObject item = GameObject.Instantiate (ItemPrefab) as GameObject;
				item.transform.SetParent (this.transform, false);
				item.SetActive (true);
				// Each click handler captures its own index, so the fourth cell always reports
				// position 3, even after later cells are added or removed.
				int position = Items.Count;
				item.name = "Item" + position;
				UIEventListener.Get (item).onClick = go => {
					if (OnClickItem != null) {
						OnClickItem (go, position);
					}
				};
				Items.Add (item);
			}
			while (Items.Count > count) {
				DestroyImmediate (Items [Items.Count - 1]);
				Items.RemoveAt (Items.Count - 1);
			}
			RefreshItems ();
		}

		private void RefreshItems ()
		{
			UIGrid grid = GetComponent<UIGrid> ();
			for (int i = 0; i < Items.Count; i++) {
				// Vertical cells run downward; with cellHeight 200, cell 2 sits at y = -400.
				Items [i].transform.localPosition = Horizontal ? new Vector3 (grid.cellWidth * i, 0f, 0f) : new Vector3 (0f, -grid.cellHeight * i, 0f);
				if (OnItemChange != null) {
					OnItemChange (Items [i], i);
				}
			}
		}
	}
}
