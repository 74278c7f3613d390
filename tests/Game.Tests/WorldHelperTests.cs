// The scene's own helpers on the track and in the world: the ramp spawner, the shore's random decor,
// the effects and the music.
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Boots the game scene through the GameTest base, then checks the scene's helper components by
/// advancing game time with Seconds and asserting on what remains. Each test either spawns or finds
/// objects, lets frames run, and inspects positions, active flags, audio volume or whether an
/// object was destroyed.
/// </summary>
public class WorldHelperTests : GameTest
{
    [Fact]
    public void TheRampSpawnerLeavesASmallRampInItsPieceAndGoes()
    {
        Boot();
        var prefab = (TrackPiece)GameScene.FindNamed("WaterPiece_Ramp", typeof(TrackPiece));
        TrackPiece piece = Object.Instantiate(prefab, new Vector3(0f, 0f, 500f), Quaternion.identity);
        Seconds(0.1f);
        // After a tenth of a second the spawner components are gone from the piece, and exactly
        // one ramp is left in it.
        Assert.Empty(piece.GetComponentsInChildren<RampSpawner>(true));
        JumpRamp ramp = piece.GetComponentsInChildren<JumpRamp>(true).Single();
        // With the piece at z 500, the ramp sits 20 further on, at z 520, and is raised by 8·sin
        // 20°, about 2.74.
        Assert.Equal(new Vector3(0f, 8f * Mathf.Sin(20f * Mathf.Deg2Rad), 520f), ramp.transform.position); // its foot at the water
        Assert.Equal(Quaternion.Euler(-20f, 0f, 0f).eulerAngles, ramp.transform.eulerAngles);
    }

    [Fact]
    public void EachShorePieceShowsOneOfItsTreesAndAllButOneOfItsBuoys()
    {
        TutorialDone();
        Boot();
        var shown = Object.FindObjectsOfType<TrackSegment>();
        Assert.NotEmpty(shown);
        foreach (TrackSegment segment in shown)
        {
            Assert.Equal(1, segment.GetComponentInChildren<SpawnRandomObjects>(true).prefabList.Count(o => o.activeSelf));
            // Both counts include inactive children, since the components are looked up with
            // includeInactive true.
            Assert.Equal(2, segment.GetComponentInChildren<SpawnRandomObjectsButOne>(true).prefabList.Count(o => o.activeSelf));
        }
    }

    [Fact]
    public void AnEffectThatOnlyDisablesComesBackWithItsParentAndGoesAtItsLifetime()
    {
        Boot();
        var parent = new GameObject("Parent");
        var effect = new GameObject("Effect").AddComponent<GameEffect>();
        effect.destroyMethod = GameEffect.DestroyMethod.Disable;
        effect.transform.SetParent(parent.transform);
        parent.SetActive(false);
        parent.SetActive(true);
        Assert.True(effect.gameObject.activeInHierarchy);
        Seconds(1.1f);
        Assert.False(effect.gameObject.activeSelf);
        // Unity's overloaded != reports destroyed objects as null, so this shows the effect was
        // only deactivated, not destroyed.
        Assert.True(effect != null);
    }

    [Fact]
    public void TheMusicPlaysAtTheMusicVolumeAndFades()
    {
        Boot();
        AudioSource source = GameMusic.current.source;
        Assert.True(source.isPlaying);
        Rennotra.Prefs.musicVolume = 0.5f;
        Seconds(0.1f);
        Assert.Equal(0.5f, source.volume);

        GameMusic.current.StartFade(1f);
        Seconds(0.5f);
        // Halfway through the one-second fade the volume has dipped to between 0.2 and 0.3.
        Assert.InRange(source.volume, 0.2f, 0.3f);
        Seconds(0.6f);
        Assert.Equal(0.5f, source.volume);

        GameMusic.current.FadeOut(1f); // a fade in before the fade out ends keeps the music
        Seconds(0.5f);
        GameMusic.current.FadeIn(1f);
        Seconds(1.1f);
        Assert.Equal(0.5f, source.volume);

        GameMusic.current.FadeOut(1f);
        Seconds(0.5f);
        Assert.InRange(source.volume, 0.2f, 0.3f);
        Seconds(0.6f);
        // The Unity null check shows the music object was destroyed once the fade out finished.
        Assert.True(GameMusic.current == null);
    }
}
