using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Localization;

using Debug = UnityEngine.Debug;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class ShipSkin : MonoBehaviour
{
    public enum CollectionType
    {
        Powerboat, Jet, Air, Wacky, Workboat, Leisure, Historic, Fantasy
    }

    public CollectionType collection;

    public enum Type
    {
        Normal, 
        Boss
    }
    public Type type;

    public bool isSecret;

    public bool canTry = true;
    public bool buyForRealCurrency;
    public string iosPurchaseString = "ios_boat_", androidPurchaseString = "android_boat_";
    public bool tryShip;
    public string shipTitle;
    public static float tutorialSlowdown = -1.5f;

    public int price = 100;

    public float uiScale = 1;

    [Range(0, 3)]
    public float bobFactor = 1;

    [Header("Boat powers")]
    [Reorderable] public List<BoatPower> powers = new List<BoatPower>();

    [Header("Challenge")]
    public ChallengeType challengeType;
    public double challengeValue = 0;

    [Header("Graphics")]
    public Transform front;
    public Transform back;
    public Transform graphicsCenter;
    public Transform frontLeft, frontRight;
    public float yOffset;
    public ParticleSystem[] localParticles;
    public Transform highDetailGraphics, lowDetailGraphics;
    public Vector3 uiOffset;
    public Texture activeTexture;
    public Texture disabledTexture;

    public ParticleSystem[] boostParticles;
    public ParticleSystem[] specialBoostParticles;

    [Header("Sound")]
    public AudioClip startBoostSound;
    public AudioClip[] boostSounds;
    public AudioClip customEngineSound;

    [Header("Animation")]
    public Animator animator;
    public Transform[] fans;
    public AxisType fanAxis;

    public float minFanSpeed = 50;
    public float maxFanSpeed = 600;
    public bool clockwiseFanRotation = true;

    [Header("Physics")]
    public GameObject colliderHolder;

    public enum AxisType
    {
        X, Y, Z
    }

    void LateUpdate()
    {
        if (fans.Length > 0)
        {
            fanRot += fanSpeed * Time.deltaTime;

            if (fanSpeed > maxFanSpeed)
                fanSpeed = maxFanSpeed;

            if (fanSpeed > minFanSpeed)
                fanSpeed -= Time.deltaTime * 500;
            else
                fanSpeed = minFanSpeed;

            float rotDir = -1;
            if (clockwiseFanRotation)
                rotDir = 1;

            foreach (Transform fan in fans)
            {
                switch (fanAxis)
                {
                    case AxisType.X: 
                        fan.transform.localRotation = Quaternion.Euler(fanRot * rotDir, 0, 0);
                        break;
                    case AxisType.Y: 
                        fan.transform.localRotation = Quaternion.Euler(0, fanRot * rotDir, 0);
                        break;
                    case AxisType.Z: 
                        fan.transform.localRotation = Quaternion.Euler(0, 0, fanRot * rotDir);
                        break;
                }
            }
        }
    }

    private float fanSpeed, fanRot;

    public BoatPower GetSpecificPower(BoatPower.Type targetPower)
    {
        foreach (BoatPower power in powers)
        {
            if (power.type == targetPower)
                return power;
        }
        return null;
    }

    internal DetailMode detailMode;

    public void SwitchDetailMode (DetailMode targetMode)
    {
        if (!highDetailGraphics || !lowDetailGraphics || this.detailMode == targetMode)
            return;

        this.detailMode = targetMode;

        lowDetailGraphics.gameObject.SetActive(false);
        highDetailGraphics.gameObject.SetActive(false);

        switch (targetMode)
        {
            case DetailMode.High:
                highDetailGraphics.gameObject.SetActive(true);
                break;
            case DetailMode.Low:
                lowDetailGraphics.gameObject.SetActive(true);
                break;
        }
    }

    public void AddFanSpeed (float acceleration = 1000)
    {
        this.fanSpeed += Time.deltaTime * acceleration;
    }

    public bool HasPowers()
    {
        foreach (BoatPower power in powers)
        {
            if (power.type != BoatPower.Type.None)
            {
                return true;
            }
        }
        return false;
    }

    void Reset()
    {
        animator = GetComponent<Animator>();
    }

    private void OnDrawGizmosSelected()
    {
        foreach (BoatPower power in powers)
        {
            if (power.type == BoatPower.Type.CoinMagnet)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawWireSphere(transform.position, power.value);
            }
        }
    }

    public static string GetLocalizedCollectionString (CollectionType collectionType)
    {
        return GetLocalizedCollectionString(collectionType.ToString());
    }

    public static string GetLocalizedCollectionString (string baseString)
    {
        string targetValue = baseString.ToLower() + "Collection";

        if (!LocalizationManager.Instance)
        {
            return "No Localization Manager";
        }
        else
        {
            return LocalizationManager.Instance.GetLocalizedValue(targetValue);
        }
    }
}

[Serializable]
public class BoatPower
{
    public enum Type
    {
        None, Coins, SpinSpeed, Boost, CoinMagnet, Unsinkable, MoreLuckyFind, HeadStart, AirGlide, EMP
    }
    [HideInInspector] public string Name;
    public Type type;
    public float value = 1;

    public enum ValueModifier
    {
        Multiply, Add, Divide, Set
    }
    public ValueModifier valueModifier;

    public string GetDescription ()
    {
        if (LocalizationManager.Instance)
        {
            if (type == Type.None)
            {
                return "";
            }
            else
            {
                return LocalizationManager.Instance.GetLocalizedValue(type.ToString());
            }
        }
        else
        {
            Debug.LogError("No Localization Manager in scene. Can't load boat power.");
            return "Error";
        }
    }

    public float ModifyValue (float val)
    {
        switch (this.valueModifier)
        {
            case ValueModifier.Multiply:
                val *= (this.value);
                break;
            case ValueModifier.Add:
                val += (this.value);
                break;
            case ValueModifier.Divide:
                val /= (this.value);
                break;
            case ValueModifier.Set:
                val = this.value;
                break;
        }

        return val;
    }
}
