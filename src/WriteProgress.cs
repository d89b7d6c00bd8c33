using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WriteProgress : MonoBehaviour
{
    public TextMeshProUGUI TextMesh;
    public Image ProgressBar;

    private float _fillAmount;

    // Start is called before the first frame update
    void Start()
    {
        setNewValue();
    }

    // Update is called once per frame
    void Update()
    {
        // Reformatting only when the fill changes avoids building a new string every frame.
        if (_fillAmount != ProgressBar.fillAmount)
        {
            setNewValue();
        }
    }

    private void setNewValue()
    {
        _fillAmount = ProgressBar.fillAmount;
        // A fill of 0.456 displays as "45.6 %".
        TextMesh.text = (_fillAmount * 100).ToString("F1") + " %";
    }
}
