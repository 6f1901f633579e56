/*
 * Controls a Unity light whose cone narrows as it burns down, and tracks the strata tiles it
 * lights. Init sizes it: the serialized lightPower sets the full cone angle and the burn duration,
 * while a LightSize tier, chosen in UpdateLightSize by comparing lightPower with the strata
 * darkness, picks the deduction values and spotlight settings. Each Update steps spotAngle down
 * through fixed bands as the countdown runs out, and destroys the object when it elapses;
 * RestoreLight and SetLightPercentage add time back. Init must run before any timer or tile
 * method, since it creates the timer and the tile list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightSource : MonoBehaviour
{
    public static int DIGGER_LIGHT_ID = 0;

    [SerializeField]
    private tk2dSprite sprite;
    private Light spotLight;
    [SerializeField]
    private bool permanent;
    [SerializeField]
    private float lightPower;
    [SerializeField]
    private StrataTile parentTile;
    /// <summary>
    /// Span of the cone above MIN_LIGHT_ANGLE; UpdateLight scales it to get the shrinking angles.
    /// </summary>
    private float angleRange;
    private float spotAngle;
    private CountdownTimer timer, fpsTimer;
    /// <summary>
    /// Tiles this light has marked as lit, kept so ClearLitTiles can call Unlit on each of them; it
    /// is null until Init runs.
    /// </summary>
    private ArrayList lightedList;
    public bool decoMode;
    public bool destructible;
    public bool initialized;

    private bool pulseDir;
    /// <summary>
    /// Total burn time, proportional to angleRange, so a wider light lasts longer.
    /// </summary>
    private float duration;

    /// <summary>
    /// These hold the medium values until Init overwrites them with the values for the chosen tier.
    /// </summary>
    public float emptyLightDeduct = Constants.MID_LIGHT_EMPTY_DEDUCT;
    public float filledLightDeduct = Constants.MID_LIGHT_FILLED_DEDUCT;

    public void Init(LightSize lightPower)
    {
        spotLight = GetComponentInChildren<Light>();
        // Uses the float field, not the LightSize parameter; the parameter only selects the
        // constant sets in the switch below.
        angleRange = this.lightPower - Constants.MIN_LIGHT_ANGLE;
        duration = angleRange * Constants.LIGHT_POWER_DURATION;

        initialized = true;
        spotAngle = this.lightPower;

        if (Constants.DEBUG_LIGHT_SOURCE)
        {
            InvokeRepeating("PrintLightValue", 0.0f, 1f);
        }

        switch (lightPower)
        {
            case LightSize.SMALL:
                SetLightDeductions(Constants.LOW_LIGHT_EMPTY_DEDUCT, Constants.LOW_LIGHT_FILLED_DEDUCT);
                SetSpotlightParam(Constants.LOW_LIGHT_ANGLE, Constants.LOW_LIGHT_RANGE, Constants.LOW_LIGHT_INTENSITY);
                break;
            case LightSize.SMALLMED:
                SetLightDeductions(Constants.LOWMID_LIGHT_EMPTY_DEDUCT, Constants.LOWMID_LIGHT_FILLED_DEDUCT);
                SetSpotlightParam(Constants.LOWMID_LIGHT_ANGLE, Constants.LOWMID_LIGHT_RANGE, Constants.LOWMID_LIGHT_INTENSITY);
                break;
            case LightSize.MEDIUM:
                SetLightDeductions(Constants.MID_LIGHT_EMPTY_DEDUCT, Constants.MID_LIGHT_FILLED_DEDUCT);
                SetSpotlightParam(Constants.MID_LIGHT_ANGLE, Constants.MID_LIGHT_RANGE, Constants.MID_LIGHT_INTENSITY);
                break;
            case LightSize.MEDLARGE:
                SetLightDeductions(Constants.MIDHIGH_LIGHT_EMPTY_DEDUCT, Constants.MIDHIGH_LIGHT_FILLED_DEDUCT);
                SetSpotlightParam(Constants.MIDHIGH_LIGHT_ANGLE, Constants.MIDHIGH_LIGHT_RANGE, Constants.MIDHIGH_LIGHT_INTENSITY);
                break;
            case LightSize.LARGE:
                SetLightDeductions(Constants.HIGH_LIGHT_EMPTY_DEDUCT, Constants.HIGH_LIGHT_FILLED_DEDUCT);
                SetSpotlightParam(Constants.HIGH_LIGHT_ANGLE, Constants.HIGH_LIGHT_RANGE, Constants.HIGH_LIGHT_INTENSITY);
                break;
            case LightSize.SPECIAL:
                SetLightDeductions(Constants.SPECIAL_LIGHT_EMPTY_DEDUCT, Constants.SPECIAL_LIGHT_FILLED_DEDUCT);
                SetSpotlightParam(Constants.SPECIAL_LIGHT_ANGLE, Constants.SPECIAL_LIGHT_RANGE, Constants.SPECIAL_LIGHT_INTENSITY);
                break;
        }

        lightedList = new ArrayList();
        timer = new CountdownTimer(duration, false);
        StartCoroutine(PulseLightTimer());
    }

    void Start()
    {
        if (decoMode && parentTile != null)
        {
            // Deco lights pick their tier from the current strata darkness and then spread light
            // to nearby tiles from their parent tile.
            UpdateLightSize(lightPower, Singleton<GameManager>.Instance.CurrentStrata.Darkness);
            StaticCoroutine.DoCoroutine(LightPropagator.PropagateLight(this, parentTile));
        }

        Vector3 pos = transform.position;
        // Keeps the light at a fixed depth offset from the current strata layer.
        pos.z = Singleton<GameManager>.Instance.CurrentStrata.transform.position.z + Constants.LIGHT_ZPOS;
        transform.position = pos;
    }

    public void UpdateLightSize(float lightPower, float darkness)
    {
        // Tiers by the gap between power and darkness, for example power 5 with darkness 6 gives
        // SMALLMED, with darkness 8 gives SMALL, and with darkness 5 gives MEDIUM; power 6 with
        // darkness 5 gives MEDLARGE, with darkness 4 gives LARGE, and with darkness 3 or less
        // gives SPECIAL.
        if (lightPower < darkness)
        {
            // If we are in stronger darkness, change to small already for all
            if (darkness - lightPower == 1)
            {
                Init(LightSize.SMALLMED);
            }

            else
            {
                Init(LightSize.SMALL);
            }
        }

        else if (lightPower > darkness)
        {
            if (lightPower - darkness == 1)
            {
                Init(LightSize.MEDLARGE);
            }

            else if (lightPower - darkness >= 1 && lightPower - darkness < 3)
            {
                Init(LightSize.LARGE);
            }

            else
            {
                Init(LightSize.SPECIAL);
            }
        }

        else
        {
            Init(LightSize.MEDIUM);
        }
    }

    private void SetLightDeductions(float emptyDeduct, float filledDeduct)
    {
        emptyLightDeduct = emptyDeduct;
        filledLightDeduct = filledDeduct;
    }

    private void SetSpotlightParam(float angle, float range, float intensity)
    {
        // Does nothing if no child Light was found, so only the deduction values change.
        if (spotLight != null)
        {
            spotLight.spotAngle = angle;
            spotLight.range = range;
            spotLight.intensity = intensity;
        }
    }

    private IEnumerator PulseLightTimer()
    {
        // Flips the pulse direction every 1.25 seconds by starting a fresh copy of itself, so the
        // cone grows for one interval and shrinks for the next.
        yield return new WaitForSeconds(1.25f);
        pulseDir = !pulseDir;
        StartCoroutine(PulseLightTimer());
    }

    public void UnmarkAsDeco()
    {
        decoMode = false;
    }

    public tk2dSprite SpriteRef
    {
        get
        {
            return sprite;
        }
        set
        {
            sprite = value;
        }
    }

    public StrataTile ParentTile
    {
        get
        {
            return parentTile;
        }
        set
        {
            parentTile = value;
        }
    }

    public float LightPower
    {
        get
        {
            return lightPower;
        }
        set
        {
            lightPower = value;
        }
    }

    void Update()
    {
        CheckSpotlight();

        if (fpsTimer != null)
        {
            fpsTimer.Update();

            if (fpsTimer.HasElapsed())
            {
                fpsTimer = null;
                // Low frame rate lasted for the whole countdown, so the child spotlight object is
                // removed; after that spotLight reads as null and CheckSpotlight stops acting.
                Destroy(spotLight.gameObject);
            }
        }

        if (pulseDir)
        {
            // This change is per frame, not per second, and while the timer is still running
            // UpdateLight replaces it with a band value, so the pulse lasts only for permanent or
            // uninitialized lights.
            spotAngle += Constants.pulseAngle;
        }

        else if (!pulseDir)
        {
            spotAngle -= Constants.pulseAngle;
        }

        // Permanent lights never burn down; their timer is not advanced here.
        if (!initialized || permanent)
        {
            return;
        }

        UpdateLight();
    }

    public void CheckSpotlight()
    {
        if (spotLight != null && decoMode)
        {
            // Only a known, positive frame rate at or below the limit starts the countdown, and it
            // starts once, so it keeps running while the frame rate stays low.
            if (HUDFPS.fps != float.NaN && HUDFPS.fps > 0 && Mathf.Floor(HUDFPS.fps) <= Constants.LIGHT_MIN_FPS)
            {
                if (fpsTimer == null)
                {
                    fpsTimer = new CountdownTimer(5, false);
                }
            }

            else
            {
                // Any frame with an acceptable frame rate cancels the countdown, so the next drop
                // starts it again from the beginning.
                fpsTimer = null; 
            }
        }
    }

    private void UpdateLight()
    {
        timer.Update();
        float remainingPercent = (duration - timer.TimeElapsed()) / duration;

        float angle = spotAngle;

        // Bands of remaining time map to fractions of angleRange above the minimum: above 75%
        // gives the full lightPower, then 90%, 75% and 25% of the range, then the bare minimum;
        // for example, with 60% left the angle is 0.9 × angleRange + MIN_LIGHT_ANGLE.
        if (remainingPercent > 0.75f)
        {
            angle = lightPower;
        }

        else if (remainingPercent > 0.5f)
        {
            angle = 0.90f * angleRange + Constants.MIN_LIGHT_ANGLE;
        }

        else if (remainingPercent > 0.25f)
        {
            angle = 0.75f * angleRange + Constants.MIN_LIGHT_ANGLE;
        }

        else if (remainingPercent > 0.1f)
        {
            angle = 0.25f * angleRange + Constants.MIN_LIGHT_ANGLE;
        }

        else if (remainingPercent > 0f)
        {
            angle = Constants.MIN_LIGHT_ANGLE;
        }

        if (timer.HasElapsed())
        {
            // When time runs out, the scene ambient light goes black before the light and its lit
            // tiles are released.
            RenderSettings.ambientLight = Color.black;
            DestroyLight();
        }

        if (angle != spotAngle)
        {
            spotAngle = angle;
        }
    }

    public float GetRadius()
    {
        // Converts the cone angle to a tile radius, for example an angle of 35 with a per-unit
        // angle of 10 gives 3.5.
        return spotAngle / Constants.SINGLE_UNIT_ANGLE;
    }

    public float GetSpotAngle()
    {
        return spotAngle;
    }

    public void SetSpotAngle(float angle)
    {
        spotAngle = angle;
    }

    /// <summary>
    /// Percent is on a 0 to 100 scale; for example, with a duration of 20, 5 left and percent 50,
    /// the remaining time becomes 15, and percent 100 would give 25, which is capped at 20.
    /// </summary>
    public void RestoreLight(float percent)
    {
        float restoredTime = timer.GetRemainingTime() + duration * (percent / 100f);

        if (restoredTime > duration)
        {
            restoredTime = duration;
        }

        timer.Reset(restoredTime);

        if (Constants.DEBUG_LIGHT_SOURCE)
        {
            PrintLightValue();
        }
    }

    private void PrintLightValue()
    {
        Debug.Log("Light Time: " + (duration - timer.TimeElapsed()));
        Debug.Log("Light Percentage: " + GetLightPercentage());
    }

    public void MarkAsPermanent()
    {
        permanent = true;
    }

    public void UnmarkAsPermanent()
    {
        permanent = false;
    }

    public void SetLightPercentage(float percent)
    {
        // Unlike RestoreLight, percent here is a fraction from 0 to 1 of the full duration, the
        // same scale GetLightPercentage returns.
        timer.Reset(duration * percent);
    }

    public float GetLightPercentage()
    {
        return timer.GetRemainingTime() / duration;
    }

    public void AddLitTile(StrataTile tile)
    {
        // Needs Init first, because lightedList is created there.
        lightedList.Add(tile);
    }

    public void ClearLitTiles()
    {
        // Before Init there is no list to clear.
        if (!initialized)
        {
            return;
        }

        foreach (StrataTile tile in lightedList)
        {
            // Skips tiles that were destroyed after being lit; each remaining tile is told this
            // light's instance id so it can drop this light.
            if (tile != null)
            {
                tile.Unlit(GetInstanceID());
            }
        }

        lightedList.Clear();
    }

    public void DestroyLight()
    {
        // Tiles are released before the object is destroyed, so none are left marked lit by a
        // light that no longer exists.
        ClearLitTiles();
        Destroy(gameObject);
    }
}
