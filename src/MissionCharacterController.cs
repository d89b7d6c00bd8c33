/*
 * Shows a mission character's sprite with one active effect child. Show does nothing when neither
 * the character nor the override effect changed, loads the sprite only when the file differs,
 * splits the effect string on '|' into currentEffectParams whose first entry picks the child,
 * enables that child plus image and shadow, and scales the shadow to the character width. Init
 * must run first to set the static Inst.
 */
using UnityEngine;

public class MissionCharacterController : MonoBehaviour
{
    public static MissionCharacterController Inst;
    public SpriteRenderer Shadow;
    public SpriteRenderer CharacterImage;

    public string[] currentEffectParams;

    private string _currentImageFile;
    /// <summary>
    /// Compared by ToString, so entries with the same name, file and effect count as the same
    /// character.
    /// </summary>
    private MissionCharacter _previousCharacter;
    private string _previousOverrideEffect;

    public void Init()
    {
        Inst = this;
        gameObject.SetActive(false);
    }

    public void Show(MissionCharacter mc, string a_overrideEffect)
    {
        // A step whose character the config does not list shows none.
        if (mc == null)
        {
            Hide();
            return;
        }

		bool newCharacter;
        if(_previousCharacter == null)
        {
            newCharacter = true;
        }
        else
        {
            newCharacter = (_previousCharacter.ToString() != mc.ToString());
        }

        // Null and empty both mean no override below, but differ here, so switching between them
        // still counts as a new effect.
        bool newEffect = (_previousOverrideEffect != a_overrideEffect);

        if (!newCharacter && !newEffect)
        {
            return;
        }

        _previousCharacter = mc;
        _previousOverrideEffect = a_overrideEffect;

        //Change Sprite
        if (mc.File != _currentImageFile)
        {
            _currentImageFile = mc.File;
            CharacterImage.sprite = StreamingAssetLoader.Inst().LoadSprite_Sync("questcharacters/" + mc.File, new Vector2(0.5f, 0f), false, mc.LoadFromStreamingAssets);
        }

        string effect = mc.Effect;

        if (a_overrideEffect != null && a_overrideEffect != string.Empty)
        {
            effect = a_overrideEffect;
        }

        // Set before any child is enabled, so effect components reading it in OnEnable get the new
        // values; e.g. "fire1|0.5|1.2" selects the child named fire1 and leaves the numbers for
        // its component.
        currentEffectParams = effect.Split('|');

        if (currentEffectParams.Length > 0)
        {
            effect = currentEffectParams[0];
        }

        var children = gameObject.GetComponentsInChildren<Transform>(true);

        foreach (var child in children)
        {
            // Only direct children are toggled; deeper descendants keep their own active state.
            if (child.parent == transform)
            {
                if (child.name == effect || child.name == "image" || child.name == "shadow")
                {
                    // A new character with the same effect toggles the child off and on, so its
                    // OnEnable runs again and copies the new sprite.
                    if (newCharacter && !newEffect)
                    {
                        child.gameObject.SetActive(false);
                    }
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
        }

        //Shadow resize
        var charWidth = CharacterImage.sprite.texture.width * CharacterImage.transform.localScale.x;
        // Shadow scale is the character's scaled texture width over the shadow texture width; e.g.
        // a 200-pixel character at scale 1.5 over a 100-pixel shadow gives 3.
        var shadowWidth = Shadow.sprite.texture.width;
        var shadowScale = charWidth / shadowWidth;
        Shadow.transform.localScale = new Vector3(shadowScale, shadowScale, shadowScale);

        gameObject.SetActive(true);
    }

    internal void Hide()
    {
        // Clearing the previous character makes the next Show treat any character as new.
        _previousCharacter = null;
        gameObject.SetActive(false);
    }
}
