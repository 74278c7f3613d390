// Description : Just stores a bunch of wavs together, as a group. Used mainly to get variations in sound effects (like slightly different footsteps sounds).

using UnityEngine;

/// <summary>
/// Instances are created as assets from the Create menu, so each group is a reusable clip list set
/// up in the editor.
/// </summary>
[CreateAssetMenu(fileName = "Sound", menuName = "ElmeRo/Audio Group", order = 1)]
public class AudioGroup : ScriptableObject
{
    // Enums
    public enum Type
    {
        One,
        Random,
        Sequence,
        Velocity
    }
    public enum PlaybackType
    {
        Loop,
        PingPong
    }

    public Type type = Type.One;
    public PlaybackType playbackType = PlaybackType.Loop;
    public bool reverse = false;
    public float minVelocity = 5.0f;            // Used with the Velocity type - means you need to reach at least this speed to get the softest sound
    public float maxVelocity = 20.0f;           // Used with the Velocity type - means that at this speed you will hear the loudest sound
    public AudioClip[] clipList;

    /// <summary>
    /// Only the Random type yields an index other than 0. One, Sequence and Velocity, as well as a
    /// null or empty list, all give 0, which is the first clip. For an empty list 0 is not a valid
    /// index, which is why GetClip checks the list itself before indexing.
    /// </summary>
    public int GetClipIndex()
    {
        if (clipList == null || clipList.Length == 0)
        {
            return 0;
        }
        switch (type)
        {
            case(Type.One):
                {
                    return 0;
                }
            case (Type.Random):
                {
                    return GetRandomId();
                }
            case (Type.Sequence):
                {
                    return 0;
                }
            case (Type.Velocity):
                {
                    return 0;
                }
            default:
                {
                    return 0;
                }
        }
    }

    // Return a clip from the list based on the type of the group
    public AudioClip GetClip()
    {
        if(clipList == null || clipList.Length == 0)
        {
            return null;
        }
        return clipList[GetClipIndex()];
    }

    // Return a clip from the list, based on id (gateway to the range property)
    public AudioClip GetClip(int id)
    {
        if (clipList == null || clipList.Length == 0)
        {
            return null;
        }
        // The id is clamped into the list instead of rejected. With 3 clips, id 7 becomes 2 and id
        // -1 becomes 0.
        id = Mathf.Clamp(id, 0, clipList.Length - 1);
        // Return it
        return clipList[id];
    }

    // Return a clip from the list, based on velocity
    public AudioClip GetClip(float velocity)
    {
        if (clipList == null || clipList.Length == 0)
        {
            return null;
        }
        // InverseLerp clamps to the range 0 to 1. With min 5 and max 20, a velocity of 12.5 gives
        // 0.5, anything at or below 5 gives 0, and anything at or above 20 gives 1.
        float percent = Mathf.InverseLerp(minVelocity, maxVelocity, velocity);
        // The percent is scaled to the clip count and truncated. With 4 clips, 0.5 gives Lerp 2,
        // which is clip 2. A percent of 1 gives 4, and Min caps it at the last index, 3.
        return clipList[Mathf.Min((int)Mathf.Lerp(0, clipList.Length, percent), clipList.Length - 1)];
    }

    // Get random clip
    int GetRandomId()
    {
        // The integer overload of Random.Range excludes its upper bound, so the result is always
        // from 0 to Length - 1.
        return Random.Range(0, clipList.Length);
    }
}
