/*
 * Spins the current land's gem and bobs it up and down, gives it the land's gem texture as its
 * emission map, or hides it once the land is passed. Start picks the gem from Storage.CurrentLand;
 * Update moves it every frame; a click opens the travel requirements panel.
 */
using DG.Tweening;
using UnityEngine;

public class LandGemController : MonoBehaviour
{
    public float rotYSpeed;
    public float rotZSpeed;
    public Transform ParticleSystem;
    private Vector3 psPos, thisPos;
    public float aSpeed, dSize;
    private float _angle, _startY;
    private string _landGem;
    public static LandGemController Inst;

    void Start()
    {
        Inst = this;
        psPos = ParticleSystem.localPosition;
        thisPos = transform.localPosition;
        _startY = thisPos.y;

        int land = Storage.CurrentLand;

        while (land >= 11) land -= 11;
        _landGem = "gem_" + land;

        // A current land below the unlocked count hides the whole parent object.
        if(Storage.CurrentLand < Storage.UnlockedLands)
        {
            RemoveGem();
        }
        else
        {
            MeshRenderer renderer = GetComponent<MeshRenderer>();

            renderer.material.SetTexture("_EmissionMap", ItemsInAtlas.Inst.GetTexture(_landGem));
        }

        // HighLight is read only here, so setting it after Start has no effect on this gem.
        if (HighLight)
        {
            transform.DOScale(100, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void RemoveGem()
    {
        transform.parent.gameObject.SetActive(false);
    }
    void Update()
    {

        Vector3 eulers = transform.localEulerAngles;
        eulers.z += Time.deltaTime * rotZSpeed;
        eulers.y += Time.deltaTime * rotYSpeed;
        transform.localEulerAngles = eulers;


        _angle += Time.deltaTime * aSpeed;
        // The angle is kept within one full turn so the float does not grow without bound.
        if (_angle > Mathf.PI * 2) _angle -= Mathf.PI * 2;
        // The height swings between _startY - dSize and _startY + dSize along a cosine.
        float y = _startY + Mathf.Cos(_angle) * dSize;

        psPos.y = y;
        thisPos.y = y;

        transform.localPosition = thisPos;
    }
  

    public static bool HighLight = false;
    private void OnMouseDown()
    {
       
        SceneController.Inst.TravelRequirementsGO.SetActive(true);

    }
}
