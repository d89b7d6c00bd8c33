/*
 * Loads XML, text, images, sprites and mp3 audio from the persistent data folder or from streaming
 * assets through WWW, mostly blocking until the request finishes. A single instance lives across
 * scenes: Inst finds or creates it, and Awake removes extra copies. Each loader returns an empty
 * string or null on error. Unless the caller says the file might not exist, it also logs the name,
 * sends an analytics event through Track and shows the restart screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StreamingAssetLoader : MonoBehaviour 
{
	public const string landFolderPrefix = "land";
	public const string QUEST_CHARACTER_FOLDER = "questcharacters";

	private static StreamingAssetLoader instance;

	void Awake()
	{
		// FindObjectOfType can return another loader that already exists; in that case this copy
		// destroys itself and the first one stays alive across scenes.
		StreamingAssetLoader other = FindObjectOfType<StreamingAssetLoader>();
		if(other != this)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	public static StreamingAssetLoader Inst() 
	{
		// Falls back to creating a new GameObject when no loader is in the scene, so Inst does not
		// return null.
		if (instance == null)
		{
			instance = FindObjectOfType<StreamingAssetLoader>();

			if(instance == null)
			{
				GameObject go = new GameObject("StreamingAssetLoader");
				instance = go.AddComponent<StreamingAssetLoader>();
			}

		}
		return instance;
	}
	
	
	
	public string LoadXML_Sync(string fileName, bool a_mightNotExist = false, bool a_loadFromStreamingAssets = false)
	{
		
		string totalPath;
		if(a_loadFromStreamingAssets)
			totalPath = GetFullPathStreamingAssets(fileName, ".xml");
		else
			totalPath = GetFullPath(fileName, ".xml");
		WWW www = new WWW(totalPath);
		// Busy-waits on the calling thread until the request completes; the other sync loaders
		// share this pattern.
		while(!www.isDone)
		{
		}
		string returnValue = String.Empty;
		
		// An empty or null error means success. On failure the result stays String.Empty, which
		// callers such as Translations test for.
		if(string.IsNullOrEmpty(www.error))
		{
			returnValue = www.text;
		}
		else
		{
			if(!a_mightNotExist)
				FileNotFound(fileName);
		}
		
		www.Dispose();
		
		return returnValue;
	}
	
	public string LoadText_Sync(string fileName, bool a_mightNotExist = false)
	{
		string totalPath = GetFullPath(fileName, ".txt");
		
		WWW www = new WWW(totalPath);
		while(!www.isDone)
		{
		}
		
		string returnValue = String.Empty;
		
		if(string.IsNullOrEmpty(www.error))
		{
			returnValue = www.text;
		}
		else
		{
			if(!a_mightNotExist)
				FileNotFound(fileName);
		}
		
		www.Dispose();
		return returnValue;
	}

	public Texture2D LoadPNG_Sync(string a_fileName, bool a_mightNotExist = false, bool a_loadFromStreamingAssets = false)
	{
		string totalPath = GetFullPath(a_fileName, ".png");
		if(a_loadFromStreamingAssets)
			totalPath = GetFullPathStreamingAssets(a_fileName, ".png");
		
		WWW www = new WWW(totalPath);
		while(!www.isDone)
		{
		}
		
		Texture2D returnValue = null;
		
		if(string.IsNullOrEmpty(www.error))
		{
			// Clamp stops edge pixels from wrapping around when the texture is sampled at its
			// borders.
			returnValue = www.textureNonReadable;
			returnValue.wrapMode = TextureWrapMode.Clamp;
			}
		else
		{
			if(!a_mightNotExist)
				FileNotFound(a_fileName);
		}
		
		www.Dispose();
		return returnValue;
	}
	
	public void LoadPNG_Async(string a_fileName, Action<Texture2D> action, bool a_mightNotExist = false, bool a_loadFromStreamingAssets = false)
	{
		StartCoroutine(LoadPNG_Async_cr(a_fileName, action, a_mightNotExist, a_loadFromStreamingAssets));
	}

	/// <summary>
	/// Yields on the WWW request instead of blocking. The callback is invoked only on success, so
	/// callers get no call at all when the file is missing.
	/// </summary>
	public IEnumerator LoadPNG_Async_cr(string a_fileName, Action<Texture2D> action, bool a_mightNotExist = false, bool a_loadFromStreamingAssets = false)
	{
		string totalPath = GetFullPath(a_fileName, ".png");
		if(a_loadFromStreamingAssets)
			totalPath = GetFullPathStreamingAssets(a_fileName, ".png");
		WWW www = new WWW(totalPath);
		yield return www;

		Texture2D texture = null;
		if(string.IsNullOrEmpty(www.error))
		{
			texture = www.textureNonReadable;
			texture.wrapMode = TextureWrapMode.Clamp;
			action(texture);
		}else
		{
			if(!a_mightNotExist)
				FileNotFound(a_fileName);
		}
		
		www.Dispose();
	}

	public Sprite LoadSprite_Sync(string a_fileName, Vector2 a_pivot, bool a_mightNotExist = false, bool a_loadFromStreamingAssets = false)
	{
		
		string totalPath = GetFullPath(a_fileName, ".png");
		if(a_loadFromStreamingAssets)
			totalPath = GetFullPathStreamingAssets(a_fileName, ".png");
		
		WWW www = new WWW(totalPath);
		while(!www.isDone)
		{
		}
		
		Sprite returnValue = null;
		
		if(string.IsNullOrEmpty(www.error))
		{
			Texture2D tex = www.textureNonReadable;
			tex.wrapMode = TextureWrapMode.Clamp;
			// The rect spans the whole texture; the overload below passes a centre pivot of (0.5,
			// 0.5).
			returnValue = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), a_pivot);

		}else
		{
			if(!a_mightNotExist)
				FileNotFound(a_fileName);
		}
		
		www.Dispose();
		return returnValue;
	}
	
	public Sprite LoadSprite_Sync(string a_fileName, bool a_mightNotExist = false, bool a_loadFromStreamingAssets = false)
	{
		return LoadSprite_Sync(a_fileName, new Vector2(0.5f, 0.5f), a_mightNotExist, a_loadFromStreamingAssets);
	}
	
	public Texture2D LoadJpeg_Sync(string fileName, bool a_mightNotExist = false)
	{
		string totalPath = GetFullPath(fileName, ".jpg");
		
		WWW www = new WWW(totalPath);
		while(!www.isDone)
		{
		}
		
		Texture2D returnValue = null;
		
		if(string.IsNullOrEmpty(www.error))
		{
			returnValue = www.textureNonReadable;
			returnValue.wrapMode = TextureWrapMode.Clamp;
			}
		else
		{
			if(!a_mightNotExist)
				FileNotFound(fileName);
		}
		
		www.Dispose();
		return returnValue;
	}
	
	public AudioClip LoadAudio_Sync(string fileName, bool a_mightNotExist = false)
	{
		string totalPath = GetFullPath(fileName, ".mp3");
		
		WWW www = new WWW(totalPath);
		while(!www.isDone)
		{
		}
		
		AudioClip returnValue = null;
		
		if(string.IsNullOrEmpty(www.error))
		{
			// Loaded whole as a 2D MPEG clip, so the file must be an mp3; a streamed clip would stop
			// when www is disposed below.
			returnValue = www.GetAudioClip(false, false, AudioType.MPEG);
		}else
		{
			if(!a_mightNotExist)
				FileNotFound(fileName);
		}
		
		www.Dispose();
		return returnValue;
		
		
		
	}
	
	private string GetFullPath(string fileName, string _extension)
	{
		string totalPath = "";
		
		totalPath = Application.persistentDataPath + "/" + fileName + _extension;
		
		totalPath = "file://" + totalPath;
		
		return totalPath;
	}
	
	private string GetFullPathStreamingAssets(string fileName, string _extension = "")
	{
		string totalPath = "";
		
		totalPath = Application.streamingAssetsPath + "/" + fileName + _extension;
		
		return totalPath;
	}


	private void TestLoadCached()
	{
	}
	
	private void FileNotFound(string a_fileName)
	{
		Debug.Log("asset not found: " + a_fileName);
		Track.Event("asset_not_found", new Dictionary<string, object>(){ {"filename", a_fileName} });
		// RestartHandler.Inst is dereferenced here, so it has to be set, as GlobalUICanvasLoader
		// does at startup.
		RestartHandler.Inst.Show();
	}
	
	public bool doesFileExist(string a_filename, string a_extension = "")
	{
		string totalPath = "";
		

		totalPath = Application.persistentDataPath + "/" + a_filename + a_extension;
		
		return System.IO.File.Exists(totalPath);
	}
}
