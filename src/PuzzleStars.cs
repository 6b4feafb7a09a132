/*
 * Shows earned stars as light or dark sprites on starsList. A count equal to the current one is
 * ignored, and counts above the list size are capped. Light stars appear either all at once or one
 * every 0.45 seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using CitrusFramework;

public class PuzzleStars : MonoBehaviourEx {

	public List<Image> starsList = new List<Image>();

	public Sprite lightStar;
	public Sprite darkStar;

	protected int nowStarsNum = 0;
	private int oneByOneNum = 0;

	// Use this for initialization
	void Start () {

	}

	public virtual void ShowStars(int starNumber,bool needPopAnimation = false,bool needOneByOne = false){
		if (starNumber == nowStarsNum)
			return;
			
		nowStarsNum = starNumber;

		int allStarsNum = starsList.Count;		
		if(nowStarsNum > allStarsNum)
			nowStarsNum = allStarsNum;
		
		// Dark sprites fill from the end; with 3 images and 1 star, i runs 2 then 1, darkening
		// indices 1 and 2.
		for(int i = allStarsNum - nowStarsNum; i > 0; i --)
		{
			ReplaceStar(allStarsNum-i,darkStar,needPopAnimation);
		}

		for(int i = 0; i < nowStarsNum; i ++){
			if(needOneByOne){
				// Each timer lights the next star in turn. With 3 stars the countdown runs from 3,
				// so the calls light indices 0, 1 and 2.
				oneByOneNum = nowStarsNum;
				Singleton<UnityTimer>.Instance.StartTimer(this,0.45f * i,OneByOneShowLightStar);
			}else{
				ReplaceStar(i,lightStar,needPopAnimation);
			}
		}
	}

	private void ReplaceStar(int index, Sprite sprite, bool needPopAnimation = false)
	{
		starsList[index].sprite = sprite;

		if (needPopAnimation ) {
			DOTweenAnimation tween = starsList[index].GetComponent<DOTweenAnimation>() ;
			if (tween)
				tween.DORestart(false);
		}
	}

	private void OneByOneShowLightStar() {
		ReplaceStar (nowStarsNum - oneByOneNum, lightStar, true);
		oneByOneNum--;
	}
}
