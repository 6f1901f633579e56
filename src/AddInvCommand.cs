/*
 * Treasure command that gives the current digger an inventory item, with an animation when the
 * treasure came from a tile. The constructor reads the item name and an optional count and builds
 * the notification text. Execute runs once and either animates the tile's decoration or adds the
 * item at once. For an amulet, the item is added only at the end of a chain of tweens (fly, ray
 * spin and scale, fade), which also locks camera zoom and later unlocks it. Other items are added
 * immediately while their icon flies toward the top-left of the screen and shrinks away.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using PathologicalGames;

public class AddInvCommand:TreasureCommand {
    private string invItem;
    private string message;
    private Digger digger;
    private int num = 1;
    /// <summary>
    /// The count is read only when exactly two parameters are given; with three or more parameters
    /// it stays at 1.
    /// </summary>
    public AddInvCommand(string[] parameters):base(parameters) {
        if (parameters.Length > 0) {
            this.invItem = parameters[0];
            if (parameters.Length == 2) {
                this.num = int.Parse(parameters[1]);
            }
            this.message = "+" + this.num.ToString() + " " + Singleton<GameManager>.Instance.StrFactory.GetString(this.invItem + " - Name");
        } else {
            UnityEngine.Debug.Log("Insufficient number of parameters!");
        }
    }
    public override void Update() {
        
    }

    public override string GetMessage() {
        return message;
    }

    public string GetItem() {
        return invItem;
    }

    public int GetItemNum() {
        return num;
    }

    public override void Execute() {
        if (executed)
            return;

        this.digger = Singleton<GameManager>.Instance.CurrentDigger;
        if (sourceTile) {
            AnimateDeco();
        } else {
            AddItem();
        }
        executed = true;
    }

    /// <summary>
    /// Camera zoom stays locked from here until FadeRay's completion callback runs, so that
    /// callback must run for zoom to be released.
    /// </summary>
    public void AnimateDeco() {
        GameObject decoObj = sourceTile.GetDecoClone();

        //Render above LootBag
        if (decoObj != null) {
            if (this.invItem == "Amulet") {
                this.digger.CamHandler.lockZoom = true;
                decoObj.transform.parent = digger._transform;

                FlyObject flyObj = decoObj.AddComponent<FlyObject>();
                Hashtable settings = new Hashtable();
                settings.Add("flyPos", new Vector3(0.0f, 0.75f, 0.0f));
                flyObj.Init(settings, 0.5f, delegate {
                    AddRay(decoObj);
                    Singleton<GameManager>.Instance.SfxManager.Play("ItemAcquired");
                }, false);

                GAHelper.PushAmuletEvent();
            } else {
                Camera mainCam = Camera.main;
                // A viewport point near the top-left corner is converted into the camera's local
                // space, because the icon is reparented to the camera before it flies.
                Vector3 starPos = mainCam.ViewportToWorldPoint(new Vector3(0.085f, 0.98f, 0));
                Vector3 flyPos = mainCam.transform.InverseTransformPoint(starPos);

                Hashtable settings = new Hashtable();
                settings.Add("flyPos", new Vector3(flyPos.x, flyPos.y, 1.0f));
                settings.Add("targetScale", new Vector3(0.5f, 0.5f, 1.0f));
                settings.Add("curveMove", EaseType.EaseOutSine);

                FlyObject flyObj = decoObj.AddComponent<FlyObject>();
                decoObj.transform.parent = mainCam.transform;
                flyObj.Init(settings, 2.0f, delegate {
                    AddToLootBag(decoObj);
                }, false);

                AddItem();
            }
        } else {
            // A tile with nothing to fly, such as where a monster fell, gives the item at once.
            AddItem();
        }
    }
    
    public void AddRay(GameObject parent) {
        GameObject prefab = PoolManager.Pools["Markers"].prefabs["Rays"].gameObject;
        GameObject ray = Singleton<GameManager>.Instance.InstantiatePrefab("Markers", prefab);
        ray.name = "Ray";
        ray.transform.parent = parent.transform;
        ray.transform.localPosition = Vector3.zero;

        // Ray size follows the current zoom: at an orthographicSize equal to MIN_CAM_ZOOM the
        // target scale is 1.5, and at twice that size it is 3.
        float scale = Camera.main.orthographicSize / Constants.MIN_CAM_ZOOM;
        
        HOTween.To(ray.transform, 7.0f, new TweenParms().Prop("localEulerAngles", new Vector3(0f, 0f, 360f)).Ease(EaseType.Linear));
        HOTween.To(ray.transform, 1.0f, new TweenParms().Prop("localScale", new Vector3(1.5f * scale, 1.5f * scale, 1f)));
        HOTween.To(parent.transform, 1.0f, new TweenParms().Prop("localScale", new Vector3(1.5f * scale, 1.5f * scale, 1f)).OnComplete(delegate {
            FadeRay(parent);
        }));
    }

    public void FadeRay(GameObject parent) {
        // Every child with a tk2dSprite fades to clear over 1.5 s. Only the child named "Ray" gets
        // the completion callback, so the item is added and the object destroyed once, when that
        // fade ends.
        foreach (Transform child in parent.transform) {
            tk2dSprite childSprite = child.GetComponent<tk2dSprite>();
            if (childSprite != null) {
                TweenParms tp = new TweenParms().Prop("color", Color.clear);

                if (child.name == "Ray") {
                    tp.OnComplete(delegate {
                        this.AddItem();
                        digger.CamHandler.lockZoom = false;

                        Singleton<GameManager>.Instance.DestroyInstance("Markers", parent, 0.0f);
                    });
                }

                HOTween.To(childSprite, 1.50f, tp);
            }
        }
    }

    public void AddItem() {
        GameObject obj = (sourceTile == null) ? null : sourceTile.gameObject;
        digger.Inventory.AddItem(invItem, num, true, obj);
        Hashtable questData = new Hashtable();
        questData.Add("itemName", invItem);
        // Reports the pickup, with the item name, to quests of the find type.
        Singleton<GameManager>.Instance.CurrentStrata.ResolveQuests(QuestType.FIND_QUEST, questData);
    }

    public void AddToLootBag(GameObject decoObj) {
        // Drops the icon 0.2 units while shrinking it to nothing, then returns it to the Markers
        // pool.
        HOTween.To(decoObj.transform, 0.50f,
            new TweenParms().
            Prop("localPosition", decoObj.transform.localPosition - new Vector3(0f, 0.2f, 0f)).
            Prop("localScale", new Vector3(0f, 0f, 0f)).
            OnComplete(delegate {
                Singleton<GameManager>.Instance.DestroyInstance("Markers", decoObj, 0.0f);
            }));
    }
}
