/*
 * Scrolls a row of ground tiles and a background layer leftward, independent of time scale, so the
 * walking scene can be paused and resumed by tween id. Awake derives the shared target point and
 * tile spacing, StartAnim starts one chained tween per tile plus a looping background tween, and
 * PauseAnim and ResumeAnim act on those ids. BrigthenTiles later fades the scene in and raises the
 * directional light.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

namespace ClosingAnims
{
	public class TileAnimHandler : MonoBehaviour
	{
		public const float TILE_DISTANCE = 3f;
		public const float FIRST_DURATION = 2f;

		public GameObject tiles;
		public GameObject bgObj;

		public List<tk2dSprite> tileSprites;
		public Light directionalLight;

		private Vector3 targetPos;
		private float tileInterval;

		void Awake () 
		{
			// Every tile slides to the same point, 3 units left of the first tile's starting
			// position. At least two tiles are needed to measure the spacing.
			this.targetPos = this.tileSprites[0].transform.position - new Vector3(TILE_DISTANCE, 0f, 0f);
			this.tileInterval = this.tileSprites[1].transform.position.x - this.tileSprites[0].transform.position.x;
		}

		public void StartAnim ()
		{
			for(int i = 0; i < this.tileSprites.Count; i++)
				AnimateTile(i);

			/* Slowly moves the landscape along the x axis */
			Vector3 targetPosBG = this.bgObj.transform.position + new Vector3(-1.575f, 0f, 0f);
			// Restart looping snaps the background back to its start every 6 s after it has moved
			// 1.575 units left.
			HOTween.To(this.bgObj.transform, 6f, new TweenParms()
				.Prop("position", targetPosBG)
				.Id("sliderBG")
				.Ease(EaseType.Linear)
				.Loops(-1, LoopType.Restart)
				.UpdateType(UpdateType.TimeScaleIndependentUpdate));
		}

		public void PauseAnim ()
		{
			for(int i = 0; i < this.tileSprites.Count; i++)
				HOTween.Pause("sliderTiles" + i);

			HOTween.Pause("sliderBG");
		}

		public void ResumeAnim ()
		{
			for(int i = 0; i < this.tileSprites.Count; i++)
				HOTween.Play("sliderTiles" + i);

			HOTween.Play("sliderBG");
		}

		public void AnimateTile (int index)
		{
			float tileDistToTarget = Vector3.Distance(this.tileSprites[index].transform.position, this.targetPos);
			// Speed stays fixed at 1.5 units per second: a tile 6 units from the target takes 4 s.
			float duration = tileDistToTarget / 1.5f;

			HOTween.To(this.tileSprites[index].transform, duration, new TweenParms()
				.Prop("position", this.targetPos)
				.Id("sliderTiles" + index)
				.Ease(EaseType.Linear)
				.UpdateType(UpdateType.TimeScaleIndependentUpdate)
				.OnComplete(() => 
					{ 
						// A tile that arrives is moved one interval behind its predecessor in the
						// list, and tile 0 goes behind the last tile, so the row wraps around. The
						// new tween reuses the same id, so PauseAnim still finds it.
						if(index == 0)
							this.tileSprites[index].transform.position = this.tileSprites[this.tileSprites.Count - 1].transform.position + new Vector3(this.tileInterval, 0f, 0f);
						else
							this.tileSprites[index].transform.position = this.tileSprites[index - 1].transform.position + new Vector3(this.tileInterval, 0f, 0f); 

						AnimateTile(index);
					}
				));
		}

		public IEnumerator BrigthenTiles ()
		{
			yield return new WaitForSeconds(6.5f);
			
			// The tiles, every background child sprite and the light are all faded over the same
			// 1.5 s.
			foreach(tk2dSprite tileSprite in this.tileSprites)
				HOTween.To(tileSprite, 1.5f, new TweenParms().Prop("color", Color.white));

			foreach(tk2dSprite bgSprite in this.bgObj.GetComponentsInChildren<tk2dSprite>())
				HOTween.To(bgSprite, 1.5f, new TweenParms().Prop("color", Color.white));

			HOTween.To(this.directionalLight, 1.5f, new TweenParms()
				.Prop("color", Color.gray)
				.Prop("intensity", 4.5f));

			yield return new WaitForSeconds(8f);
			
			// After an 8 s hold the light is raised further, to white at intensity 8.
			HOTween.To(this.directionalLight, 3.5f, new TweenParms()
				.Prop("color", Color.white)
				.Prop("intensity", 8f));
			yield return null;
		}
	}
}
