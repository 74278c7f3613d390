using UnityEngine;

/// <summary>
/// Helper class to spawn gizmos
/// </summary>
public class CoinSpawner : MonoBehaviour
{
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        foreach (Transform t in this.transform)
            Gizmos.DrawSphere(t.transform.position, 0.25f);
    }
}
