/*
 * Plays the opening cutscene as a chain of numbered steps. Awake sets the sound volume, routes
 * sprite animation frame events to sound playback, checks for a save file and labels the skip
 * button. Start begins endless scrolling of the tiles and background. Only when there is no save
 * does it start Step1. StepProcessor raises step and starts the matching coroutine. Steps 2, 3 and
 * 5 end by calling it, Step1 and Step4 hand off through Update's input and position checks, and
 * step 6 fades to the title scene. With a save present, no step advances and the button loads the
 * game instead.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class OpeningAnims : MonoBehaviour 
{
    /// <summary>
    /// Stays 0 until Start sets it to 1. StepProcessor increments it before choosing what to start.
    /// </summary>
    private int step;
    /// <summary>
    /// allowInput gates the tap or space handler in Update. placeTreasure and findTreasure are the
    /// two phases of Step4, polled every frame.
    /// </summary>
    private bool allowInput, placeTreasure, findTreasure;
    /// <summary>
    /// True when player.xml exists under persistentDataPath. It stops every step from advancing and
    /// changes the skip button's label and action.
    /// </summary>
    private bool hasSaveData;

    // Skip button
    public GameObject skipButton;
    
    public GameObject digger, diggerDrill;
    public tk2dSpriteAnimator diggerSpr;
    
    // ? Sprites and Model
    public GameObject diggerExclam;
    public tk2dSprite exclam;
    
    // Backgrounds
    public GameObject BGs;
    
    // Float Head
    public GameObject floatHead;
    public tk2dSprite bolt;
    
    // Camera
    public Camera cam;
    public Transform camObj;
    public Light dirLight;
    
    // Tiles
    public GameObject tiles;
    public GameObject fallTile;
    public tk2dSprite fallSpr;
    
    // Labels
    public GameObject startedLabel, continueLabel, thoughtsLabel, tileStarOre;
    public UILabel thoughts;

    // Audio
    public SFXManager sfxManager;
    
    // Strings factory
    public StringsFactory strFactory;
    
    void Awake()
    {   
        // Init SFX
        sfxManager.ParseAudioList("SFX/SFXList");
        // The saved volume is stored as an int and cast back to VolumeLevel. Without a saved value
        // the volume is MED.
        if(PlayerPrefs.HasKey("SfxVolume"))
            sfxManager.Volume = (VolumeLevel)PlayerPrefs.GetInt("SfxVolume");
        else
            sfxManager.Volume = VolumeLevel.MED;
        
        // Anim callback
        diggerSpr.AnimationEventTriggered = AnimationEventHandler;
        // Both the digger's and the floating head's animators send frame events to
        // AnimationEventHandler, which plays the frame's sound.
        floatHead.GetComponent<tk2dSpriteAnimator>().AnimationEventTriggered = AnimationEventHandler;
        
        // Init skip button
        hasSaveData = System.IO.File.Exists(Application.persistentDataPath + "/player.xml");
        // Must run after hasSaveData is set, because the label and the press action are chosen
        // from it.
        this.InitSkipButton();
    }
    
	// Use this for initialization
	void Start () {
        // This static flag is set whether or not the cutscene will play.
        GameManager.fromTitle = true;
        
        startedLabel.GetComponent<UILabel>().text = strFactory.GetString("MSG_HOW_START");
        continueLabel.GetComponent<UILabel>().text = strFactory.GetString("UI_TAP_CONTINUE");
        
        // Tiles and BGs slider
        Vector3 slideTo = this.transform.position + new Vector3(-5.122051f, 0f, 0f);
        // The tiles move 5.122051 units in 5.122051 seconds, about one unit per second, and repeat
        // without end regardless of Time.timeScale. The target is offset from this object's
        // position rather than the tiles'. The Id lets Step5 kill the tween by name.
        HOTween.To(tiles.transform, 5.122051f, new TweenParms().Prop("position", slideTo).Id("sliderTiles").Ease(EaseType.Linear).Loops(-1).UpdateType(UpdateType.TimeScaleIndependentUpdate));
            
        slideTo = BGs.transform.position + new Vector3(-1.575f, 0, 0);
        // The background covers 1.575 units every 6 seconds, so it scrolls slower than the tiles.
        HOTween.To(BGs.transform, 6f, new TweenParms().Prop("position", slideTo).Id("sliderBG").Ease(EaseType.Linear).Loops(-1).UpdateType(UpdateType.TimeScaleIndependentUpdate));

        // Start steps
        if(hasSaveData)
            return;
        
        step = 1;
        StartCoroutine("Step1");
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Input
        if(allowInput)
        {
            // allowInput is cleared before StepProcessor, so holding a touch advances only one
            // step until a step enables input again.
            if(Input.touchCount > 0)
            {
                allowInput = false;
                StepProcessor();
            }
            if(Input.GetKeyDown("space"))
            {
                allowInput = false;
                StepProcessor();
            }
        }
        
        // Treasure place
        if(placeTreasure)
        {
            // Once the tiles' x falls between -3 and 0, the star ore is placed at a fixed offset
            // from the tiles' origin. It is parented to the tiles so it scrolls with them.
            // Clearing placeTreasure makes this run once.
            if(tiles.transform.position.x <= 0f && tiles.transform.position.x >= -3f)
            {
                Vector3 starPos = tiles.transform.position + new Vector3(4.358788f, -0.05321202f, -0.021f);
                tileStarOre.transform.position = starPos;
                tileStarOre.transform.parent = tiles.transform;
                
                allowInput = false;
                placeTreasure = false;
                findTreasure = true;
            }
        }
        
        // Treasure finding
        if(findTreasure)
        {
            // The tiles travel about one unit per second, so this 0.4-unit window stays open for
            // many frames. Clearing findTreasure keeps StepProcessor from being called more than
            // once.
            if(tiles.transform.position.x <= -3.9f && tiles.transform.position.x >= -4.3f)
            {
                findTreasure = false;
                StepProcessor();
            }
        }
	}
    
    void Digging()
    {
        
    }
    
    IEnumerator Step1()
    {
        // The intro label appears after 1 second, and input opens at once. The tap prompt only
        // appears 4 seconds later, pulsing through a yoyo color tween.
        yield return new WaitForSeconds(1f);
        
        startedLabel.SetActive(true);
        allowInput = true;
        
        yield return new WaitForSeconds(4f);
        
        continueLabel.SetActive(true);
        HOTween.To(continueLabel.GetComponent<UILabel>(), 0.3f, new TweenParms().Prop("color", new Color(0.65f, 0.65f, 0.65f, 1f)).Loops(-1, LoopType.Yoyo));
    }
    
    IEnumerator Step2()
    {
        // Step2 can start while Step1 is still waiting, so Step1 is stopped by name to keep the
        // tap prompt from appearing afterwards.
        StopCoroutine("Step1");
        
        continueLabel.SetActive(false);
        allowInput = false;
        
        // Fade Started Label
        HOTween.To(startedLabel.GetComponent<UILabel>(), 1f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)));
        
        // Thoughts
        thoughts.text = strFactory.GetString("DIAL_OPEN_1");
        HOTween.To(thoughts, 1.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.EaseInCirc));
        
        yield return new WaitForSeconds(2f);
        
        startedLabel.SetActive(false);
        // This moves on to Step3.
        StepProcessor();
    }
    
    IEnumerator Step3()
    {
        // The pause with no arguments halts the running tweens, including both sliders, while the
        // digger stands and looks around. Tweens created after it, such as the light pulse, still
        // run.
        HOTween.Pause();
        allowInput = false;
        
        diggerSpr.Play("Idle");
        yield return new WaitForSeconds(0.6666667f);
        
        // Thoughts
        thoughts.text = string.Empty;
        thoughts.color = new Color(1f, 1f, 1f, 0f);
        
        // Look around
        diggerSpr.Play("Look");
        // The light rises to intensity 4 and back over two yoyo loops of 1.06 seconds each, close
        // to the 2.066667-second wait.
        HOTween.To(dirLight, 1.06f, new TweenParms().Prop("intensity", 4f).Ease(EaseType.EaseInOutQuad).Loops(2, LoopType.Yoyo));
        
        yield return new WaitForSeconds(2.066667f);
        diggerSpr.Play("Idle");
        
        yield return new WaitForSeconds(0.6666667f);
        
        // Play move forward
        diggerSpr.Play("Walk");
        // This resumes the paused sliders, so the scene scrolls again while the digger walks.
        HOTween.Play();
        
        thoughts.text = strFactory.GetString("DIAL_OPEN_2");
        HOTween.To(thoughts, 1.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.EaseInCirc));
        yield return new WaitForSeconds(1.5f);
        
        StepProcessor();
    }
    
    IEnumerator Step4()
    {
        // Step4 only arms the flag. The checks in Update place the ore, wait for it to reach the
        // digger and call StepProcessor.
        placeTreasure = true;
        
        yield return null;
    }
    
    IEnumerator Step5()
    {
        // Killing the sliders by Id stops the scrolling, so the ore stays where the digger hits
        // it.
        HOTween.Kill("sliderTiles");
        HOTween.Kill("sliderBG");
        
        allowInput = false;
        diggerSpr.Play("Idle");
        
        // Thoughts
        thoughts.color = new Color(1f, 1f, 1f, 0f);
        thoughts.text = strFactory.GetString("DIAL_OPEN_3");
        HOTween.To(thoughts, 1.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)).Ease(EaseType.EaseInCirc));
        
        yield return new WaitForSeconds(2f);
        
        // Wack tile
        Vector3 tilePos = tileStarOre.transform.position;
        // The particle point is first the midpoint of digger and ore, and then x and y move
        // halfway again toward the ore. For example, digger x 0 and ore x 4 give 2, then 3. z is
        // fixed in front.
        Vector3 partPos = digger.transform.position/2 + tilePos/2;
        partPos.x = partPos.x/2 + tilePos.x/2;
        partPos.y = partPos.y/2 + tilePos.y/2;
        partPos.z = -0.3f;
        
        // Started by name with a parameter, Step5Dig runs alongside this coroutine. The wait that
        // follows outlasts its 0.3-second delay before the digger returns to Idle.
        StartCoroutine("Step5Dig", partPos);
        
        yield return new WaitForSeconds(0.5454546f);
        diggerSpr.Play("Idle");
        
        // Cam slow and move-in
        HOTween.To(camObj, 2f, new TweenParms().Prop("localPosition", new Vector3(-0.2778417f, 0.3583672f, -10f)).Ease(EaseType.EaseOutQuad));
        
        // Thoughts out
        HOTween.To(thoughts.gameObject.transform, 2f, new TweenParms().Prop("localPosition", new Vector3(16f, 265f, 0f)).Ease(EaseType.EaseOutQuad));
        HOTween.To(thoughts, 2f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).Ease(EaseType.EaseOutQuad));
        
        yield return new WaitForSeconds(0.6666667f);
        
        // Hologram show
        HOTween.To(cam, 2f, new TweenParms().Prop("orthographicSize", 1.5f).Ease(EaseType.EaseOutQuad));
        
        DecoAnims headAnim = floatHead.GetComponent<DecoAnims>();
        tk2dSpriteAnimator headSpri = floatHead.GetComponent<tk2dSpriteAnimator>();
        
        // When the head arrives, the closure turns on its bobbing animation.
        HOTween.To(floatHead.transform, 2f, new TweenParms().Prop("position", new Vector3(-0.7562319f, 0.785064f, -1f)).Ease(EaseType.Linear).OnComplete(delegate
            {
                headAnim.bob = true;
                headAnim.BeginAnims();
            }));
            
        sfxManager.Play("Hologram");

        // Comm to floating head
        StartCoroutine("Step5Dig", partPos);
        yield return new WaitForSeconds(0.5454546f);
        diggerSpr.Play("Idle");
        
        yield return new WaitForSeconds(0.6666667f);
        diggerSpr.Play("Idle");
        
        yield return new WaitForSeconds(0.6666667f);
        StartCoroutine("Step5Dig", partPos);
        yield return new WaitForSeconds(0.5454546f);
        diggerSpr.Play("Idle");
        
        // Scan shake & float tilt
        HOTween.To(floatHead.transform, 0.75f, new TweenParms().Prop("localEulerAngles", new Vector3(0f, 0f, -18f)).Ease(EaseType.EaseOutQuad));
        sfxManager.Play("Hologram");
        
        yield return new WaitForSeconds(0.6666667f);
        
        // Report results
        StartCoroutine("Step5Dig", partPos);
        yield return new WaitForSeconds(0.5454546f);
        diggerSpr.Play("Idle");
        headSpri.Play("Talk");
        
        thoughts.text = strFactory.GetString("DIAL_OPEN_4");
        HOTween.To(thoughts, 1f, new TweenParms().Prop("color", new Color(0.65f, 1f, 0.65f, 1f)));
        
        yield return new WaitForSeconds(0.6666667f);
        
        // Hit more ore
        StartCoroutine("Step5Dig", partPos);
        yield return new WaitForSeconds(0.5454546f);
        diggerSpr.Play("Idle");
        headSpri.Play("Idle");

        // Hey there
        HOTween.To(diggerExclam.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0f, 0.15f, 0f)).Ease(EaseType.EaseOutBack));
        HOTween.To(exclam, 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)));
        sfxManager.Play("Exclamation");
        
        yield return new WaitForSeconds(0.6666667f);
        // The negative x scale mirrors the digger so it faces the other way.
        digger.GetComponent<tk2dSprite>().scale = new Vector3(-1.2f, 1.2f, 1f);
        HOTween.To(exclam, 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)).OnComplete(delegate
            {
                diggerExclam.transform.localPosition = new Vector3(0f, 0f, 0f);
            }));
        
        HOTween.To(thoughts, 0.5f, new TweenParms().Prop("color", new Color(0.65f, 1f, 0.65f, 0f)));
        
        yield return new WaitForSeconds(0.5f);
        
        // Look around
        diggerSpr.Play("Look");
        
        yield return new WaitForSeconds(0.6f);
        
        diggerSpr.Pause();
        
        yield return new WaitForSeconds(0.25f);
        
        headSpri.Play("Talk");
        
        thoughts.text = strFactory.GetString("DIAL_OPEN_5");
        HOTween.To(thoughts, 1f, new TweenParms().Prop("color", new Color(0.65f, 1f, 0.65f, 1f)));
        
        yield return new WaitForSeconds(1f);
        
        // bolt
        bolt.color = new Color(0.4f, 1f, 0f, 1f);
        
        HOTween.To(bolt, 0.2f, new TweenParms().Prop("scale", new Vector3(0.2f, -2f, 1f)).Ease(EaseType.EaseInOutExpo).OnComplete(delegate
            {
                HOTween.To(bolt, 0.15f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)));
                
                // Each explosion is spawned at the digger and destroyed after 0.55 seconds.
                GameObject explosion = Instantiate(Resources.Load("Prefabs/Traps/CaveInExplosion"), digger.transform.position, Quaternion.identity) as GameObject;
                Destroy(explosion, 0.55f);
            }));

        sfxManager.Play("Laser");
        
        yield return new WaitForSeconds(0.5f);
        
        // Making the digger sprite fully transparent and enabling diggerDrill swaps in the drill
        // form.
        digger.GetComponent<tk2dSprite>().color = new Color(0f, 0f, 0f, 0f);
        diggerDrill.SetActive(true);
        headSpri.Play("Idle");
        sfxManager.Play("Smoke");
        
        yield return new WaitForSeconds(0.75f);
        
        exclam.SetSprite("QuestionMark2");
        
        tk2dSprite dFlip = diggerDrill.GetComponent<tk2dSprite>();
        dFlip.scale = new Vector3(1.2f, 1.2f, 1f);
        // The drill is nudged by 0.018 with each flip, alternating +0.018, -0.018, +0.018, -0.018.
        // After the four flips it ends where it started.
        diggerDrill.transform.position += new Vector3(0.018f, 0f, 0f);
        sfxManager.Play("CartoonLook");
        Step5Exclam(20f, 1.5f);
        
        yield return new WaitForSeconds(0.45f);
        
        dFlip.scale = new Vector3(-1.2f, 1.2f, 1f);
        diggerDrill.transform.position += new Vector3(-0.018f, 0f, 0f);
        sfxManager.Play("CartoonLook");
        Step5Exclam(-30f, 1.4f);
        
        yield return new WaitForSeconds(0.45f);
        
        dFlip.scale = new Vector3(1.2f, 1.2f, 1f);
        diggerDrill.transform.position += new Vector3(0.018f, 0f, 0f);
        sfxManager.Play("CartoonLook");
        Step5Exclam(25f, 1.6f);
        
        yield return new WaitForSeconds(0.45f);
        
        dFlip.scale = new Vector3(-1.2f, 1.2f, 1f);
        diggerDrill.transform.position += new Vector3(-0.018f, 0f, 0f);
        sfxManager.Play("CartoonLook");
        Step5Exclam(-8f, 1.3f);
        
        yield return new WaitForSeconds(0.5f);
        
        // From here on, diggerSpr refers to the drill's animator, so later Play calls animate the
        // drill.
        diggerSpr = diggerDrill.GetComponent<tk2dSpriteAnimator>();
        diggerSpr.Play("LookUp");
        diggerExclam.transform.localEulerAngles = new Vector3(0f, 0f, 0f);
        diggerExclam.transform.localPosition = new Vector3(0f, 0f, 0f);
        exclam.color = new Color(1f, 1f, 1f, 0f);
        exclam.SetSprite("ExclamationMark");
        
        yield return new WaitForSeconds(0.2f);
        
        diggerDrill.GetComponent<tk2dSpriteAnimator>().Pause();
        HOTween.To(thoughts, 0.5f, new TweenParms().Prop("color", new Color(0.65f, 1f, 0.65f, 0f)));
        
        yield return new WaitForSeconds(0.5f);
        
        headSpri.Play("Talk");
        
        thoughts.text = strFactory.GetString("DIAL_OPEN_6");
        HOTween.To(thoughts, 1f, new TweenParms().Prop("color", new Color(0.65f, 1f, 0.65f, 1f)));
        
        yield return new WaitForSeconds(1.25f);
        
        bolt.color = new Color(0.4f, 1f, 0f, 1f);
        
        // The longer stretch to -3.5 reaches the falling tile, where this explosion is spawned.
        HOTween.To(bolt, 0.2f, new TweenParms().Prop("scale", new Vector3(0.2f, -3.5f, 1f)).Ease(EaseType.EaseInOutExpo).OnComplete(delegate
            {
                HOTween.To(bolt, 0.15f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)));
                
                GameObject explosion = Instantiate(Resources.Load("Prefabs/Traps/CaveInExplosion"), fallTile.transform.position, Quaternion.identity) as GameObject;
                Destroy(explosion, 0.55f);
            }));
        
        sfxManager.Play("Laser");
        
        yield return new WaitForSeconds(0.3f);
        
        headSpri.Play("Idle");
        sfxManager.Play("Smoke");
        
        yield return new WaitForSeconds(0.55f);
        
        fallSpr.color = new Color(1f, 1f, 1f, 1f);
        // The tile sprite shakes in place. The closure then drops fallTile to the world position
        // (0, -3, 0).
        HOTween.Shake(fallSpr.transform, 1.2f, new TweenParms().Prop("position", new Vector3(0f, 0.05f, 0f), true).OnComplete(delegate
            {
                HOTween.To(fallTile.transform, 0.5f, new TweenParms().Prop("position", new Vector3(0f, -3f, 0f)).Ease(EaseType.EaseInQuad));
            }), 0.1f, 0.12f);
        
        sfxManager.Play("Pop");
        
        yield return new WaitForSeconds(0.566667f);
        
        HOTween.To(exclam, 0.5f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)));
        HOTween.To(diggerExclam.transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3(0f, 0.15f, 0f)).Ease(EaseType.EaseOutBack));
        sfxManager.Play("Exclamation");
        
        yield return new WaitForSeconds(1.3f);
        
        // Fall down deep
        diggerSpr.Play("FreeFall");
        
        thoughts.text = strFactory.GetString("DIAL_OPEN_7");
        HOTween.To(thoughts, 1f, new TweenParms().Prop("color", new Color(0.65f, 1f, 0.65f, 1f)));
        
        HOTween.To(digger.transform, 0.7f, new TweenParms().Prop("position", new Vector3(0f, -3f, 0f)).Ease(EaseType.EaseInQuad));
        sfxManager.Play("Fall");
        // After 4 seconds, StepProcessor reaches step 6 and fades to the title scene.
        yield return new WaitForSeconds(4f);
        
        StepProcessor();
    }
    
    /// <summary>
    /// Plays Dig, and 0.3 seconds later shakes the ore sideways and spawns a dirt puff at partPos.
    /// The caller sets Idle afterwards.
    /// </summary>
    IEnumerator Step5Dig(Vector3 partPos)
    {
        diggerSpr.Play("Dig");
        
        yield return new WaitForSeconds(0.3f);
        
        HOTween.Shake(tileStarOre.transform, 0.2f, new TweenParms().Prop("position", new Vector3(0.15f, 0f, 0f), true), 0.1f, 0.12f);
        GameObject particlePrefab = (GameObject)Resources.Load("Particles/TileDirtPuff");
        Instantiate(particlePrefab, partPos, Quaternion.Euler(0f, 0f, 0f));
    }
    
    /// <summary>
    /// Resets the mark's tilt, position, color and scale, then tweens it over 0.445 seconds. It
    /// drifts to x = zRot × -0.015, so zRot 20 gives -0.3, and it grows to newSize. The callers'
    /// 0.45-second waits let each tween finish.
    /// </summary>
    void Step5Exclam(float zRot, float newSize)
    {
        diggerExclam.transform.localEulerAngles = new Vector3(0f, 0f, zRot);
        diggerExclam.transform.localPosition = new Vector3(0f, 0f, 0f);
        exclam.color = new Color(1f, 1f, 1f, 1f);
        diggerExclam.transform.localScale = new Vector3(1f, 1f, 1f);
        
        HOTween.To(diggerExclam.transform, 0.445f, new TweenParms().Prop("localPosition", new Vector3(zRot * -0.015f, 0.3f, 0f)).Prop("localScale", new Vector3(newSize, newSize, 1f)));
        HOTween.To(exclam, 0.445f, new TweenParms().Prop("scale", new Vector3(2f, 2f, 1f)));
    }
    
    void StepProcessor()
    {
        if(hasSaveData)
            return;
            
        // Incrementing first means the first call after Start's step 1 starts Step2. Values above
        // 6 start nothing.
        step++;
        
        if(step == 2)
            StartCoroutine("Step2");
        
        if(step == 3)
            StartCoroutine("Step3");
        
        if(step == 4)
            StartCoroutine("Step4");
        
        if(step == 5)
            StartCoroutine("Step5");
        
        if(step == 6)
            GameManager.FadeTransition("TitleScreen", 2f);
    }
    
    private void AnimationEventHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
    {
        StartCoroutine(PlaySound(animator, clip, frameNum));
    }
    
    public IEnumerator PlaySound(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNum)
    {
        // The frame's eventInfo string is used as the sound key and played at full volume.
        string sfxKey = clip.GetFrame(frameNum).eventInfo;
        float volume = 1f;
        
        sfxManager.Play(sfxKey, volume);
        yield return null;
    }
    
    public void InitSkipButton()
    {
        UILabel label = skipButton.GetComponentInChildren<UILabel>();
        
        if(hasSaveData)
            label.text = strFactory.GetString("UI_LOAD_GAME");
        else
            label.text = strFactory.GetString("UI_SKIP");
        
        // onPress fires with pressed true on press and false on release, and only the press acts.
        UIEventListener listener = UIEventListener.Get(skipButton);
        if(listener)
        {
            listener.onPress = delegate(GameObject go, bool pressed) {
                if(pressed)
                {
                    // goto next scene
                    if(hasSaveData)
                    {
                        // The static loadScene flag is set before the fade to MetaLevel1.
                        GameManager.loadScene = true;
                        GameManager.FadeTransition("MetaLevel1", 2f);
                    }
                    else
                        GameManager.FadeTransition("TitleScreen", 2f);
                }
            };
        }
    }
}
