/*
 * Each test builds the example host's scene, calls the button and pointer handlers directly, and
 * passes time only through PlayerLoop.Step. PlayerLoop keeps its clock, coroutines and pending
 * Destroys in static lists, so frames stepped in one test also resume coroutines left running by
 * scenes from earlier tests. Assertions read what the host would print: active canvases, countdown
 * text, the sprite each card shows and its scale.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The game's jobs (../shared/JOBS.md), driven as the example host drives them: through the scene it
// builds, with time passed by running frames.
public class GameTests
{
    /// <summary>
    /// The first frame runs Start on the scene's behaviours; the second runs Start on the cards the
    /// start button dealt.
    /// </summary>
    private static GameManager Started(int frontSprites = 20)
    {
        GameManager game = Program.BuildScene(frontSprites);
        PlayerLoop.Step(0);
        game.OnStartButtonPress();
        PlayerLoop.Step(0);
        return game;
    }

    private static List<CardItem> Cards(GameManager game)
    {
        Transform board = game.spawner.transform;
        return Enumerable.Range(0, board.childCount).Select(i => board.GetChild(i).GetComponent<CardItem>()).ToList();
    }

    private static void Click(CardItem card) => card.OnPointerClick(new PointerEventData());
    private static string Shown(CardItem card) => card.CardDisplayImage.sprite.name;
    private static bool Active(Canvas canvas) => canvas.gameObject.activeSelf;

    /// <summary>
    /// Each second is a single 1-second frame, so Wait(60) is 60 frames.
    /// </summary>
    private static void Wait(int seconds)
    {
        for (int i = 0; i < seconds; i++) PlayerLoop.Step(1f);
    }

    /// <summary>
    /// Each CardId group is taken as one pair; the 0.15 s frame after each pair gives the match
    /// time to settle, as the pick test checks.
    /// </summary>
    private static void MatchAll(GameManager game)
    {
        foreach (IGrouping<string, CardItem> pair in Cards(game).GroupBy(card => card.CardId))
        {
            Click(pair.First());
            Click(pair.Last());
            PlayerLoop.Step(0.15f);
        }
    }

    [Fact]
    public void LaunchShowsOnlyTheMenuAndStartDealsTenPairsFaceDown()
    {
        GameManager game = Program.BuildScene(20);
        // Setting a selection before the first frame lets the test check that Start clears it.
        game.spawner.matchManager.firstCardSelected = game.spawner.cardPrefab;
        PlayerLoop.Step(0);
        Assert.True(Active(game.MainMenuCanvas));
        Assert.False(Active(game.WinLevelCanvas) || Active(game.LoseLevelCanvas));
        Assert.Null(game.spawner.matchManager.firstCardSelected);
        Assert.Equal(0, game.spawner.transform.childCount);

        game.OnStartButtonPress();
        PlayerLoop.Step(0);
        List<CardItem> cards = Cards(game);
        Assert.False(Active(game.MainMenuCanvas));
        Assert.Equal(1, game.currentLevel);
        Assert.Equal(20, cards.Count);
        Assert.All(cards, card => Assert.Equal("back", Shown(card)));
        // Every front sprite appearing exactly twice is what makes the 20 cards ten pairs.
        Assert.All(cards.GroupBy(card => card.CardFrontSprite.name), pair => Assert.Equal(2, pair.Count()));
        Assert.Equal("60", game.GameWaveCountdownTextbox.text);
    }

    [Fact]
    public void PicksShowFrontsAPairStaysMatchedAndAMissTurnsBack()
    {
        GameManager game = Started();
        List<CardItem> cards = Cards(game);
        CardItem first = cards[0], twin = cards.First(x => x != first && x.CardId == first.CardId);
        Click(first);
        Assert.Equal(first.CardFrontSprite.name, Shown(first));
        // Clicking the selected card again turns it face down.
        Click(first);
        Assert.Equal("back", Shown(first));

        Click(first);
        Click(twin);
        PlayerLoop.Step(0.15f);
        Assert.True(first.IsMatched && twin.IsMatched);
        Click(twin);
        Assert.Equal(twin.CardFrontSprite.name, Shown(twin));

        List<CardItem> rest = cards.Where(c => !c.IsMatched).ToList();
        // a and b are a mismatched pair and c is a third card picked while both are still face up.
        CardItem a = rest[0], b = rest.First(x => x.CardId != a.CardId), c = rest.First(x => x != a && x != b);
        Click(a);
        Click(b);
        Click(c);
        Assert.Equal(new[] { a.CardFrontSprite.name, b.CardFrontSprite.name, "back" }, new[] { Shown(a), Shown(b), Shown(c) });
        PlayerLoop.Step(0.15f);
        Assert.Equal(b.CardFrontSprite.name, Shown(b));
        // b still shows after 0.15 s and both are down by 0.75 s, so a miss stays visible for a
        // time within that range.
        PlayerLoop.Step(0.6f);
        Assert.Equal(new[] { "back", "back" }, new[] { Shown(a), Shown(b) });
        Assert.False(a.IsMatched || b.IsMatched);
        Click(c);
        Assert.Equal(c.CardFrontSprite.name, Shown(c));
    }

    [Fact]
    public void HoverGrowsOnlyAFaceDownCardAndExitResets()
    {
        GameManager game = Started();
        // Card 1 is clicked face up first, to check that hovering a face-up card leaves its scale
        // at 1.
        CardItem down = Cards(game)[0], up = Cards(game)[1];
        down.OnPointerEnter(new PointerEventData());
        Assert.Equal(1.05f, down.transform.localScale.x);
        down.OnPointerExit(new PointerEventData());
        Assert.Equal(1f, down.transform.localScale.x);
        Click(up);
        up.OnPointerEnter(new PointerEventData());
        Assert.Equal(1f, up.transform.localScale.x);
    }

    [Fact]
    public void CountdownFallsToAWinOnAFullBoardOrALossAtZero()
    {
        GameManager won = Started();
        // One 1-second frame takes the countdown from 60 to 59.
        Wait(1);
        Assert.Equal("59", won.GameWaveCountdownTextbox.text);
        MatchAll(won);
        Wait(1);
        Assert.True(Active(won.WinLevelCanvas));
        Assert.False(Active(won.LoseLevelCanvas));
        Assert.Equal("0", won.GameWaveCountdownTextbox.text);

        GameManager lost = Started();
        Wait(59);
        Assert.False(Active(lost.LoseLevelCanvas));
        Wait(1);
        Assert.True(Active(lost.LoseLevelCanvas));
        Assert.False(Active(lost.WinLevelCanvas));
        Assert.Equal("0", lost.GameWaveCountdownTextbox.text);
    }

    [Fact]
    public void NextLevelAddsTwoPairsUpToTwentyAndReturnsToTheMenuWithTooFewSprites()
    {
        GameManager game = Started();
        MatchAll(game);
        Wait(1);
        game.OnNextLevelButtonPress();
        PlayerLoop.Step(0);
        Assert.Equal(2, game.currentLevel);
        Assert.False(Active(game.WinLevelCanvas));
        Assert.Equal(24, Cards(game).Count);
        // Five presses from level 2 without a frame between: 28, 32, 36 and 40 cards, then level 7
        // stays at 40, the twenty-pair cap.
        for (int level = 3; level <= 7; level++) game.OnNextLevelButtonPress();
        PlayerLoop.Step(0);
        Assert.Equal(40, Cards(game).Count);
        Assert.False(Active(game.MainMenuCanvas));

        // With 12 sprites level 2 needs 12 pairs and fits, but level 3 needs 14, so the second
        // press goes back to the menu.
        GameManager small = Started(12);
        small.OnNextLevelButtonPress();
        small.OnNextLevelButtonPress();
        Assert.True(Active(small.MainMenuCanvas));
    }

    [Fact]
    public void RetryDealsTheSameLevelAfreshAndTheOldCardsGo()
    {
        GameManager game = Started();
        game.OnNextLevelButtonPress();
        PlayerLoop.Step(0);
        List<CardItem> old = Cards(game);
        Click(old[0]);
        Wait(60);
        game.OnRetryButtonPress();
        PlayerLoop.Step(0);
        List<CardItem> fresh = Cards(game);
        Assert.Equal(2, game.currentLevel);
        Assert.False(Active(game.LoseLevelCanvas));
        Assert.Equal(24, fresh.Count);
        Assert.All(fresh, card => Assert.Equal("back", Shown(card)));
        // The old cards compare equal to null because the stub treats destroyed objects as null.
        Assert.All(old, card => Assert.True(card == null));
    }

    [Fact]
    public void ReturnToMenuStopsTheRound()
    {
        GameManager game = Started();
        Wait(1);
        game.OnReturnToMenuButtonPress();
        // Sixty more seconds at the menu must bring up no lose canvas, showing that the countdown
        // stopped.
        Wait(60);
        Assert.True(Active(game.MainMenuCanvas));
        Assert.False(Active(game.WinLevelCanvas) || Active(game.LoseLevelCanvas));
        Assert.Equal("", game.GameWaveCountdownTextbox.text);
    }

    [Fact]
    public void QuitRaisesApplicationQuitting()
    {
        bool quit = false;
        System.Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        Program.BuildScene(20).OnQuitButtonPress();
        // The handler is removed because Application.quitting is static and would otherwise stay
        // subscribed for later tests.
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void ACardLeftSelectedWhenALevelRestartsDoesNotPairWithTheNextClick()
    {
        GameManager game = Started();
        Click(Cards(game)[0]);
        game.OnReturnToMenuButtonPress();
        // No frame passes between leaving and restarting, so the old selected card is still alive
        // when the new board is dealt.
        game.OnStartButtonPress();
        PlayerLoop.Step(0);
        CardItem next = Cards(game)[0];
        Click(next);
        Assert.Same(next, game.spawner.matchManager.firstCardSelected);
    }

    [Fact]
    public void AFailedSpawnLeavesTheBoardEmptyAndIsNeverAWin()
    {
        GameManager game = Program.BuildScene(20);
        // A missing back sprite makes the deal fail; the empty board must not count as fully
        // matched, so the round ends as a loss.
        game.spawner.cardBackSprite = null;
        PlayerLoop.Step(0);
        game.OnStartButtonPress();
        Wait(60);
        Assert.Equal(0, game.spawner.transform.childCount);
        Assert.True(Active(game.LoseLevelCanvas));
    }
}
