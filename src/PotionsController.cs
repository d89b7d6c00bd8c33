/*
 * Manages the potion shelf: a fixed array of slots, the shelf's slide up and down, and adding a
 * newly earned potion. Start fills slot i from stored active potion i, hides the shelf at once,
 * and hides it again whenever any panel opens. addItem stores the potion with its duration, claims
 * the first free slot and flies the reward image into it; the slot's pop animation runs when the
 * flight ends.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PotionsController : MonoBehaviour
{
    public float TopYPos;
    public float BottomYPos;

    public PotionController[] Potions;
    public static PotionsController Inst;

    private bool _isVisible = false;
    private void Start()
    {
        Inst = this;
        for (int i = 0; i < Potions.Length; i++)
        {
            Potion ap = Storage.getActivePotion(i);
            if (ap != null)
            {
                Potions[i].IsActive = true;
                Potions[i].Init(ap);
            } else
            {
                Potions[i].IsActive = false;
            }
        }
        Hide(true);
        GlobalUICanvas.onPanelOpened += GlobalUICanvas_onPanelOpened;
    }

    private void GlobalUICanvas_onPanelOpened(string panel_id)
    {
        Hide(true);
    }

    /// <summary>
    /// Frees a slot by marking it inactive; the expired potion stays bound until Init reuses the
    /// slot.
    /// </summary>
    internal static void remove(PotionController a_potionController)
    {
        a_potionController.IsActive = false;
    }

    internal void addItem(CollectionItem a_item, GameObject a_imageObject)
    {
        Show();
        // Every potion lasts one hour except potion_luck, whose minutes are the first whole number
        // among the space-separated words of its item description, or 30 if there is none; a
        // description reading "lasts 45 minutes" gives 45.
        System.TimeSpan time = new System.TimeSpan(1, 0, 0);
        switch (a_item.id)
        {
            case "potion_luck":
                int minutes = 30;
                string[] words = ItemsAndCollections.getItem("potion_luck").description.Split(' ');
                foreach (string word in words)
                {
                    int number;
                    if (int.TryParse(word, out number))
                    {
                        minutes = number;
                        break;
                    }
                }
                time = new System.TimeSpan(0, minutes, 0);
                break;
        }
        Potion newPotion = Storage.addActivePotion(new Potion(a_item.id, time));
        SoundController.playSound("potion", 1, -1f, 0f, 0f, 1f);
        PotionController newPotionSlot = null;
        // Takes the first inactive slot in array order.
        foreach (PotionController p in Potions)
        {
            if (!p.IsActive)
            {
                newPotionSlot = p;
                break;
            }
        }
        if (newPotionSlot != null)
        {
            newPotionSlot.Init(newPotion);
            // The test run hands rewards over without an image.
            if (a_imageObject == null) return;
            // The icon flies and shrinks to half size over 0.7 s; onMoveDone then removes it and
            // plays the slot's pop.
            a_imageObject.transform.DOMove(newPotionSlot.OpenPosition, 0.7f).SetEase(Ease.InExpo);
            a_imageObject.transform.DOScale(0.5f, 0.7f).SetEase(Ease.InCirc).OnComplete(delegate { onMoveDone(a_imageObject, newPotionSlot); });
        }
        else
        {
            // With every slot taken, the potion is still stored but gets no slot here.
            Debug.Log("This shouldn't happen");
        }
    }

    public void Show()
    {
        GetComponent<RectTransform>().DOAnchorPosY(TopYPos, 0.5f).SetEase(Ease.OutBounce);
        TutorialPopup.Inst.show("tutorial_first_potions");

        SoundController.playSound("clank", 1, -1f, 0f, 0.3f, 1f);
        SoundController.playSound("clank", 1, -1f, 0f, 0f, 1.2f);
        SoundController.playSound("clank", 1, -1f, 0f, 0.1f, 0.8f);

        _isVisible = true;
        foreach (PotionController p in Potions)
        {
            p.Swing();
        }
    }

    public void Hide(bool a_force = false)
    {
        // Unity's object check skips the slide once this object is destroyed; a forced hide moves
        // in zero time and plays no sound.
        if (gameObject)
        {
            GetComponent<RectTransform>().DOAnchorPosY(BottomYPos, a_force ? 0f : 0.2f).SetEase(Ease.InCirc);
        }
        _isVisible = false;

        if (!a_force)
        {
            SoundController.playSound("clank", 1, -1f, 0f, 0.3f, 1f);
            SoundController.playSound("clank", 1, -1f, 0f, 0.1f, 1.2f);
            SoundController.playSound("clank", 1, -1f, 0f, 0f, 0.8f);
        }
    }

    public void Toggle()
    {
        if (_isVisible)
        {
            Hide();
        }
        else
        {
            Show();
        }
    }

    private void onMoveDone(GameObject a_imageObject, PotionController newPotionSlot)
    {
        Destroy(a_imageObject);
        newPotionSlot.DoAddingAnimation();
    }

    private void OnDestroy()
    {
        // Unsubscribes from the static event so a destroyed shelf isn't called back.
        GlobalUICanvas.onPanelOpened -= GlobalUICanvas_onPanelOpened;
    }
}
