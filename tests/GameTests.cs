using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The game's jobs (../shared/JOBS.md), driven as the example host drives them: through the scene it
// builds, with time passed by running frames.
public class GameTests
{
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

    private static string Shown(CardItem card) => card.CardDisplayImage.sprite.name;
    private static bool Active(Canvas canvas) => canvas.gameObject.activeSelf;

    [Fact]
    public void LaunchShowsOnlyTheMenuAndStartDealsTenPairsFaceDown()
    {
        GameManager game = Program.BuildScene(20);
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
        Assert.All(cards.GroupBy(card => card.CardFrontSprite.name), pair => Assert.Equal(2, pair.Count()));
        Assert.Equal("60", game.GameWaveCountdownTextbox.text);
    }
}
