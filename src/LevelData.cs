/*
 * Asset describing one level's look and content: sky gradient, lighting, water and foam colours,
 * track pieces and length, prefabs, racer skins and per-obstacle model replacements. It holds data
 * only; other code reads these fields.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "Level data")]
public class LevelData : ScriptableObject
{
    public Color GradientTopColor = Color.blue;

    public Color GradientBotColor = Color.white;
    /// <summary>
    /// Normal or Boss level.
    /// </summary>
    public Type type;
    public TrackPiece environment;
    public TrackPiece highWallEnvironment;
    public TrackPiece[] levelTrackPieces;
    public int length;
    public float tileLength = 7.5f;
    [Header("Lighting")]
    public Color ambientLight = new Color(0.54f,0.56f,0.62f,1);
    public float ambientIntensity = 1;

    public Color sunLight = new Color(1f, 0.98f, 0.95f, 1);
    public float sunIntensity = 0.75f;
    public Vector3 sunDirection = new Vector3(49.92f,353.08f,46.61f);
    public Material waterMaterial;

    [Header("Water")]
    public Color waterColor = Color.blue;
    public Color foamColor = Color.cyan;
    public Color shoreFoamColor = Color.white;

    [Header("Foam Particles")]
    public Color ParticleColor1 = new Color(0.78f, 0.91f, 1f);
    public Color ParticleColor2 = new Color(0.93f, 0.97f, 1f);

    [Header("Prefabs")]
    public WaterDock dock;

    public JumpRamp ramp;
    public Cloud[] clouds;
    /// <summary>
    /// Skins for regular racers; bossRacer is the separate skin for the leading racer.
    /// </summary>
    public ShipSkin[] regularRacers;
    public ShipSkin bossRacer;
    [Header("Obstacle models")]
    public Material obstacleMaterial;

    public ObstacleDataList obstacles;

    public enum Type
    {
        Normal,
        Boss
    }

    [Serializable]
    public class ObstacleDataList
    {
        public ObstacleData barrel;
        public ObstacleData pole;
        public ObstacleData net;
        public ObstacleData bigBouy;
        public ObstacleData smallBouy1;
        public ObstacleData smallBouy2;
    }

    [Serializable]
    public class ObstacleData
    {
        /// <summary>
        /// Whether an obstacle keeps its model, takes the given mesh, or is replaced by the prefab.
        /// </summary>
        public enum ReplaceType
        {
            KeepOriginal,
            Mesh,
            Prefab
        }

        public Mesh mesh;
        public ReplaceType replaceType = ReplaceType.Mesh;
        public Obstacle prefab;
    }
}
