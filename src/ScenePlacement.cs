/*
 * Fits the scene, 12 by 16.48 units, into the vertical band between two marker objects and within
 * the camera's visible width, centred, then adds two tiled mask sprites either beside it or above
 * and below. The markers' screen y values are kept as static limits for tap filtering before the
 * markers are destroyed. The main camera must be orthographic.
 */
using System;
using UnityEngine;

public class ScenePlacement : MonoBehaviour
{
    [SerializeField]
    GameObject UpperSceneLimit;
    [SerializeField]
    GameObject LowerSceneLimit;
    [SerializeField]
    Texture2D maskTexture2D;

    [NonSerialized]
    public static float  UpperSceneLimitY;
    [NonSerialized]
    public static float LowerSceneLimitY;

    enum MaskPlacement
    {
        horizontal = 0,
        vertical = 1
    }

    MaskPlacement _maskPlacement;

    internal void Init()
    {
        // Marker positions are treated as screen coordinates.
        var worldPoint1 = Camera.main.ScreenToWorldPoint(LowerSceneLimit.transform.position);
        var worldPoint2 = Camera.main.ScreenToWorldPoint(UpperSceneLimit.transform.position);

        var worldPointYDiff = worldPoint2.y - worldPoint1.y;

        //orthographicpoints: vertical and horizontal dimension of orthographic view
        var orthoPoints = Camera.main.orthographicSize * 2;

        // Visible width in world units: the orthographic height scaled by the screen aspect.
        var orthoX = (orthoPoints / Screen.height) * Screen.width;

        UpperSceneLimitY = UpperSceneLimit.transform.position.y;
        LowerSceneLimitY = LowerSceneLimit.transform.position.y;

        Destroy(UpperSceneLimit);
        Destroy(LowerSceneLimit);

        var originalWidth = 12f;
        var originalHeight = 16.48f;

        var originalPortrait = originalWidth/originalHeight;

        // Here newWidth is the vertical extent and newHeight the horizontal one.
        var newWidth = worldPointYDiff;

        var newHeight = newWidth * originalPortrait;

        // If a band-high scene would be wider than the view, its width is capped at the view and
        // its height shrinks to match. E.g. band 10, view 9: width 7.28 fits and masks go left and
        // right; band 16, view 9: width capped at 9, height 12.36, masks go above and below.
        if (newHeight >= orthoX)
        {
            newHeight = orthoX;
            newWidth = newHeight / originalPortrait;
           
        }

        if (newHeight < orthoX)
        {
            _maskPlacement = MaskPlacement.horizontal;
        }
        else
        {
            _maskPlacement = MaskPlacement.vertical;
        }

        var scale = (newWidth / originalHeight);
        transform.localScale = (new Vector3(scale, scale, scale));

        // Left edge at -6 times scale so the scaled 12-unit width is centred on the parent's x
        // origin; yPos centres it in the band.
        var xPos = -(originalWidth/2)*scale;
        var yPos = (worldPointYDiff - newWidth) * 0.5f + worldPoint1.y;
        transform.localPosition = new Vector3(
            xPos,
            yPos,
            1);

        var mask1 = new GameObject("mask1");
        mask1.transform.SetParent(transform.parent);
        var skr1 = mask1.AddComponent<SpriteRenderer>();
        var pivot = new Vector2(0.5f,0.5f);

        skr1.sprite = Sprite.Create(maskTexture2D, new Rect(0, 0, maskTexture2D.width, maskTexture2D.height), pivot);
        skr1.drawMode = SpriteDrawMode.Tiled;
        skr1.sortingLayerName = "Foreground";
        // Each mask is as large as the scaled scene.
        skr1.size = new Vector2(newHeight, newWidth );

        var mask2 = GameObject.Instantiate(mask1, mask1.transform.parent);
        mask2.name = "mask2";

        if (_maskPlacement == MaskPlacement.vertical)
        {
            // With a centred pivot, the masks sit one full scene height above and below the
            // scene's middle.
            mask1.transform.localPosition = new Vector3(0, this.transform.position.y + (newWidth * 1.5f), -4);
            mask2.transform.localPosition = new Vector3(0, this.transform.position.y - (newWidth * 0.5f), -4);
        }

        if (_maskPlacement == MaskPlacement.horizontal)
        {
            mask1.transform.localPosition = new Vector3(
                -newHeight,
                this.transform.position.y + newWidth * 0.5f,
                -4);
            mask2.transform.localPosition = new Vector3(
                newHeight,
                this.transform.position.y + (newWidth * 0.5f),
                -4);

            // Side masks are stretched 1.5 times vertically.
            mask1.transform.localScale = new Vector3(1, 1.5f, 1);
            mask2.transform.localScale = new Vector3(1, 1.5f, 1);
        }

        // Reparented last, keeping their world positions, so they follow later moves of the scene.
        mask1.transform.SetParent(transform);
        mask2.transform.SetParent(transform);
    }

    public static float sceneBackgroundWidth = 1200;
    public static float sceneBackgroundHeight = 1648;
}
