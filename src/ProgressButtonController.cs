/*
 * Initializes the progress controller, then shows its total progress as a rounded percentage and
 * as the image fill; 0.456 shows 46.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ProgressButtonController : MonoBehaviour
{
    public ProgressController ProgressController;
    public TextMeshProUGUI ProgressLabel;
    public Image ProgressImage;

    public void Init()
    {
        ProgressController.Init();
        ProgressLabel.text = (ProgressController.TotalProgress * 100).ToString("F0");
        ProgressImage.fillAmount = ProgressController.TotalProgress;
    }
}
