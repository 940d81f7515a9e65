/*
 * Shrinks each child of a UIGrid by its distance, in cells, from the centre of the parent
 * UIScrollView along the grid's axis. Init must be called once the children exist; it records
 * their current scales as full size, and until then Update has nothing to scale.
 */
using UnityEngine;

public class ScaleOnCenter : MonoBehaviour
{
	private Transform[] mChildren = new Transform[0];

	private UIGrid mGrid;

	private float mMaxOffset;

	private Vector3[] mStartingScale;

	private bool mScrollViewIsHorizontal;

	private UIScrollView mDrag;

	private void Awake()
	{
		if (mDrag == null)
		{
			mDrag = NGUITools.FindInParents<UIScrollView>(base.gameObject);
			if (mDrag == null)
			{
				Debug.LogWarning(GetType() + " requires " + typeof(UIScrollView) + " on a parent object in order to work", this);
				Object.Destroy(this);
			}
		}
		mGrid = GetComponent<UIGrid>();
		if (mGrid == null)
		{
			Debug.LogWarning(GetType() + " requires " + typeof(UIGrid) + " object in order to work", this);
			Object.Destroy(this);
			return;
		}
		if (mGrid.arrangement == UIGrid.Arrangement.Horizontal)
		{
			mMaxOffset = mGrid.cellWidth;
			mScrollViewIsHorizontal = true;
		}
		else
		{
			mScrollViewIsHorizontal = false;
			mMaxOffset = mGrid.cellHeight;
		}
	}

	private void Update()
	{
		if (mDrag.panel != null)
		{
			Transform cachedTransform = mDrag.panel.cachedTransform;
			Vector3 localPosition = cachedTransform.localPosition;
			for (int i = 0; i < mChildren.Length; i++)
			{
				float offset = (mScrollViewIsHorizontal ? Mathf.Abs(localPosition.x + mChildren[i].localPosition.x) : Mathf.Abs(localPosition.y + mChildren[i].localPosition.y));
				// A child one cell from centre gets 1 - 1/4 = 0.75 of its scale and two cells 0.5;
				// at four cells or more the factor is not positive, and the last scale is left
				// unchanged.
				float factor = 1f - Mathf.Abs(offset / mMaxOffset) / 4f;
				if (factor > 0f)
				{
					mChildren[i].localScale = new Vector3(mStartingScale[i].x * factor, mStartingScale[i].y * factor, mStartingScale[i].z * factor);
				}
			}
		}
	}

	public void Init()
	{
		int childCount = base.transform.childCount;
		mChildren = new Transform[childCount];
		mStartingScale = new Vector3[childCount];
		for (int i = 0; i < childCount; i++)
		{
			Transform child = base.transform.GetChild(i);
			mChildren[i] = child;
			mStartingScale[i] = child.localScale;
		}
		Update();
	}
}
