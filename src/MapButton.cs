/*
 * Sets up how one level button on a map looks and reacts. Awake resets the button to an empty
 * progress bar with an inactive star. Init then fills in the number, the percentage and either a
 * locked gray or an unlocked green style. Extra buttons show a star in place of the number.
 * Flasher can later start endless color pulses to highlight the button.
 */
using UnityEngine;
using Holoville.HOTween;


public class MapButton : MonoBehaviour {
  public UISprite sprite;
  public UILabel levelLabel;
  public UILabel progressLabel;
  public UISprite progressSprite;
  public UIProgressBar progress;
  public UISprite[] lines;
  public UISprite extraMarker;
  public bool extra;
  
  void Awake() {
    progress.value = 0f;
    progressLabel.text = "0%";
    NGUITools.SetActive(levelLabel.gameObject, false);
    NGUITools.SetActive(extraMarker.gameObject, true);
    extraMarker.spriteName = "inactive_star";
  }
  public void Init(float progress, bool locked, ButtonDelegate buttonEvent, int index) {
    levelLabel.text = index.ToString();
    // progress arrives as a percentage, so 45.7 puts the bar at 0.457 and the label at "45%",
    // because the int cast drops the fraction.
    this.progress.value = progress / 100;
    progressLabel.text =  ( (int) progress).ToString() + "%";
    
    
    // On extra buttons the star replaces the number: an unlocked button gets an active star, and a
    // locked one keeps the inactive star and turns its progress black.
    if (extra) { // make this one extra
      NGUITools.SetActiveSelf(levelLabel.gameObject, false);
      if (locked) {
        extraMarker.spriteName = "inactive_star";
        progressLabel.color = Color.black;
        progressSprite.color = Color.black;
      }
      else {
        extraMarker.spriteName = "active_star";
      }
    }
    else {
      NGUITools.SetActiveSelf(extraMarker.gameObject, false);
      NGUITools.SetActiveSelf(levelLabel.gameObject, true);      
    }
    
    
    // if locked
    if (locked) {
      sprite.spriteName = "gray_button";
      GetComponent<UIButton>().normalSprite = "gray_button";
      progressLabel.effectStyle = UILabel.Effect.None;
      levelLabel.color = new Color(0.225f, 0.225f, 0.225f, 1f);
      progressLabel.color = Color.black;
      progressSprite.color = Color.black;
      
      // Connecting lines are raised to depth 24 and switched to their off sprite to match the
      // locked state.
      if (lines != null && lines.Length > 0) {
        foreach(UISprite l in lines) {
          l.GetComponent<UIWidget>().depth = 24;
          l.spriteName = "lineOff";
        }
      }
    }
    else {
      sprite.spriteName = "green_button";
      GetComponent<UIButton>().normalSprite = "green_button";
      sprite.color = new Color(0.75f, 0.75f, 0.75f, 1f);
      levelLabel.color = new Color(.4f, 0.75f, .4f, 1f);
      progressLabel.effectStyle = UILabel.Effect.Outline;
      progressLabel.effectColor = new Color(8f/255f, 98f/255f, 1f/255f, 1f);
      progressLabel.effectDistance = new Vector2(1,1);
      progressLabel.color = new Color(1f/255f, 222f/255f, 121f/255f, 1f);
      if (lines != null && lines.Length > 0) {
        foreach(UISprite l in lines) {
          l.GetComponent<UIWidget>().depth = 24;
          l.spriteName = "lineOn";
        }
      }
      
      
      // The click handler is attached only on unlocked buttons, so locked ones ignore clicks.
      // Assigning onClick replaces any handler from an earlier Init.
      UIEventListener listener = UIEventListener.Get(gameObject);
      if (listener) {
        listener.onClick = (GameObject go) => {
          buttonEvent();
        };
      }
    }
  }
  
  public void Flasher() {
    levelLabel.color = new Color(.41f, 0.91f, 0.51f, 1f);
      levelLabel.effectStyle = UILabel.Effect.Outline;
      levelLabel.effectColor = Color.white;
    // Loops(-1) with Yoyo pulses forever. The time-scale-independent update keeps the pulse
    // running even when the game's time scale is zero.
    HOTween.To(levelLabel, 0.7f, new TweenParms()
             .Prop("color", new Color(0.7f, 1, 0.75f, 1))
             .Prop("effectColor", Color.green)
             .Loops(-1, LoopType.Yoyo)
             .Ease(EaseType.EaseInOutQuad)
               .UpdateType(UpdateType.TimeScaleIndependentUpdate)
               );
    HOTween.To(sprite, 0.7f, new TweenParms()
               .Prop("color", Color.white)
               .Loops(-1, LoopType.Yoyo)
               .Ease(EaseType.EaseInOutQuad)
               .UpdateType(UpdateType.TimeScaleIndependentUpdate)
               );   
  }
  public delegate void ButtonDelegate();
}
