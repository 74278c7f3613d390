/*
 * Asset holding one boss's skin, level, token settings and the throw pattern that Boss plays back.
 * Each AiPatternSegment describes a run of throws: how many, how far apart, what to throw, in
 * which ground state, and the pause that follows. Boss appends extraPatterns entries as the boss
 * level rises. GetSegmentName builds a readable label and clamps the pause fields to non-negative
 * as it does so.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Boss")]
public class BossData : ScriptableObject
{
    [Serializable]
    public class AiPatternSegment
    {
        public enum GroundCondition
        {
            /// <summary>
            /// Matches both grounded and airborne. A throw skipped by Grounded or InAir still
            /// counts toward the run.
            /// </summary>
            Whatever,
            Grounded,
            InAir
        }

        [HideInInspector] public string Name;

        [Header("Throw Stuff")] public GroundCondition groundedState = GroundCondition.Whatever;
        /// <summary>
        /// Upper bound added to throwCount, excluded by integer Random.Range, so 3 here gives 0 to
        /// 2 extra throws.
        /// </summary>
        public int addedRandomThrowCount = 0;
        public float addedRandomThrowGapTime = 0.0f;
        public ThrowableObstacle throwObstacle;
        public Item throwItem;

        [Header("Pause")] public float pause = 0;
        public float addedRandomPause = 0;
        public int throwCount = 10;
        public float throwGapTime = 0.2f;

        [Header("Physics")] public bool randomizeRotation = true;
        public Vector3 offset = new Vector3(0, 0, -1);
    }

    public LevelData level;
    public ShipSkin skin;

    [Header("Tokens")]
    public Sprite tokenSprite;
    public int tokenPrice = 10;

    [Reorderable]
    public AiPatternSegment[] aiPattern;
    [Reorderable]
    public AiPatternSegment[] extraPatterns;
    [Reorderable]
    public TrackPiece[] extraTrackPieces;

    [Header("Behaviour")]
    public bool randomize = true;

    /// <summary>
    /// Caps secondary-currency drops per boss. Once the cap is reached, segments carrying gems
    /// throw nothing.
    /// </summary>
    public int maxGemDrops = 5;

    /// <summary>
    /// Raises negative pause values to 0 on the segment itself. Example: pause 2, added 1 and an
    /// obstacle named Barrel give "Throw Barrel, Pause for 2s - 3s".
    /// </summary>
    private string GetSegmentName(AiPatternSegment segment)
    {
        segment.addedRandomPause = Mathf.Max(segment.addedRandomPause, 0);
        segment.pause = Mathf.Max(segment.pause, 0);
        var descriptionText = "";
        if (segment.throwObstacle != null || segment.throwItem != null)
        {
            if (segment.throwObstacle != null && segment.throwItem == null)
            {
                descriptionText = "Throw " + segment.throwObstacle.name + ", ";
            }
            else if (segment.throwObstacle == null && segment.throwItem != null)
            {
                descriptionText = "Throw " + segment.throwItem.name + ", ";
            }
            else
            {
                descriptionText = "Throw " + segment.throwObstacle.name + " and " + segment.throwItem.name + ", ";
            }
        }

        var randomText = "";
        if (segment.addedRandomPause > 0)
        {
            randomText = " - " + (segment.pause + segment.addedRandomPause) + "s";
        }

        descriptionText += "Pause for " + segment.pause + "s" + randomText;
        return descriptionText;
    }
}
