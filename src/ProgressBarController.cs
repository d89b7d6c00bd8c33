/*
 * Lays out a row of play-count segments across a bar for one portal. It tints reached, current and
 * star segments, moves the star markers onto their segments, and sets star textures from the
 * earned star count. Each Init destroys the previous segments and kills the looping tweens and
 * star copies made last time, so it can run repeatedly on the same bar. The Segment object stays
 * inactive between calls and serves only as a template.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ProgressBarController : MonoBehaviour
{
	public GameObject Segment;
	public RectTransform Bar;
	public float SpaceBetweenSegments;
	public RectTransform[] Stars;
	public Texture TextureStarOn;
	public Texture TextureStarOff;

	public int segmentCount = 30;
	public float Padding = 5;
	private List<RectTransform> _segments;
	private List<Tween> _garbageTweens = new List<Tween>();
	private List<GameObject> _garbageObjects = new List<GameObject>();


	public void Init(int a_portalID, int a_land = -1,bool a_highlightProgress = false)
	{
		CleanUpGarbage();
		// The template is active only while cloning, so the copies start active; it is deactivated
		// again at the end.
		Segment.SetActive(true);
		int plays = Storage.getScenePlays(a_portalID, a_land);

		//remove existing segments:
		if(_segments != null)
		{
			foreach(RectTransform t in _segments)
            {
				Destroy(t.gameObject);
            }
			_segments.Clear();
		}
		else
		{
			_segments = new List<RectTransform>();
		}

		float backGroundBarWidth = Bar.sizeDelta.x;

		float availableWidth = backGroundBarWidth - Padding * 2;
		float adjustedSegmentWidth = availableWidth / segmentCount;
		float segmentWidth = adjustedSegmentWidth - SpaceBetweenSegments;
		// Positions are relative to the bar's center. For example, width 300, padding 5, 30
		// segments and spacing 2 give a step of 9.67, segments 7.67 wide, and a first center at
		// -141.17.
		float minPos = (backGroundBarWidth/(-2)) + Padding + (segmentWidth*0.5f);
		Vector2 segmentSize = new Vector2(segmentWidth, Segment.GetComponent<RectTransform>().sizeDelta.y);


		for(int i=0;i<segmentCount;i++)
		{
			GameObject go = Instantiate(Segment, Bar.transform);
			// Moving each segment to the front of the sibling list draws it beneath the stars and
			// the bar's other children.
			go.transform.SetAsFirstSibling();
			RectTransform rt = go.GetComponent<RectTransform>();
			rt.sizeDelta = segmentSize;
			rt.anchoredPosition = new Vector2(minPos + i * adjustedSegmentWidth,0);
			_segments.Add(rt);

			int starNum = -1;
			bool fadeInStar = false;
			for(int starIndex = 0; starIndex < Storage.StarPoints.Length; starIndex++)
            {
				// Star points are play counts, so a star at 10 plays sits on segment index 9.
				if(Storage.StarPoints[starIndex] - 1  == i)
                {
					starNum = starIndex;
					go.GetComponent<RawImage>().color = new Color(1f, 1f, 0f, 0.4f);
					Stars[starNum].anchoredPosition = rt.anchoredPosition;
					fadeInStar = true;
					//check if it was just reached:
					if(i == plays - 1 && a_highlightProgress)
                    {
						// The copy showing the off texture, and the looping fade on the original,
						// are both tracked so the next Init removes them.
						GameObject newStar = Instantiate(Stars[starNum].gameObject, Stars[starNum].gameObject.transform.parent);
						_garbageObjects.Add(newStar);
						newStar.GetComponent<RawImage>().texture = TextureStarOff;
						_garbageTweens.Add(Stars[starNum].gameObject.GetComponent<RawImage>().DOFade(0, 0.5f).SetLoops(-1, LoopType.Yoyo));
					}
					else
                    {
						Stars[starNum].gameObject.GetComponent<RawImage>().DOFade(1, 0);
					}
					
				}
            }
			// The current segment is at index plays minus one; if it also carries a star, this
			// white tint replaces the yellow one.
			if(i == plays - 1) //mark the current segment
            {
				go.GetComponent<RawImage>().color = new Color(1f, 1f, 1f, 1f);
				//check if it was just reached:
				if (a_highlightProgress)
					_garbageTweens.Add(go.GetComponent<RawImage>().DOFade(0.2f, 0.3f).SetLoops(-1, LoopType.Yoyo));
				else
				{
					go.GetComponent<RawImage>().DOFade(1, 0);
				}
			}
			// Segments past the current play are dimmed unless they hold a star.
			if(i > plays-1 && fadeInStar == false)
            {
				go.GetComponent<RawImage>().color = new Color(1, 1, 1, 0.2f);
			}

		}
		// This uses land -1 regardless of a_land, and the loop expects at least three star
		// markers.
		int starsForLand = Storage.getStarsForPortal(a_portalID, -1);
		for (int i = 0; i < 3; i++)
		{
			if (starsForLand > i)
			{
				Stars[i].GetComponent<RawImage>().texture = TextureStarOn;
			}
			else
			{
				Stars[i].GetComponent<RawImage>().texture = TextureStarOff;
			}
		}
		Segment.SetActive(false);
	}
	void CleanUpGarbage()
    {
		while (_garbageObjects.Count > 0)
		{
			Destroy(_garbageObjects[0]);
			_garbageObjects.RemoveAt(0);
		}
		while (_garbageTweens.Count > 0)
        {
			_garbageTweens[0].Kill();
			_garbageTweens.RemoveAt(0);
        }

	}

}
