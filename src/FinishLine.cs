/*
 * Registers as The.finishline and stores its z as the world's finish position. On the first
 * gameplay frame the player's z passes it, the race ends as a win for position 1 and a loss
 * otherwise.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour
{
    public GameObject passEffects;
    public bool passed;

    void Awake() {
        The.finishline = this;
    }

    void Start () {
        The.world.finishPosition = transform.position.z;
    }

    void LateUpdate () {
        if (!passed && The.gameLogic.gameState == GameState.Gameplay && The.player.transform.position.z > transform.position.z) {
            Pass ();
        }
    }

    void Pass () {

        // Guarded so GameOver is requested only once per race.
        if (passed) {
            return;
        }

        passed = true;

        if (The.player.racePosition == 1) {
            The.gameLogic.GameOver (GameOverType.WinRace, 1.25f);
        } else {
            The.gameLogic.GameOver (GameOverType.LoseRace, 1.25f);
        }
    }
}
