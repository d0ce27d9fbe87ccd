using System;
using UnityEngine;

/// <summary>
/// Vertical page bar: a touch going down on it picks the page at that height (the first page at the top)
/// and raises PageChanged when the page changes.
/// </summary>
public class GuiScrollBar : MonoBehaviour
{
	private int mPageCount = 1;
	private int mPage = 0;

	public event Func<object, int> PageChanged;

	public int PageCount
	{
		get { return mPageCount; }
		set { mPageCount = Mathf.Max(value, 1); }
	}

	public int Page
	{
		get { return mPage; }
		set { mPage = Mathf.Clamp(value, 0, mPageCount - 1); }
	}

	void Update()
	{
		if (Input.touchCount == 0 || Input.GetTouch(0).phase != TouchPhase.Began || renderer == null)
		{
			return;
		}
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
		Bounds bounds = renderer.bounds;
		if (pos.x < bounds.min.x || bounds.max.x < pos.x || pos.y < bounds.min.y || bounds.max.y < pos.y)
		{
			return;
		}
		int page = Mathf.Clamp((int)((bounds.max.y - pos.y) / bounds.size.y * mPageCount), 0, mPageCount - 1);
		if (page != mPage)
		{
			mPage = page;
			if (PageChanged != null)
			{
				PageChanged(this);
			}
		}
	}
}
