/*
 * Describes one sprite cut from a texture atlas and builds Unity sprites from it: atlasRect
 * selects the region of texture, and the pivot is either the top-left corner or the centre.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using System.IO;

public class CollectableItem
{
	public string id = string.Empty;
	public string type = string.Empty;

	public Rect atlasRect;
	public bool rotated;

	public int x;
	public int y;

	public Rect sceneRect
	{ 
		get { return _sceneRect; }
		set { _sceneRect = value; }
	}

	private Rect _sceneRect;

	public Texture2D texture;
	
	/// <summary>
	/// Creates a new GameObject named after id; a rotated entry is turned 90 degrees about the z
	/// axis.
	/// </summary>
	public GameObject ItemSprite(bool a_centerPivot = false)
	{
		Vector2 pivot = new Vector2(0f,1f);
		if ( a_centerPivot )
			pivot = new Vector2(0.5f,0.5f);
		
		GameObject obj = new GameObject();
		obj.name = id;
		
		SpriteRenderer sr = obj.AddComponent<SpriteRenderer>(); 
		sr.sprite = Sprite.Create(texture, atlasRect, pivot);
		if ( rotated )
			sr.transform.eulerAngles = new Vector3(0f,0f, 90f);

		return obj;
	}	

	public Sprite rawSprite(bool a_centerPivot)
	{
		Vector2 pivot = new Vector2(0f,1f);
		if ( a_centerPivot )
			pivot = new Vector2(0.5f,0.5f);
		
		return Sprite.Create(texture, atlasRect, pivot);
	}
	
	private void updateSceneRect()
	{
		sceneRect = new Rect(x, y, atlasRect.width, atlasRect.height);
	}
	
	/// <summary>
	/// Area in pixels, e.g. a 32 by 16 region gives 512.
	/// </summary>
	public float size()
	{
		return atlasRect.width * atlasRect.height;
	}
}
