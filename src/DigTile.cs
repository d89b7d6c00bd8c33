/*
 * Builds and digs one tile of a grid minigame. Init picks a look from the tile's Position within
 * Size: border cells get fence pieces, about one in ten inner cells become trees, and the rest
 * become diggable dirt counted in DiggingGame.tileCount. Each tap lowers the dirt level, and at
 * zero DiggingGame.OpenTile decides which prize is shown.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DigTile : MonoBehaviour, IPointerDownHandler
{
	public Sprite[] Tiles;
	public Image Image;
	public Image Prize;
	
	public Sprite fence_l;
	public Sprite fence_r;
	public Sprite fence_t;
	public Sprite fence_b;
	public Sprite fence_tl;
	public Sprite fence_tr;
	public Sprite fence_bl;
	public Sprite fence_br;
	public Sprite tree;
	public Sprite Key;
	public Sprite Chest;
	public Sprite Monster;

	private int _level;
	private bool done;
	[HideInInspector]
	public DiggingGame DiggingGame;
	[HideInInspector]
	internal Vector2 Position;
	internal Vector2 Size;

	public void Init()
	{
		int index = Mathf.RoundToInt(Size.y * Position.y + Position.x);

		bool free = true;
		bool isTree = false;
		// Rows past the last one reuse the final sprite and stay free, so they can never be dug.
		if(Position.y > Size.y - 1)
		{
			Image.sprite = Tiles[Tiles.Length-1];
		}
		else if(Position.x == 0)
		{
			// Left column; corners are settled here before the top and bottom checks, so they get
			// corner pieces.
			if(Position.y == 0)
				Image.sprite = fence_tl;
			else if(Position.y == Size.y - 1)
				Image.sprite = fence_bl;
			else
				Image.sprite = fence_l;
		}
		else if(Position.x == Size.x -1)
		{
			if(Position.y == 0)
				Image.sprite = fence_tr;
			else if(Position.y == Size.y - 1)
				Image.sprite = fence_br;
			else
				Image.sprite = fence_r;
		}
		else if(Position.y == 0)
		{
			Image.sprite = fence_t;
		}
		else if(Position.y == Size.y - 1)
		{
			Image.sprite = fence_b;
		}
		else if(UnityEngine.Random.value < 0.1f)
		{
			Image.sprite = Tiles[Tiles.Length-1];
			isTree = true;
		}
		else
		{
			free = false;
		}


		// Free tiles are marked done so taps ignore them; 40% of them, and every tree, show the
		// tree sprite as decoration.
		if(free)
		{
			done = true;
			if(UnityEngine.Random.value < 0.4f || isTree)
			{
				Prize.sprite = tree;
			}
			else
			{
				Prize.enabled = false;
			}
		}
		else
		{
			// Dirt starts at the deepest sprite: with four Tiles it starts at 3 and opens on the
			// third tap.
			_level = Tiles.Length-1;
			Image.sprite = Tiles[_level];
			Prize.enabled = false;
			++DiggingGame.tileCount;
		}
	}
	
	public void OnPointerDown(PointerEventData data)
	{
		OnTap();
	}

	public void OnTap()
	{
		if(done)
			return;

		if(DiggingGame.IsGameOver)
			return;

		bool playSound = true;
		// Needs Init first; done blocks further taps once the level reaches 0, which keeps the
		// index inside Tiles.
		_level -= 1;
		Image.sprite = Tiles[_level];
		if(_level == 0)
		{
			done = true;
			string type = DiggingGame.OpenTile();
			Prize.enabled = true;
			switch(type)
			{
				case "M":
				   Prize.sprite = Monster;
				   break;
				case "K":
					Prize.sprite = Key;
					break;
				case "C":
					Prize.sprite = Chest;
					break;
			    // Any other type hides the prize, leaving an empty hole.
			    default:
					Prize.enabled = false;
					break;
			}

			if(type == "M")
			{
				Prize.transform.localScale = new Vector3(1.1f,1.1f,1.1f);
				SoundController.playSound("monster");
			}

			if(type == "C" || type == "K")
			{
				Prize.transform.localScale = new Vector3(0.6f,0.6f,0.6f);
				SoundController.playSound("bell");
				DiggingGame.DoFoundParticles(transform.position);
				// Found treasure plays the bell instead of the shovel sound and dust particles.
				playSound = false;
			}
		}


		if(playSound)
		{
			var pitch = UnityEngine.Random.Range(0.9f,1.1f);
			SoundController.playSound("shovel",pitch:pitch);
			DiggingGame.DoParticles(transform.position);
		}
			
	}
}
