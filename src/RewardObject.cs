/*
 * Data-only MonoBehaviour whose public fields are serialized, so they can be assigned in the
 * Inspector.
 */
using UnityEngine;

public class RewardObject : MonoBehaviour
{
    public Animator animator;
    public AudioClip getSound;
    public AudioClip loseSound;
}
