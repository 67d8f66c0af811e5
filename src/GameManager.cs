/*
 * Drives the menus and timed levels around the spawner. The button handlers set currentLevel and
 * call StartLevel, which hides every canvas, sizes the board from the level, spawns the cards and
 * restarts the countdown coroutine. The countdown ticks once a second and wins the round as soon
 * as every card under the spawner is matched; otherwise it decides win or lose when time runs out.
 * OnLevelWin, OnLevelLose and EndRoundCleanup all set roundEnded and stop the countdown, and that
 * flag keeps a round from ending twice.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    [Header("Canvases")]
    public Canvas MainMenuCanvas;
    public Canvas WinLevelCanvas;
    public Canvas LoseLevelCanvas;

    [Header("Game State")]
    public bool GameStart = false;

    public Text GameWaveCountdownTextbox;
    public int currentLevel = 1;

    [Header("Timer")]
    public int GameWaveInt = 60;

    // Level ramp config
    public int startingPairs = 10;
    /// <summary>
    /// Level n gets startingPairs + (n - 1) * pairsIncreasePerLevel pairs, capped at maxPairs. With
    /// the defaults, level 3 has 14 pairs, level 6 reaches 20, and every later level stays at 20.
    /// </summary>
    public int pairsIncreasePerLevel = 2;
    public int maxPairs = 20;

    [Header("Spawning")]
    public CardSpawner spawner;

    private Coroutine countdownCoroutine;
    private bool roundEnded = false;

    void Start()
    {
        GameStart = false;
        roundEnded = false;

        // Ensure canvas visibility
        if (MainMenuCanvas != null) MainMenuCanvas.gameObject.SetActive(true);
        if (WinLevelCanvas != null) WinLevelCanvas.gameObject.SetActive(false);
        if (LoseLevelCanvas != null) LoseLevelCanvas.gameObject.SetActive(false);
    }

    public void OnStartButtonPress()
    {
        currentLevel = 1;
        StartLevel(currentLevel);
    }

    public void OnNextLevelButtonPress()
    {
        // currentLevel has no upper limit, but once the cap is reached each further level uses the
        // same board size.
        currentLevel++;
        StartLevel(currentLevel);
    }

    public void OnRetryButtonPress()
    {
        // Retry same level
        StartLevel(currentLevel);
    }

    public void OnReturnToMenuButtonPress()
    {
        // Stop any active timer / flow
        EndRoundCleanup();

        // Show menu, hide result screens
        if (MainMenuCanvas != null) MainMenuCanvas.gameObject.SetActive(true);
        if (WinLevelCanvas != null) WinLevelCanvas.gameObject.SetActive(false);
        if (LoseLevelCanvas != null) LoseLevelCanvas.gameObject.SetActive(false);
    }



    // -------------------------
    // Level / Round Control
    // -------------------------
    private void StartLevel(int level)
    {
        // hide menus
        if (MainMenuCanvas != null) MainMenuCanvas.gameObject.SetActive(false);
        if (WinLevelCanvas != null) WinLevelCanvas.gameObject.SetActive(false);
        if (LoseLevelCanvas != null) LoseLevelCanvas.gameObject.SetActive(false);

        // reset round
        roundEnded = false;
        GameStart = true;

        // compute pairs for this level
        int pairs = startingPairs + (level - 1) * pairsIncreasePerLevel;
        pairs = Mathf.Min(pairs, maxPairs);

        // configure spawner count and spawn
        if (spawner == null)
        {
            Debug.LogError("GameManager: spawner not assigned.");
            return;
        }

        // sanity check: sprite pool
        if (spawner.possibleFrontSprites == null || spawner.possibleFrontSprites.Count < pairs)
        {
            // Checked here as well as in SpawnCards so that a short pool returns the player to the
            // menu, rather than leaving every canvas hidden with no board.
            Debug.LogError($"Not enough sprites in spawner.possibleFrontSprites. Need {pairs}, have {spawner.possibleFrontSprites?.Count ?? 0}.");
            OnReturnToMenuButtonPress();
            return;
        }

        spawner.uniquePairsToSpawn = pairs;
        spawner.SpawnCards();

        // start countdown coroutine
        if (countdownCoroutine != null) StopCoroutine(countdownCoroutine);
        // The previous countdown is stopped first, so a retry or next level never has two timers
        // running.
        countdownCoroutine = StartCoroutine(GameWaveCountdown());
    }

    private IEnumerator GameWaveCountdown()
    {
        int timeRemaining = GameWaveInt;

        // The text shows the value from before each one-second wait, so with 60 it reads 60 down
        // to 1; the win and lose handlers then write 0.
        while (timeRemaining > 0 && !roundEnded)
        {
            if (GameWaveCountdownTextbox != null)
                GameWaveCountdownTextbox.text = timeRemaining.ToString();

            yield return new WaitForSeconds(1f);
            timeRemaining--;

            // if all matched during countdown -> WIN
            if (CheckAllMatched())
            {
                // Matches are checked only once per tick, so a win is detected up to a second
                // after the last pair is found.
                OnLevelWin();
                yield break;
            }
        }

        // if roundEnded already (win/lose) or something external called, just exit
        if (roundEnded) yield break;

        // after timer ends: win if all matched, else lose
        if (CheckAllMatched())
            OnLevelWin();
        else
            OnLevelLose();
    }

    private void OnLevelWin()
    {
        // Every call after the first does nothing until StartLevel clears roundEnded again.
        if (roundEnded) return;
        roundEnded = true;
        GameStart = false;

        if (countdownCoroutine != null)
        {
            // When reached from inside the countdown, this stops that same coroutine; the handle
            // is cleared so StartLevel does not try to stop it again.
            StopCoroutine(countdownCoroutine);
            countdownCoroutine = null;
        }
        
        if (GameWaveCountdownTextbox != null)
            GameWaveCountdownTextbox.text = "0";

        // Show win UI
        if (WinLevelCanvas != null) WinLevelCanvas.gameObject.SetActive(true);

        Debug.Log($"Level {currentLevel} WON");
    }

    private void OnLevelLose()
    {
        if (roundEnded) return;
        roundEnded = true;
        GameStart = false;

        if (countdownCoroutine != null)
        {
            StopCoroutine(countdownCoroutine);
            countdownCoroutine = null;
        }

        if (GameWaveCountdownTextbox != null)
            GameWaveCountdownTextbox.text = "0";

        // Show lose UI
        if (LoseLevelCanvas != null) LoseLevelCanvas.gameObject.SetActive(true);

        Debug.Log($"Level {currentLevel} LOST");
    }

    // -------------------------
    // Win/Lose Condition
    // -------------------------
    private bool CheckAllMatched()
    {
        if (spawner == null) return false;

        // count immediate children that have CardItem and all are matched
        Transform t = spawner.transform;
        int count = t.childCount;
        // An empty spawner returns false, so a board with no cards never counts as won. Children
        // without a CardItem are skipped and do not block the win.
        if (count == 0) return false;

        for (int i = 0; i < count; i++)
        {
            CardItem card = t.GetChild(i).GetComponent<CardItem>();
            if (card != null && !card.IsMatched)
                return false;
        }

        return true;
    }

    // -------------------------
    // Cleanup Helpers
    // -------------------------
    private void EndRoundCleanup()
    {
        // stop countdown
        roundEnded = true;
        // Unlike the win and lose handlers, this clears the timer text instead of writing 0, and
        // it shows no result canvas.
        GameStart = false;

        if (countdownCoroutine != null)
        {
            StopCoroutine(countdownCoroutine);
            countdownCoroutine = null;
        }

        // reset timer text
        if (GameWaveCountdownTextbox != null)
            GameWaveCountdownTextbox.text = "";
    }

    /// <summary>
    /// In the Unity editor Application.Quit has no effect; it only closes a built player.
    /// </summary>
    public void OnQuitButtonPress()
    {
        // exits the Game if in a build
        Application.Quit();
    }
}
