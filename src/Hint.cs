/*
 * Draws a predicted path from the ball's start position toward this hint object, with one
 * reflection. It is shown when hints are enabled, the game is in play, and retries minus touches
 * reach LimitToDisplay. BallBehaviour raises NumberOfTimeTouched. The shared material starts fully
 * transparent. EnableForSecond turns the line on and fades it in and back out, and Update keeps
 * redrawing it while it is enabled.
 */
using System.Collections;
using Holoville.HOTween;
using UnityEngine;
// Script for ball trajectory display
[ExecuteInEditMode]

public class Hint : MonoBehaviour
{
	public int NumberOfTimeTouched;
	public int LimitToDisplay = 3;
	public float DisplayDist;
	LineRenderer Line;
	Vector3 Direction = Vector3.zero;
	Vector3 BallPos = Vector3.zero;

// Setup
	void Start()
	{
		Line = GetComponent<LineRenderer>();
		renderer.sharedMaterial.color = new Color(renderer.sharedMaterial.color.r,
			renderer.sharedMaterial.color.g,
			renderer.sharedMaterial.color.b,
			0);
		DoLine(BallPos);
		Line.enabled = false;
	}

// Line drawing & display per-frame check
	void Update()
	{
		if (Singleton<OptionManager>.Instance.HintBool)
		{
			// The start position is fetched once, while BallPos is still zero.
			if (BallPos == Vector3.zero && Singleton<LevelController>.Instance.transform.FindChild("Ball") != null)
			{
				BallPos = Singleton<LevelController>.Instance.transform.FindChild("Ball").GetComponent<PrefabParameters>().IniPos;
			}

			if (Line.enabled)
			{
				DoLine(BallPos);
			}

			// With 5 retries, 1 touch and a limit of 3, 5 - 1 = 4 >= 3, so the line is shown.
			if ((Singleton<EventManager>.Instance.NumberOfRetry - NumberOfTimeTouched >= LimitToDisplay)
			    && !Line.enabled
			    && Singleton<GameController>.Instance.GameMode == GameController.GameModes.Game)
			{
				StartCoroutine(EnableForSecond());
			}
		}
	}

	void DoLine(Vector3 _pos)
	{
		Direction = (transform.position - _pos).normalized;
		Line.SetPosition(0, _pos);
		Debug.DrawRay(_pos, Direction * DisplayDist, Color.red);
		// Casts only against layers 9 and 12, up to DisplayDist.
		var hit = Physics2D.Raycast(_pos, Direction, DisplayDist, 1 << 9 | 1 << 12);
		if (hit.collider != null)
		{
			Line.SetPosition(1, hit.point);
			Debug.DrawRay(hit.point, hit.normal * 2, Color.yellow);
			// The bounce ray starts 0.1 off the surface so it does not hit that surface again, and
			// it uses the remaining length: DisplayDist 10 with a hit at 4 leaves 6.
			var refl = Physics2D.Raycast(hit.point + hit.normal * .1f, Vector3.Reflect(Direction, hit.normal), DisplayDist - hit.distance, 1 << 9 | 1 << 12);
			if (refl.collider != null)
			{
				Debug.DrawRay(refl.point, refl.normal * 2, Color.green);
				Line.SetPosition(2, refl.point);
			}
			else
			{
				Line.SetPosition(2, (Vector3)hit.point + Vector3.Reflect(Direction, hit.normal) * (DisplayDist - hit.distance));
			}
		}
		else
		{
			// With no hit, both later points sit at full length, giving a straight line.
			var _tempPos = transform.position - _pos;
			Line.SetPosition(1, _pos + _tempPos.normalized * DisplayDist);
			Line.SetPosition(2, _pos + _tempPos.normalized * DisplayDist);
		}
	}

	IEnumerator EnableForSecond()
	{
		Line.enabled = true;
		// The three tweens are started together and separated by delays of 0, 5 and 20 s. They
		// fade the line in to 0.8 alpha, down to 0.3, then out to 0.
		HOTween.To(renderer.sharedMaterial, 2, "color", new Color(renderer.sharedMaterial.color.r,
			renderer.sharedMaterial.color.g,
			renderer.sharedMaterial.color.b,
			.8f), false, EaseType.Linear, 0);
		HOTween.To(renderer.sharedMaterial, 2, "color", new Color(renderer.sharedMaterial.color.r,
			renderer.sharedMaterial.color.g,
			renderer.sharedMaterial.color.b,
			.3f), false, EaseType.EaseOutCubic, 5);
		HOTween.To(renderer.sharedMaterial, 2, "color", new Color(renderer.sharedMaterial.color.r,
			renderer.sharedMaterial.color.g,
			renderer.sharedMaterial.color.b,
			0), false, EaseType.EaseOutCubic, 20);
		yield return null;
	}
}
