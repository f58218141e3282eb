/*
 * Holds designer-set materials, positions and input and scoring values as a singleton, with
 * defaults for sensitivities, double-tap wait and swipe tolerance.
 */
using UnityEngine;

// Update this script to change sensibilities inside a game;
public class DifficultyParameters : Singleton<DifficultyParameters>
{
	public Transform[] Positions;
	public PhysicsMaterial2D BouncyMaterial;
	public Material DestructibleMat;
	public Material WallMat;
	public Material HalfMat;
	public Material BoundMat;

	public float MouseSensibilityRatio = 2;
	public float TouchSensibilityRatio = .5f;
	public int Wall_Score = 50;
	public float DoubleTapWait = .2f;
	public float SwipeTolerance = 4;
}
