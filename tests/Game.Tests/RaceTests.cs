// The race: from the play button to the finish line on the engine stand-in's plain physics, the
// crash, the first-run tutorial race, and the rules the race rests on.
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : GameTest
{
    [Fact]
    public void RaceToTheFinishEndsWithThePlaceAndTheRunCountedAndSaved()
    {
        StartRace();
        Assert.Equal(GameState.Gameplay, The.gameLogic.gameState);
        Assert.True(The.gameUI.inGameScreen.open);
        Seconds(2);
        // The pawns on the shown track move.
        Assert.All(The.gameLogic.pawns.Where(p => p.transform.position.z < The.player.transform.position.z + 100f), p => Assert.True(p.body.velocity.z > 1f, p.name));

        // Race stops as soon as the state leaves gameplay, so 120 seconds is only an upper bound.
        Race(120);
        Assert.Contains(The.gameLogic.gameOverType, new[] { GameOverType.WinRace, GameOverType.LoseRace });
        // The place is clamped to the bonus table: sixth place with four bonuses reads the last
        // bonus, index 3.
        int place = Mathf.Min(The.player.racePosition, The.gameLogic.placeBonuses.Length);
        // The run must be at least the place bonus times the earnings multiplier for the current
        // level.
        Assert.True(Var.scoreInRun >= The.gameLogic.placeBonuses[place - 1] * Var.GetEarningsMultiplier(Var.earningLevel));
        Assert.Equal(Var.scoreInRun, Var.totalScore);
        Seconds(3);
        Assert.True(The.gameUI.missionScreen.open || The.gameUI.gameOverScreen.open);

        // Cleared before loading, so the total and the finish count are read back from the save.
        Var.totalScore = 0;
        Var.LoadData();
        Assert.Equal(Var.scoreInRun, Var.totalScore);
        Assert.Equal(1, Var.timesFinished);
    }

    [Fact]
    public void PlayedAsTheReadmeRaceDoesANormalRaceIsWon()
    {
        StartRace();
        Rhythm(0.4f, 0.3f);
        Assert.Equal(GameOverType.WinRace, The.gameLogic.gameOverType);
        Assert.Equal(1, The.player.racePosition);
        // A Unity object converts to false once it is destroyed, so this checks the leader bot
        // still exists.
        Assert.True(The.leaderBot, "the leader raced");
    }

    [Fact]
    public void HeldThroughAJumpTheBoatFlipsForCoinsAndLandingUpsideDownCrashes()
    {
        StartRace();
        Rhythm(1.2f, 0.3f); // held through each take-off and flight
        Assert.True(Var.flipCount > 0);
        // Every flip pays coinsPerFlip, so the run is at least their product.
        Assert.True(Var.scoreInRun >= Var.flipCount * Var.coinsPerFlip);
        Assert.True(The.player.crashed);
        Assert.Equal(GameOverType.Crash, The.gameLogic.gameOverType);
    }

    [Fact]
    public void ABoatTurnedOnAWaveIsGroundedAndOneOnItsBackOnTheWaterCrashes()
    {
        StartRace();
        Seconds(1);
        PlayerControl player = The.player;
        // Laid on a wave's slope, turned 20 degrees from it: it comes to rest on the slope and its ground rays hit it.
        Transform wave = Object.FindObjectsOfType<TrackPieceCollider>().Where(c => c.name == "Wave" && c.transform.position.z > player.transform.position.z + 20f).OrderBy(c => c.transform.position.z).First().transform;
        player.transform.rotation = wave.rotation * Quaternion.Euler(20f, 0f, 0f);
        // Placed 1.2 above the wave's centre along its up, with both velocities zeroed so only
        // gravity settles it.
        player.transform.position = wave.position + wave.up * 1.2f;
        player.body.velocity = player.body.angularVelocity = Vector3.zero;
        Seconds(0.5f);
        Assert.True(player.backGrounded && player.frontGrounded);
        Assert.False(player.crashed);

        // Laid on its back and tail on the flat water, as an over-turned flip lands: it crashes.
        player.canFlip = true;
        // Turned 140 degrees about x, past upright, so the boat rests on its back and tail.
        player.transform.rotation = Quaternion.Euler(140f, 0f, 0f);
        player.transform.position = wave.parent.position + new Vector3(0f, 0.8f, 3f); // the wave piece's water, short of its wave
        player.body.velocity = player.body.angularVelocity = Vector3.zero;
        Seconds(1);
        Assert.True(player.crashed);
        Assert.Equal(GameOverType.Crash, The.gameLogic.gameOverType);
    }

    [Fact]
    public void TheRampPieceLaunchesTheBoatAndItsBoatUnlocksAtTheGameOver()
    {
        StartRace();
        Race(1);
        // The level's ramp piece laid just ahead on the flat start: the boat driven straight rides up its ramp.
        TrackPiece piece = The.world.currentlevel.levelTrackPieces.First(p => p.name == "WaterPiece_Ramp");
        // The ramp is put 2 ahead of the player on the centre line.
        Object.Instantiate(piece, new Vector3(0f, 0f, The.player.transform.position.z + 2f), Quaternion.identity);
        Input.SetMouseButton(true);
        // Holds for at most 180 frames (three seconds), stopping once the upward speed reaches 5.
        for (int f = 0; f < 180 && The.player.body.velocity.y < 5f; f++) Program.Frames(1);
        Input.SetMouseButton(false);
        Assert.Equal(1, Var.rampJumps);
        Seconds(0.5f);
        Assert.True(The.player.inAir);

        EndRace();
        Assert.Contains("Raft", Var.boughtShips); // its challenge: one ramp jump
    }

    [Fact]
    public void TheTrackSidesKeepASteeredBoatOnTheTrack()
    {
        StartRace();
        Input.SetMouseButton(true);
        for (int f = 0; f < 300; f++)
        {
            // Drags the pointer 3 pixels right each frame, 900 in all, yet the boat must end
            // between 5 and half the track width.
            Input.SetMousePosition(Input.mousePosition + new Vector3(3f, 0f, 0f));
            Program.Frames(1);
        }
        Assert.InRange(The.player.transform.position.x, 5f, Var.trackWidth / 2f);
    }

    [Fact]
    public void FirstRunRacesTheTutorialTrackAloneAndMarksTheTutorialDone()
    {
        // No TutorialDone here, so this boots as the very first run.
        Boot();
        Press("GuiControl.StartGame");
        Assert.Single(The.gameLogic.pawns);
        Race(120);
        Assert.Equal(GameOverType.WinRace, The.gameLogic.gameOverType);
        Seconds(3);
        Assert.True(The.gameUI.gameOverScreen.open);
        Assert.True(Var.tutorialCompleted);
    }

    [Fact]
    public void PlacesFollowTheOrderAlongTheTrack()
    {
        StartRace();
        Seconds(1);
        var bots = The.gameLogic.pawns.Where(p => p != The.player).ToList();
        // Every bot placed 3 behind makes the player first.
        foreach (Pawn bot in bots) bot.transform.position = The.player.transform.position - new Vector3(0f, 0f, 3f);
        Seconds(0.1f);
        Assert.Equal(1, The.player.racePosition);
        Assert.Equal("1st", The.gameUI.inGameScreen.racePositionText.text);

        foreach (Pawn bot in bots) bot.transform.position = The.player.transform.position + new Vector3(0f, 0f, 3f);
        Seconds(0.1f);
        // Every bot 3 ahead makes the player last, one past the bot count.
        Assert.Equal(The.racingControl.racerCount + 1, The.player.racePosition);
    }

    [Fact]
    public void ItemsAreCollectedOnlyWithinTheirRadius()
    {
        StartRace();
        CurrencyItem coin = Object.Instantiate(The.resources.prefabs.coin);
        // The coin sits one unit beyond its radius, and the player is stopped so it cannot drift
        // into it: after two frames the coin remains and nothing is scored.
        coin.transform.position = The.player.transform.position + new Vector3(coin.radius + 1f, 0f, 0f);
        The.player.body.velocity = Vector3.zero;
        Program.Frames(2);
        Assert.True(coin != null);
        Assert.Equal(0, Var.scoreInRun);

        // At half its radius the coin is picked up: it is destroyed and the run scores.
        coin.transform.position = The.player.transform.position + new Vector3(coin.radius * 0.5f, 0f, 0f);
        Program.Frames(2);
        Assert.True(coin == null);
        Assert.True(Var.scoreInRun > 0);
    }
}
