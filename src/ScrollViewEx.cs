/*
 * Snaps a scroll view's content vertically so that a chosen child sits half a viewport below the
 * content's anchor.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewEx : MonoBehaviour
{
	public ScrollRect scrollRect;
	public RectTransform contentPanel;
	public void SnapTo(RectTransform target)
	{
		var viewportHeight = scrollRect.GetComponent<RectTransform>().rect.height;
		float halfViewportHeight = viewportHeight / 2;


		var targetY = target.anchoredPosition.y;
		// For example, with target y at -500 and a 400-high viewport, content y becomes 300 and
		// the target sits at -200; the horizontal position resets to 0.
		var newYPosition = -targetY - halfViewportHeight;

		contentPanel.anchoredPosition = new Vector2(0, newYPosition);
	}
}
