using UnityEngine;

public static class Utils
{
	/// <summary>
	/// Moves the parent to the centre of its children, the children staying where they are.
	/// </summary>
	public static void CenterOnChildren (Transform _parent)
	{
		if (_parent.childCount == 0) {
			return;
		}
		Vector3 _centre = Vector3.zero;
		foreach (Transform _child in _parent) {
			_centre += _child.localPosition;
		}
		_centre /= _parent.childCount;

		Vector3 _worldCentre = _parent.localToWorldMatrix.MultiplyPoint3x4 (_centre);
		foreach (Transform _child in _parent) {
			_child.localPosition -= _centre;
		}
		_parent.position = _worldCentre;
	}

	/// <summary>
	/// Rounds each component to 1/_factor: a factor of 10 keeps one decimal.
	/// </summary>
	public static Vector3 Round (Vector3 _vector, int _factor)
	{
		return new Vector3 (Mathf.Round (_vector.x * _factor) / _factor, Mathf.Round (_vector.y * _factor) / _factor, Mathf.Round (_vector.z * _factor) / _factor);
	}

	public static Vector3 RoundAbs (Vector3 _vector, int _factor)
	{
		return Round (new Vector3 (Mathf.Abs (_vector.x), Mathf.Abs (_vector.y), Mathf.Abs (_vector.z)), _factor);
	}

	/// <summary>
	/// The colour as "RRGGBB", as rich text tags take it.
	/// </summary>
	public static string ColorToHex (Color _color)
	{
		return Hex (_color.r) + Hex (_color.g) + Hex (_color.b);
	}

	private static string Hex (float _channel)
	{
		return Mathf.RoundToInt (Mathf.Clamp01 (_channel) * 255).ToString ("X2");
	}

	public static void Reset (Transform _transform)
	{
		_transform.localPosition = Vector3.zero;
		_transform.localRotation = Quaternion.identity;
		_transform.localScale = Vector3.one;
	}
}
