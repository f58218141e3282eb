/*
 * Keeps the current background and foreground theme colors and pushes them to the material arrays,
 * the shared particle material and the camera background. ChangeColors only sets new targets from
 * the Colors entry at CurrentThemeIndex, and Update then eases TempBG and TempFG toward those
 * targets each frame. ChangeColorsImmediatly sets the targets and the eased values together, so
 * they are applied at once with no easing. Start applies entry 0.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ColorManager : Singleton<ColorManager> {

	public int CurrentThemeIndex = 0;

	public Color CurrentBG;
	public Color CurrentFG;

	private Color TempBG;
	private Color TempFG;

	[SerializeField]
	public Material[] Mats;
	[SerializeField]
	public Material[] BGMats;
	
	[SerializeField]
	public Material Parts;
	[SerializeField]
	public Camera Cam;

	[SerializeField]
	public Colors[] Colors;

	public void ChangeColors() {
		CurrentBG = Colors[CurrentThemeIndex].BackGround;
		CurrentFG = Colors[CurrentThemeIndex].Foreground;
	}

	public void ChangeColorsImmediatly(int _index) {
		CurrentBG = Colors[_index].BackGround;
		CurrentFG = Colors[_index].Foreground;
		TempBG = CurrentBG;
		TempFG = CurrentFG;
		ChangeBG(TempBG);
		ChangeFG(TempFG);
	}

	private void Start() {
		ChangeColorsImmediatly(0);
	}

	private void Update() {

		if(TempBG != CurrentBG) {
			// Each frame covers a fraction deltaTime * 10 of the remaining gap; at 60 fps that is
			// about a sixth.
			TempBG = Color.Lerp(TempBG, CurrentBG, Time.deltaTime * 10);
			ChangeBG(TempBG);
		}
		if(TempFG != CurrentFG) {
			TempFG = Color.Lerp(TempFG, CurrentFG, Time.deltaTime * 10);
			ChangeFG(TempFG);
		}
	}

	private void ChangeBG(Color _color) {
		Parts.SetColor("_Color2", _color);
		Cam.backgroundColor = _color;

		var col = _color;
		foreach(var t in BGMats) {
			// Only the RGB comes from the theme, and each material keeps its own alpha.
			col.a = t.color.a;
			t.color = col;
		}
	}

	private void ChangeFG(Color _color) {
		var col = _color;
		foreach(var t in Mats) {
			col.a = t.color.a;
			t.color = col;
		}
		Parts.SetColor("_Color1", _color);
	}
}
