/*
 * Finds level objects that carry HOPath, HOScale or HORot components and starts a HOTween tween on
 * each one's local position, scale or rotation. Init runs SeekTweens then LauchTweens, while
 * ResetTweens clears the list, rebuilds it and restarts the tweens after short delays. Start
 * initialises HOTween and kills any tweens already running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Holoville.HOTween;

using Holoville.HOTween.HOPath;
using Holoville.HOTween.HOScale;
using Holoville.HOTween.HORot;

public class PathManager : Singleton<PathManager> {

    /// <summary>
    /// Filled by SeekTweens, which appends without clearing; resetTweens clears it first, so each
    /// object is listed once per rebuild.
    /// </summary>
    public List<Transform> ObjectsToTween = new List<Transform>();

    void Start () {
        HOTween.Init(true, true, true);
        HOTween.Kill();
    }

    public void Init () {
        SeekTweens();
        LauchTweens();
    }

    public void SeekTweens () {

        //Sommets
        foreach (GameObject obj in Singleton<LevelController>.Instance.GameObjectsInLevel) {

            // The else-if chain lists an object once even when it has several of these components;
            // LauchTweens then checks each component separately, so such an object gets one tween
            // per component.
            if (obj != null && obj.GetComponent<HOPath>() != null) {
                ObjectsToTween.Add(obj.transform);
            } else if (obj != null && obj.GetComponent<HOScale>() != null) {
                ObjectsToTween.Add(obj.transform);
            } else if (obj != null && obj.GetComponent<HORot>() != null) {
                ObjectsToTween.Add(obj.transform);
            }

            //Childs
            if (obj != null && obj.name == "ChildContainer" && obj.transform.childCount > 0) {


                // Only direct children of an object named exactly "ChildContainer" are examined;
                // the container itself is checked above like any other object.
                foreach (Transform t in obj.transform) {

                    if (t != null && t.GetComponent<HOPath>() != null) {
                        ObjectsToTween.Add(t.transform);
                    } else if (t != null && t.GetComponent<HOScale>() != null) {
                        ObjectsToTween.Add(t.transform);
                    } else if (t != null && t.GetComponent<HORot>() != null) {
                        ObjectsToTween.Add(t.transform);
                    }
                }
            }

        }
    }

    public void LauchTweens () {
        foreach (Transform tr in ObjectsToTween) {
            if (tr != null && tr.GetComponent<HOPath>() != null) {

                HOPath path = tr.GetComponent<HOPath>();

                // Each loop lasts half the component's Duration, e.g. a Duration of 4 gives 2 s,
                // and the tween drives localPosition so the path is relative to the parent.
                HOTween.To(tr, path.Duration / 2, new TweenParms().
                Prop("localPosition", path.MakePlugVector3Path()).
                Loops(path.Loops, path.LoopType).
                Ease(path.EaseType));
            }

            if (tr != null && tr.GetComponent<HOScale>() != null) {

                HOScale path = tr.GetComponent<HOScale>();

                HOTween.To(tr, path.Duration / 2, new TweenParms().
                Prop("localScale", path.MakePlugVector3Path()).
                Loops(path.Loops, path.LoopType).
                Ease(path.EaseType));
            }

            if (tr != null && tr.GetComponent<HORot>() != null) {

                HORot path = tr.GetComponent<HORot>();

                HOTween.To(tr, path.Duration / 2, new TweenParms().
                Prop("localEulerAngles", path.MakePlugVector3Path()).
                Loops(path.Loops, path.LoopType).
                Ease(path.EaseType));
            }
        }
    }

    public void ResetTweens () {
        StopCoroutine(resetTweens());
        StartCoroutine(resetTweens());
    }

    /// <summary>
    /// Waits 0.021 s, rebuilds the list, then waits 0.151 s more, so the new tweens start about
    /// 0.17 s after ResetTweens.
    /// </summary>
    IEnumerator resetTweens () {
        yield return new WaitForSeconds(.021f);

        ObjectsToTween.Clear();
        SeekTweens();

        yield return new WaitForSeconds(.151f);

        LauchTweens();

    }
}
