/*
 * Each frame, enables this object's particle emission only while the game's current mode equals
 * Mode.
 */
using UnityEngine;

public class ParticleController : MonoBehaviour {
    public GameController.GameModes Mode;

    void Update () {
        if (Singleton<GameController>.Instance.GameMode != Mode) {
            particleSystem.enableEmission = false;
        } else {
            particleSystem.enableEmission = true;
        }
    }
}
