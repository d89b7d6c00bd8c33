/*
 * Shows one collection card. Init records the card data and the monster texture name, and
 * updateCard draws either a bare outline for a card not owned or the full card with strength,
 * element background, icon and coloured label. The monster picture is streamed in asynchronously,
 * 0.3 s after the card is enabled or at once on Activate, and loadTexture acts as both the request
 * and the loader's callback. Activate adds the hatching sequence: the egg shows, after 0.5 s hatch
 * tweens a blood effect and plays cracks, and 2 s later the shiny outline and the card screen's up
 * button appear. ZoomIn and ZoomOut are the ICard tweens.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Card : MonoBehaviour, ICard
{
	public RawImage image;
	public RawImage elementIcon;
	public TextMeshProUGUI Element;
	public TextMeshProUGUI Index;
	public TextMeshProUGUI Name;

	public Texture BG_Air;
	public Texture BG_Fire;
	public Texture BG_Void;
	public Texture BG_Water;
	public Texture BG_Earth;

	public Texture Element_Air;
	public Texture Element_Fire;
	public Texture Element_Void;
	public Texture Element_Water;
	public Texture Element_Earth;

	public RawImage Strength;
	public Texture Strenght1;
	public Texture Strenght2;
	public Texture Strenght3;
	public Texture Strenght4;
	public Texture Strenght5;

	public RawImage CardGraphic;
	public Texture Outline;
	public Texture CardTexture;
	public GameObject ShinyOutline;
	public RawImage BackgroundImage;
	public Image EggImage;

	private CardData _data;

	/// <summary>
	/// Local position captured in Init; ZoomOut tweens back to it, so Init must run while the card
	/// sits at its resting spot.
	/// </summary>
	private Vector3 _basePosition;

	public _2dxFX_Blood Blood;

	string _monsterTexture;

	internal void Init(CardData a_data, string a_monsterTexture)
	{
		_data = a_data;
		_monsterTexture = a_monsterTexture;
		_basePosition = this.transform.localPosition;
		// Pads to three digits, e.g. index 7 shows as "007".
		Index.text = a_data.index.ToString("D3");

		Name.text = a_data.name;
		updateCard();
	}

	void updateCard()
	{
		bool showActiveContent;

		if(_data.hasCard == false)
		{
			CardGraphic.texture = Outline;
			showActiveContent = false;
		}
		else
		{
			CardGraphic.texture = CardTexture;
			// Destroys any previously loaded monster texture before the reference is dropped; the
			// picture then stays hidden until loadTexture supplies a new one.
			this.garbageImage();
			image.texture = null;
			image.enabled = false;
			showActiveContent = true;

			// Group indices 0 to 3 pick the first four strength textures; any other value,
			// including a negative one, falls to the fifth.
			switch(_data.group_index)
			{
				case 0:
					Strength.texture = Strenght1;
					break;
					case 1:
					Strength.texture = Strenght2;
					break;
					case 2:
					Strength.texture = Strenght3;
					break;
					case 3:
					Strength.texture = Strenght4;
					break;
					default:
					Strength.texture = Strenght5;
					break;
			}

			// An element not among these five leaves the background, icon and label as they were.
			switch(_data.element)
			{
				case "air":
					BackgroundImage.texture = BG_Air;
					elementIcon.texture = Element_Air;
					Element.text = Translations.translate("element_air");
					Element.color = new Color(1,1,1);
					break;
					case "fire":
					BackgroundImage.texture = BG_Fire;
					elementIcon.texture = Element_Fire;
					Element.text = Translations.translate("element_fire");
					Element.color = new Color32(255,48,34,255);
					break;
					case "void":
					BackgroundImage.texture = BG_Void;
					elementIcon.texture = Element_Void;
					Element.text = Translations.translate("element_void");
					Element.color = new Color32(66,50,129,255);
					break;
					case "water":
					BackgroundImage.texture = BG_Water;
					elementIcon.texture = Element_Water;
					Element.text = Translations.translate("element_water");
					Element.color = new Color32(26,212,252,255);
					break;
					case "earth":
					BackgroundImage.texture = BG_Earth;
					elementIcon.texture = Element_Earth;
					Element.text = Translations.translate("element_earth");
					Element.color = new Color32(38,201,34,255);
					break;
			}
		}

		// The egg is hidden on every update; Activate turns it back on after calling this.
		EggImage.gameObject.SetActive(false);
		BackgroundImage.gameObject.SetActive(showActiveContent);
		Element.gameObject.SetActive(showActiveContent);
		elementIcon.gameObject.SetActive(showActiveContent);
		image.gameObject.SetActive(showActiveContent);
		Strength.gameObject.SetActive(showActiveContent);
	}

	#region ICard methods

	public void ZoomIn()
	{
		this.gameObject.transform.SetAsLastSibling();
		this.transform.DOScale(3f, 0.3f);
        this.GetComponent<RectTransform>().DOMove(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f), 0.3f);
        SoundController.playSound("woosh", 1, -1f, 0f, 0f, 1.5f);

	}

	/// <summary>
	/// Returns to scale 1.2, not 1, over 0.2 s.
	/// </summary>
	public void ZoomOut()
	{
		this.transform.DOScale(1.2f, 0.2f);
		this.transform.DOLocalMove(_basePosition, 0.2f);
        SoundController.playSound("woosh", 1, -1f, 0f, 0f, 1.5f);
	}

    /// <summary>
    /// Only owned cards can be tapped.
    /// </summary>
    public bool canTap
    {
        get {
            return _data.hasCard;
        }
    }

	#endregion

	internal void Activate()
	{
		updateCard();
		EggImage.gameObject.SetActive(true);
		// A null argument makes loadTexture start the asynchronous load.
		this.loadTexture(null);

		DOVirtual.DelayedCall(0.5f, hatch);
	}

	private void hatch()
	{
		Blood.TurnToBlood = 0f;

		// Tweens the effect from 0 to 1 over 1.5 s, slow at first because of the cubic ease-in.
		DOTween.To(()=> Blood.TurnToBlood, x=> Blood.TurnToBlood = x, 1f, 1.5f).SetEase(Ease.InCubic);
		SoundController.playSound("eggcrack", 1, -1, 0, 0.2f);
		SoundController.playSound("eggcrack", 1, 0.8f, 0, 0.3f);
		SoundController.playSound("eggcrack", 1, 0.5f, 0, 0.4f);

		DOVirtual.DelayedCall(2f, ()=>{
			ShinyOutline.SetActive(true);
		});

		DOVirtual.DelayedCall(2f, ()=>{
			CardScreen.Inst.UpButton.SetActive(true);
		});
	}

	/// <summary>
	/// The picture stays hidden until a texture arrives; the load starts 0.3 s after enabling.
	/// </summary>
	void OnEnable()
	{
		image.enabled = false;

		DOVirtual.DelayedCall(0.3f, () =>
		{
			this.loadTexture(null);
		});
    }

	void OnDisable()
	{
		image.enabled = false;
		this.garbageImage();
	}

	/// <summary>
	/// With null it requests "dgmons/" plus the monster texture name and passes itself as the
	/// callback; the loader then calls back with the texture, which takes the else branch, or the
	/// first branch if the card was hidden meanwhile.
	/// </summary>
	void loadTexture(Texture2D a_texture)
	{
		if (!this.gameObject.activeSelf)
		{
			// A texture that arrives after the card was hidden is shown nowhere, so it is destroyed.
			if (a_texture != null) DestroyImmediate(a_texture, true);
			return;
		}

		if (a_texture == null)
		{
			StreamingAssetLoader.Inst().LoadPNG_Async("dgmons/" + _monsterTexture, this.loadTexture, false);
		}
		else
		{
			this.garbageImage();

			image.texture = a_texture;
			image.SetNativeSize();
			// Starts fully transparent so DOFade can bring alpha to 1 over 0.2 s.
			image.color = new Color(1, 1, 1, 0);
			image.enabled = true;

			image.DOFade(1, 0.2f);

			// Shifts the horizontal UV origin by the card's offset while showing one full texture
			// width and height.
			image.uvRect = new Rect(_data.offset, 0, 1, 1);
		}
	}

	void garbageImage()
	{
		if (image.texture != null)
		{
			// The second argument allows destroying assets, not only runtime objects.
			DestroyImmediate(image.texture, true);
		}
	}
}
