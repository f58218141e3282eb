/*
 * Builds a LineRenderer along a target transform in Start, in the editor too. If the object's y
 * lies outside the main camera's orthographic half-height, the line is hidden and nothing else
 * happens. Otherwise it cancels the parent's scale, adopts the parent as target if none is set,
 * and lays one vertex per half unit of the target's scale along local x.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LineBehaviour : MonoBehaviour {

	public Transform Target;
	public bool horizontal = true;

	public Vector2 pos;

	LineRenderer line;

	private void Start() {
		CheckLine();
	}

	private void CheckLine() {
		if(line == null) {
			line = GetComponent<LineRenderer>();
		}
		if(line == null) {
			return;
		}

		float aspect = Camera.main.aspect;
		// x holds the half-height and y the half-width of the orthographic view.
		Vector2 frustrumSize = new Vector2(Camera.main.orthographicSize, aspect * Camera.main.orthographicSize);

		if(transform.position.y < -frustrumSize.x || transform.position.y > frustrumSize.x) {
			line.enabled = false;
			return;
		} else {
			line.enabled = true;

			if(horizontal) {
				// Inverting the parent scale keeps the line at unit scale. In the vertical case
				// the x and y factors are swapped.
				transform.localScale = new Vector3(1f / transform.parent.localScale.x, 1f / transform.parent.localScale.y, 1/transform.parent.localScale.z);
			} else {
				transform.localScale = new Vector3(1f / transform.parent.localScale.y, 1f / transform.parent.localScale.x, 1/transform.parent.localScale.z);
			}

			if(Target == null) {
				// With no target the parent is adopted, and the line is built for it at once.
				Target = transform.parent;
				CheckLine();
			} else {
				if(!Target.renderer.enabled) {
					line.enabled = false;
				} else {
					line.enabled = true;
				}


				int amount;
				if(horizontal) {
					// A target scale of 3 gives round(6) + 1 = 7 vertices, placed at x 0 to 6.
					amount = (int)Mathf.Round(Target.localScale.x * 2) + 1;
				} else {
					amount = (int)Mathf.Round(Target.localScale.y * 2) + 1;
				}

				line.SetVertexCount(amount);
				for(int i = 0; i < amount; i++) {
					line.SetPosition(i, new Vector3(i, 0, 0));
				}

				// The texture repeats once per segment, so 7 vertices give a scale of 6.
				line.renderer.material.mainTextureScale = new Vector2(amount - 1, line.renderer.material.mainTextureScale.y);
			}

			transform.localPosition = new Vector3(pos.x, pos.y, -0.1f);
		}
	}


}
