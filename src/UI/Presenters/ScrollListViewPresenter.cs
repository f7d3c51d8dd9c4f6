using System.Collections.Generic;
using UnityEngine;

namespace UI.Presenters
{
	/// <summary>
	/// A horizontal list inside an NGUI scroll view: children are laid out ItemWidth apart, and the
	/// scroll view's offset tells how close the list is to either end.
	/// </summary>
	public class ScrollListViewPresenter : BaseViewPresenter
	{
		public UIScrollView ScrollView;
		public float ItemWidth = 200f;

		private readonly List<BaseViewPresenter> _children = new List<BaseViewPresenter>();

		public void AddChild(BaseViewPresenter child)
		{
			if (!_children.Contains(child))
			{
				_children.Add(child);
				child.transform.parent = transform;
			}
			Relayout();
		}

		public void RemoveChild(BaseViewPresenter child)
		{
			_children.Remove(child);
		}

		public void Relayout()
		{
			for (int i = 0; i < _children.Count; i++)
			{
				_children[i].transform.localPosition = new Vector3(i * ItemWidth, 0f, 0f);
			}
		}

		public bool isNearToMaxHorizontalScroll(bool right)
		{
			float offset = -ScrollView.transform.localPosition.x;
			if (right)
			{
				return offset >= (_children.Count - 1) * ItemWidth - ItemWidth * 0.5f;
			}
			return offset <= ItemWidth * 0.5f;
		}
	}
}
