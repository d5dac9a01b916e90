/*
 * Drives each game feature through Play's commands and checks the state the scripts leave behind.
 * Each test builds a fresh scene with BuildScene, which resets the static engine. Most tests go
 * through Started, which presses q, because time stands still on the start screen. Commands run
 * whole frames of 1/60 s, so timings are checked within ranges.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// One test per feature, through the start. The engine stand-in is static, so they stay in one class.
public class GameTests
{
    private static Vector3 At(float x, float y) => new Vector3(x, y, 0);

    /// <summary>
    /// An object is live while it is still in the engine's list. Unload takes it out, including
    /// when its Destroy time is reached at the end of a frame.
    /// </summary>
    private static bool IsLive(Component c) => Engine.objects.Contains(c.gameObject);

    private static GameController Started()
    {
        GameController game = Play.BuildScene().game;
        // Holding q for one frame is enough to leave the start screen.
        Play.Run("q");
        return game;
    }

    [Fact]
    public void StartScreenIsFrozenUntilQ()
    {
        GameController game = Play.BuildScene().game;
        Play.Run("wait 2");
        // Time.time grows by timeScale / 60 each frame, so staying at 0 over 120 frames shows the
        // scale is 0.
        Assert.True(Time.time == 0 && game.startPanel.activeSelf);
        Play.Run("q");
        Play.Run("wait 1");
        Assert.False(game.startPanel.activeSelf);
        // Sixty frames of 1/60 s add up to about 1 s; the range allows for float error.
        Assert.InRange(Time.time, 0.99f, 1.01f);
    }

    [Fact]
    public void DiverSinksSwimsAndCannotSwimUpAboveWater()
    {
        Transform diver = Started().playerTransform;
        Play.Run("wait 1");
        float y = diver.position.y;
        Play.Run("down 1");
        Assert.True(y < 0 && diver.position.y < y - 5);
        Play.Run("left 1");
        Assert.True(diver.position.x < -5);
        diver.position = At(0, 5);
        Play.Run("up 0.5");
        Assert.True(diver.position.y < 5);
    }

    [Fact]
    public void DepthTextShowsTheDiversDepth()
    {
        GameController game = Started();
        Play.Run("down 2");
        Assert.Equal($"Depth {-game.playerTransform.position.y:F0}m", game.depthText.text);
    }

    [Fact]
    public void OxygenBurnsUnderwaterWarnsWhenLowAndRefillsAtTheSurface()
    {
        PlayerController pc = Started().pc;
        pc.transform.position = At(1000, -100);
        pc.currentO2 = 20;
        Play.Run("wait 2");
        // Two seconds take 20 to about 18, which is roughly 1 per second.
        Assert.InRange(pc.currentO2, 17.97f, 18.03f);
        Assert.Equal(pc.currentO2, pc.O2Slider.value);
        Assert.Equal(pc.O2fillColorGrad.Evaluate(pc.currentO2 / pc.maxO2), pc.O2SliderFill.color);
        AudioSource warning = pc.GetComponent<AudioSource>();
        pc.currentO2 = 4;
        Play.Run("wait 0.1");
        Assert.True(warning.isPlaying);
        pc.currentO2 = 20;
        pc.transform.position = At(1000, 100);
        Play.Run("wait 0.5");
        Assert.False(warning.isPlaying);
        // Half a second at y = 100 takes 20 to about 22.
        Assert.InRange(pc.currentO2, 21.9f, 22.1f);
    }

    [Fact]
    public void RunningOutOfOxygenEndsTheRound()
    {
        GameController game = Started();
        PlayerController pc = game.pc;
        Play.Run("down 16");
        float deepest = -pc.transform.position.y;
        pc.O2BurnRate = 2;
        pc.currentO2 = 0.01f;
        Play.Run("wait 0.1");
        Assert.True(Engine.Live<BabySharkController>().Count == 0 && game.startPanel.activeSelf);
        Assert.Equal($"Max Depth Reached: \r\n {deepest:F0}m", game.maxDepthText.text);
        Assert.True(Vector3.Distance(pc.transform.position, Vector3.zero) < 0.5f);
        Assert.True(pc.currentO2 == 10 && pc.O2BurnRate == 1 && Time.timeScale == 0);
    }

    [Fact]
    public void BubblesRiseFromBelowAndGiveOxygenWhenTouched()
    {
        GameController game = Started();
        Transform diver = game.playerTransform;
        diver.position = At(0, -100);
        Play.Run("wait 0.02");
        Transform bubble = Engine.Live<BubbleController>().Single().transform;
        // With the diver at y = -100, the first bubble appears 15 below, within 22.5 of x = 0.
        Assert.True(bubble.position.y == -115 && Mathf.Abs(bubble.position.x) <= 22.5f);
        diver.position = At(1000, -100);
        Play.Run("wait 1");
        Assert.True(bubble.position.y > -114);

        var young = Engine.Live<BubbleController>();
        // Live keeps the engine's insertion order, so the last two entries are the newest bubbles.
        // One is moved above the surface and one onto the diver.
        BubbleController surfaced = young[^1], touched = young[^2];
        surfaced.transform.position = At(1000, 1);
        diver.position = touched.transform.position = At(-1000, -100);
        game.pc.currentO2 = 10;
        Play.Run("wait 0.05");
        Assert.False(IsLive(surfaced));
        Assert.InRange(game.pc.currentO2, 10.9f, 11f);
        Assert.True(touched.GetComponent<AudioSource>().isPlaying);
        Assert.False(touched.bubbleSprite.activeSelf || touched.GetComponent<CircleCollider2D>().enabled);
        // The touched bubble disappears between 0.65 s and 0.75 s after the touch.
        Play.Run("wait 0.6");
        Assert.True(IsLive(touched));
        Play.Run("wait 0.1");
        Assert.False(IsLive(touched));
    }

    [Fact]
    public void BabySharksChaseSingAndBiteTheDiver()
    {
        GameController game = Started();
        Transform diver = game.playerTransform;
        Play.Run("wait 14.9");
        Assert.Empty(Engine.Live<BabySharkController>());
        // wait 0.02 rounds to one frame, so this polls for up to 30 frames, half a second, for the
        // first shark.
        for (int i = 0; i < 30 && Engine.Live<BabySharkController>().Count == 0; i++) Play.Run("wait 0.02");
        BabySharkController shark = Engine.Live<BabySharkController>().Single();
        Transform at = shark.transform;
        // The last argument is a number of decimal places: the shark spawns 15 along x from the
        // diver, to within 0.0005.
        Assert.Equal(15, Mathf.Abs(at.position.x - diver.position.x), 3);
        Assert.InRange(at.position.y - diver.position.y, -20, 0);
        float far = Vector3.Distance(at.position, diver.position);
        Play.Run("wait 0.5");
        Assert.True(Vector3.Distance(at.position, diver.position) < far - 2);
        at.position = At(diver.position.x + 5, diver.position.y);
        Play.Run("wait 0.04");
        Assert.InRange(shark.GetComponent<AudioSource>().volume, 0.4f, 0.7f);
        at.position = At(diver.position.x + 0.5f, diver.position.y);
        Play.Run("wait 0.1");
        // At 0.5 apart the shark bites, the burn rate becomes 1.25, and the shark ends up more
        // than 2 to the side.
        Assert.True(shark.biteAuSource.isPlaying && game.pc.O2BurnRate == 1.25f);
        Assert.True(at.position.x - diver.position.x > 2);
        // Moved 250 away, the shark is destroyed within 0.05 s.
        at.position = At(diver.position.x + 250, 0);
        Play.Run("wait 0.05");
        Assert.False(IsLive(shark));
    }

    [Fact]
    public void SeaDarkensWithDepthUnderTheSky()
    {
        var (game, sea) = Play.BuildScene();
        Play.Run("q");
        Play.Run("down 3");
        Vector3 diver = game.playerTransform.position;
        // The sea colour is the gradient evaluated at depth over blackDepth, and the sky follows
        // the diver's x at height 10.
        Assert.Equal(sea.oceanColourGrad.Evaluate(-diver.y / sea.blackDepth), sea.bgSprite.color);
        Assert.Equal(At(diver.x, 10), sea.skySpriteTransform.position);
    }

    [Fact]
    public void EscQuits()
    {
        Play.BuildScene();
        Play.Run("esc");
        Assert.True(Application.quitRequested);
    }
}
