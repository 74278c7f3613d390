/*
 * Asset defining a mission's challenge type, completion value and reward.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Mission data")]
public class MissionData : ScriptableObject
{
    public ChallengeType misionType = ChallengeType.TotalFlips;
    public float challangeCompleteValue = 50f;
    public int reward = 10;
}
