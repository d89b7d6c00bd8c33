/*
 * Slides a reward display between its starting height and a hidden height below it, and
 * deactivates the reward when it is hidden. Init must run first, since it records both heights and
 * hides at once.
 */
using DG.Tweening;
using UnityEngine;

public class RewardHolderController : MonoBehaviour
{
    public RewardController rewardController;
    private float _startY;
    private float _hideY;

    private RectTransform rectTransform;

    public void Init()
    {
        rectTransform = GetComponent<RectTransform>();
        _startY = rectTransform.anchoredPosition.y;
        // The hidden height is one scaled height below the start: start 50, height 200 and scale
        // 0.5 give -50.
        _hideY = _startY - rectTransform.sizeDelta.y * rectTransform.localScale.y;
        Hide(true);
    }

    public void Hide(bool a_force = false)
    {
        if (!rewardController.gameObject.activeSelf && !a_force)
        {
            return;
        }
        if (a_force)
        {
            Vector3 pos = rectTransform.anchoredPosition;
            pos.y = _hideY;
            rectTransform.anchoredPosition = pos;
            rewardController.gameObject.SetActive(false);
        } else
        {
            rectTransform.DOAnchorPosY(_hideY, 0.4f).SetEase(Ease.InCirc).OnComplete(delegate { rewardController.gameObject.SetActive(false); });
        }
    }

    public void Show(string a_reward)
    {
        // Completing any running hide also runs its callback, so that deactivation happens before
        // the reactivation below.
        rectTransform.DOKill(true);
        rewardController.gameObject.SetActive(true);
        rewardController.Init(a_reward, null);
        rewardController.LabelColor = Color.white;
        rectTransform.DOAnchorPosY(_startY, 0.4f).SetEase(Ease.OutBounce);
    }
}
