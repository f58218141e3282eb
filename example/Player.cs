using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// What a player does, turned into the engine's touches, keys and dialog answers, and what the game
/// shows. Each method runs the frames the gesture takes.
/// </summary>
public static class Player
{
	/// <summary>Runs one command line; false when it is not understood.</summary>
	public static bool Run(string line)
	{
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		float a, b;
		switch (w[0]) {
			case "wait": Host.Run(w.Length > 1 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a) ? a : 1); return true;
			case "swipe": return w.Length > 1 && Swipe(w[1]);
			case "tap":
				if (Numbers(w, out a, out b)) {
					TapAt(new Vector2(a, b));
					return true;
				}
				return w.Length > 1 && Tap(w[1]);
			case "drag": return Numbers(w, out a, out b) && Drag(a, b);
			case "key": return w.Length > 1 && w[1] == "escape" && Key(KeyCode.Escape);
			case "tilt":
				if (!Numbers(w, out a, out b)) return false;
				Host.Tilt(new Vector3(a, b));
				return true;
			case "answer": return w.Length > 1 && (w[1] == "yes" || w[1] == "no") && Answer(w[1] == "yes");
			case "show": Console.Write(Show()); return true;
		}
		return false;
	}

	/// <summary>Reads the two numbers after the command word.</summary>
	static bool Numbers(string[] w, out float a, out float b)
	{
		a = b = 0;
		return w.Length > 2 && float.TryParse(w[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a) && float.TryParse(w[2], NumberStyles.Float, CultureInfo.InvariantCulture, out b);
	}

	public static void TapAt(Vector2 screen)
	{
		Host.TouchDown(screen);
		Host.Frame();
		Host.TouchUp();
		Host.Frame();
	}

	/// <summary>Taps a level tile by its number, or an active object by its name.</summary>
	public static bool Tap(string name)
	{
		LevelButton tile = UnityEngine.Object.FindObjectsOfType<LevelButton>().FirstOrDefault(l => l.Name != null && l.Name.text == name);
		GameObject target = tile != null ? tile.gameObject : GameObject.Find(name);
		if (target == null) return false;
		TapAt(Camera.main.WorldToScreenPoint(target.transform.position));
		return true;
	}

	/// <summary>A finger moved across the middle of the screen, over a few frames.</summary>
	public static bool Swipe(string direction)
	{
		Vector2 d;
		switch (direction) {
			case "left": d = new Vector2(-1, 0); break;
			case "right": d = new Vector2(1, 0); break;
			case "up": d = new Vector2(0, 1); break;
			case "down": d = new Vector2(0, -1); break;
			default: return false;
		}
		var centre = new Vector2(Screen.width / 2f, Screen.height / 2f);
		var half = new Vector2(d.x * Screen.width * 0.3f, d.y * Screen.height * 0.3f);
		Stroke(centre - half, centre + half);
		return true;
	}

	/// <summary>A touch from the ball, moved dx, dy world units, then released.</summary>
	public static bool Drag(float dx, float dy)
	{
		Transform ball = Singleton<LevelController>.Instance.transform.FindChild("Ball");
		if (ball == null) return false;
		Camera cam = Camera.main;
		Stroke(cam.WorldToScreenPoint(ball.position), cam.WorldToScreenPoint(ball.position + new Vector3(dx, dy)));
		return true;
	}

	public static void Stroke(Vector2 from, Vector2 to)
	{
		Host.TouchDown(from);
		Host.Frame();
		for (int i = 1; i <= 6; i++) {
			Host.TouchMove(Vector2.Lerp(from, to, i / 6f));
			Host.Frame();
		}
		Host.TouchUp();
		Host.Frame();
	}

	public static bool Key(KeyCode key)
	{
		Host.KeyDown(key);
		Host.Frame();
		return true;
	}

	/// <summary>Answers the native dialog on screen; false when none is.</summary>
	public static bool Answer(bool yes)
	{
		if (!MobileNativeDialog.Answer(yes ? MNDialogResult.YES : MNDialogResult.NO)) return false;
		Host.Frame();
		return true;
	}

	static bool OnScreen(Vector3 position)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(position);
		return p.x >= 0 && p.x <= Screen.width && p.y >= 0 && p.y <= Screen.height;
	}

	/// <summary>
	/// The mode, the camera, the background, the ball, the bounces, the level's pieces, the Hint's
	/// line, the texts on screen and the sounds playing.
	/// </summary>
	public static string Show()
	{
		var s = new StringBuilder();
		GameController game = Singleton<GameController>.Instance;
		Transform cam = Camera.main.transform;
		float tilt = 2 * Mathf.Acos(Mathf.Min(1, Mathf.Abs(cam.rotation.w))) * Mathf.Rad2Deg;
		s.AppendLine("mode " + game.GameMode + ", camera at " + (Vector2)cam.position + (tilt < 0.05f ? "" : " tilted " + tilt.ToString("F1", CultureInfo.InvariantCulture) + " degrees") + ", background #" + Utils.ColorToHex(Camera.main.backgroundColor) + ", bounces " + game.Bounces);
		Transform ball = Singleton<LevelController>.Instance.transform.FindChild("Ball");
		s.AppendLine(ball == null ? "no ball" : "ball at " + (Vector2)ball.position + ", velocity " + ball.rigidbody2D.velocity);
		string[] pieces = Singleton<LevelController>.Instance.transform.Cast<Transform>().Where(p => p.gameObject.activeSelf).Select(p => p.name + " (" + p.position.x.ToString("F2", CultureInfo.InvariantCulture) + ", " + p.position.y.ToString("F2", CultureInfo.InvariantCulture) + ")").ToArray();
		if (pieces.Length > 0) s.AppendLine("pieces: " + string.Join(", ", pieces));
		foreach (LineRenderer line in UnityEngine.Object.FindObjectsOfType<Hint>().Select(h => h.GetComponent<LineRenderer>()).Where(l => l != null && l.enabled && l.sharedMaterial.color.a > 0.001f))
			s.AppendLine("hint line " + string.Join(" ", line.positions.Select(p => ((Vector2)p).ToString())));
		foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>().Where(t => OnScreen(t.transform.position)))
			s.AppendLine("text " + t.name + ": \"" + t.text.Replace("\n", "|") + "\" #" + Utils.ColorToHex(t.color));
		string[] tiles = UnityEngine.Object.FindObjectsOfType<LevelButton>().Where(l => l.Name != null && OnScreen(l.transform.position)).Select(l => l.Name.text + (l.Locked ? " locked" : " open")).ToArray();
		if (tiles.Length > 0) s.AppendLine("tiles: " + string.Join(", ", tiles));
		foreach (AudioSource a in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.volume > 0.001f))
			s.AppendLine("playing " + (a.clip != null ? a.clip.name : "a one-shot") + " in " + (a.transform.parent != null ? a.transform.parent.name : a.name) + " at volume " + a.volume.ToString("F2", CultureInfo.InvariantCulture));
		return s.ToString();
	}
}
