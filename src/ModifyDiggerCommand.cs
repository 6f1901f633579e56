/*
 * Treasure command that raises one digger stat by a random amount, either permanently or for a
 * random number of seconds. The constructor rolls the amount and the optional duration, builds the
 * notification, and registers the command with GameManager as a temporary upgrade. Execute applies
 * the boost directly, or through AnimateDeco when a tile is the source. Timed boosts start a
 * CountdownTimer, and Update then removes the decoration and reverts the stat when the timer runs
 * out. A durability boost from a tile is instead added one point at a time through a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class ModifyDiggerCommand : TreasureCommand {
    private string stat;
    private int val;
    private float duration;
    private CountdownTimer timer;
    private Digger digger;
    private string message;
    private GameObject decoObj;
    public ModifyDiggerCommand(string[] parameters):base(parameters) {
        if(parameters.Length >= 3) {
            this.stat = parameters[0];
            int minVal = int.Parse(parameters[1]);
            int maxVal = int.Parse(parameters[2]);
            // Integer Random.Range excludes its upper bound, hence the +1: parameters 2 and 5 give
            // a value from 2 to 5 inclusive.
            this.val = Random.Range(minVal, maxVal + 1);
            this.message = "+" + this.val.ToString() + " " + UpgradeResolver.GetItemString(stat);
            if(parameters.Length >= 5) {
                float l2 = float.Parse(parameters[3]);
                float h2 = float.Parse(parameters[4]);
                this.duration = Random.Range(l2, h2);
                this.message += "(" + this.duration.ToString() + " " + Singleton<GameManager>.Instance.StrFactory.GetString("UI_SECONDS") + ")";
            } else {
                // -1 marks an untimed boost; untimed boosts never set executed, so Update and
                // Revert leave them alone.
                this.duration = -1.0f;
            }

            Singleton<GameManager>.Instance.AddTempUpgrade(this);
        } else {
            UnityEngine.Debug.Log("Insufficient number of parameters!");
        }
    }

    public override void Update() {
        if(!executed)
            return;

        this.timer.Update();
        if(this.timer.HasElapsed()) {
            if (decoObj != null) {
                Singleton<GameManager>.Instance.DestroyInstance("Markers", decoObj, 0.0f);
                decoObj = null;
            }
            this.Revert();
        }
    }

    public override void Execute() {
        if (executed)
            return;

        this.digger = Singleton<GameManager>.Instance.CurrentDigger;
        // The timer is created before AnimateDeco runs, because the timed branch there hands the
        // timer to the HUD.
        if(this.duration != -1.0f) {
            this.timer = new CountdownTimer(this.duration, false);
            executed = true;
        }

        if(sourceTile == null) {
            UpgradeResolver.ResolveUpgrade(new KeyValuePair<string, string>(stat, val.ToString()), this.digger);
        } else {
            AnimateDeco();
        }

        Singleton<GameManager>.Instance.PushNotifMessage(this.message);
    }

    public void AnimateDeco() {
        decoObj = sourceTile.GetDecoClone();

        if (decoObj != null) {
            decoObj.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            if(this.duration != -1.0f) {
                string spriteName = decoObj.GetComponentInChildren<tk2dSprite>().GetCurrentSpriteDef().name;
                Singleton<GameManager>.Instance.StrataHud.ShowDiggerTimer(this.timer, spriteName);

                // The decoration shrinks but stays alive until Update destroys it when the timer
                // elapses.
                HOTween.To(decoObj.transform, 1.5f, new TweenParms().Prop("localScale", Vector3.zero));
                UpgradeResolver.ResolveUpgrade(new KeyValuePair<string, string>(stat, val.ToString()), this.digger);
                Singleton<GameManager>.Instance.SfxManager.Play("TimedPowerup");
            } else if (this.stat == Singleton<GameManager>.Instance.StrFactory.GetString("UPGRADE_DURABILITY")) {
			    Singleton<GameManager>.Instance.DestroyInstance("Markers", decoObj, 0.0f);
			    decoObj = null;
			    StaticCoroutine.DoCoroutine(ContinuousResolve(0.1f));
            } else {
			    //Render above LootBag
			    Camera mainCam = Camera.main;
			    Vector3 starPos = mainCam.ViewportToWorldPoint(new Vector3(0.1f, 1.0f, 0));
			    Vector3 flyPos = mainCam.transform.InverseTransformPoint(starPos);
			
			    Hashtable settings = new Hashtable();
			    settings.Add("flyPos", flyPos);

			    FlyObject flyObj = decoObj.AddComponent<FlyObject>();
                decoObj.transform.parent = mainCam.transform;
                decoObj.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
                flyObj.Init(settings, 2.0f, null, true);

                UpgradeResolver.ResolveUpgrade(new KeyValuePair<string, string>(stat, val.ToString()), this.digger);
            }
        } else {
            // A tile with nothing to fly, such as where a monster fell, gives the boost at once.
            UpgradeResolver.ResolveUpgrade(new KeyValuePair<string, string>(stat, val.ToString()), this.digger);
        }
    }

    public override string GetMessage() {
        return message;
    }

    /// <summary>
    /// Undoes the boost with the same stat and amount and clears executed, so it runs at most once
    /// per Execute.
    /// </summary>
    public void Revert() {
        if (executed) {
            UpgradeResolver.ResolveDowngrade(new KeyValuePair<string, string>(stat, val.ToString()), this.digger);
            this.executed = false;
        }
    }
    /// <summary>
    /// Spawns one repeating HUD icon per point of val, with duration seconds between spawns. Each
    /// icon's callback adds 1 to the stat, so the total matches val.
    /// </summary>
    public IEnumerator ContinuousResolve(float duration) {
        for (int i = 0; i < val; i++) {
            Singleton<GameManager>.Instance.StrataHud.SpawnIconRepeat(sourceTile, 2.0f,
                delegate {
                    UpgradeResolver.ResolveUpgrade(new KeyValuePair<string, string>(stat, "1"), this.digger);
                });
            yield return new WaitForSeconds(duration);
        }
    }
}
