using UnityEngine;
using System.Collections;

using Holoville.HOTween;
using Holoville.HOTween.Core;

using PathologicalGames;

/// <summary>
/// Makes whatever object this is attached to fly towards provided end point.
/// </summary>
public class FlyObject : MonoBehaviour
{
    private CountdownTimer timer;

    /// <summary>
    /// Makes whatever GameObject this is attached to fly towards provided end point.
    /// </summary>
    /// <param name="ht">
    ///     A HashTable containing either an End Position for the object to fly towards.
    ///     If nothing is provide, the object will fly towards the target.
    /// </param>
    public void Init(Hashtable ht, float duration, VoidDelegate postRoutine, bool destroyAfter = true)
    {
        // All options come from the hashtable keys; missing keys add nothing to the tween, and the
        // ease is EaseInBack unless curveMove gives one.
        TweenParms tp = new TweenParms().Ease(EaseType.EaseInBack);


        if (ht.ContainsKey("flyPos"))
        {
            Vector3 flyPos = (Vector3)ht["flyPos"];
            tp.Prop("localPosition", flyPos);
        }
        if (ht.ContainsKey("targetScale"))
        {
            Vector3 target = (Vector3)ht["targetScale"];
            tp.Prop("localScale", target);
        }
        if(ht.ContainsKey("curveMove"))
        {
            tp.Ease((EaseType)ht["curveMove"]);
        }

        HOTween.To(transform,
                duration,
                tp.OnComplete(() =>
                                {
                                    if (postRoutine != null)
                                        postRoutine();

                                    if (destroyAfter == true)
                                    {
                                        // Returns the object to the markers pool instead of
                                        // destroying it.
                                        Singleton<GameManager>.Instance.DestroyInstance(Constants.POOL_MARKERS, this.gameObject);
                                    }
                                }));


    }

}
