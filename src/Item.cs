using UnityEngine;

/// <summary>
/// An item hidden in a round's scene: a CollectableItem from the scene atlas placed at x, y (scene
/// pixels, top-left origin, in the 1200 x 1648 scene). Scene shows its sprite at twice the atlas
/// size with a top-left pivot; a rotated atlas entry is turned 90 degrees about that pivot. In a
/// mirrored round the item is flipped and x is measured from the right edge.
/// </summary>
public class Item : CollectableItem
{
	public const float SCENE_WIDTH = 1200f;
	public const float SPRITE_SCALE = 2f;
	// Taps this many scene pixels outside the sprite still count, so small items can be hit.
	public const float TAP_MARGIN = 20f;

	public bool isFound;
	public Item backgroundItem;

	private bool _mirrored;

	/// <summary>
	/// Called once after the atlas rect is known.
	/// </summary>
	public void Mirror(bool a_mirror)
	{
		if (a_mirror == _mirrored)
			return;
		_mirrored = a_mirror;
		// With the flip the sprite spans to the left of its pivot, so the pivot sits on the mirrored
		// right edge.
		x = (int)(SCENE_WIDTH - x);
	}

	public new GameObject ItemSprite(bool a_centerPivot = false)
	{
		GameObject spriteObject = base.ItemSprite(a_centerPivot);
		if (_mirrored)
			spriteObject.GetComponent<SpriteRenderer>().flipX = true;
		return spriteObject;
	}

	/// <summary>
	/// The scene-pixel area the sprite covers (top-left origin), grown by TAP_MARGIN on each side.
	/// </summary>
	public Rect sceneRectExtended
	{
		get
		{
			float w = atlasRect.width * SPRITE_SCALE, h = atlasRect.height * SPRITE_SCALE;
			// Sprite-local corners, y up, pivot at the origin.
			float left = _mirrored ? -w : 0f, right = _mirrored ? 0f : w, bottom = -h, top = 0f;
			if (rotated)
			{
				// A 90 degree turn maps (px, py) to (-py, px).
				float l = -top, r = -bottom, b = left, t = right;
				left = l; right = r; bottom = b; top = t;
			}
			return new Rect(x + left - TAP_MARGIN, y - top - TAP_MARGIN, right - left + 2 * TAP_MARGIN, top - bottom + 2 * TAP_MARGIN);
		}
	}
}
