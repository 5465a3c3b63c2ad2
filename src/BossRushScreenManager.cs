using System.Collections;
using UnityEngine;
using TMPro;

/// <summary>
/// Boss rush run order and end-of-run screen. The thirteen levels are shuffled for each run; the
/// next boss is the one of the level at bossRushLevelIndex. After each boss beaten and when the
/// run ends, the screen shows the bosses defeated and counts up the total score; once the player
/// accepts, a new high score is saved and the game goes on to the next boss, or returns to the
/// main menu after a defeat or the last boss.
/// </summary>
public class BossRushScreenManager : MonoBehaviour
{
    public static BossRushScreenManager instance { get; private set; }

    /// <summary>
    /// Level numbers in run order; "Level_" + bossRushLevels[bossRushLevelIndex] is the next
    /// level. Shuffled by ShuffleBossRushLevels.
    /// </summary>
    public int[] bossRushLevels = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
    public int bossRushLevelIndex;
    /// <summary>
    /// Set once the first boss of a run has been chosen; the next SetNextBossRushEnemy moves on.
    /// </summary>
    public bool bossRushStarted;

    public GameObject bossRushFinishedPanel;

    [Space(10)]
    public TextMeshProUGUI bossesDefeatedText;
    public TextMeshProUGUI totalScoreText;
    public TextMeshProUGUI highScoreText;

    private bool canContinue;
    private Coroutine updateBossRush;

    #region MonoBehaviours
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        // Acceptance is ignored until CorEnableCanContinueAfterDelay sets this, 5 s after opening.
        if (canContinue)
        {
            if (InputControlManager.instance.playerNavigationActions.Accept.WasPressed)
            {
                // Cleared first so that a single press confirms only once.
                canContinue = false;
                AudioManager.instance.StopStoppableSFX();

                ConfirmBossRushScore();
            }
        }
    }
    #endregion

    #region Class-Called Methods
    /// <summary>
    /// A new order of the levels, for a new run: the run starts again from the first entry.
    /// </summary>
    public void ShuffleBossRushLevels()
    {
        // Fisher-Yates: each level swaps with a random one at or after its place.
        for (int i = 0; i < bossRushLevels.Length - 1; i++)
        {
            int j = Random.Range(i, bossRushLevels.Length);
            int temp = bossRushLevels[i];
            bossRushLevels[i] = bossRushLevels[j];
            bossRushLevels[j] = temp;
        }

        bossRushStarted = false;
    }

    /// <summary>
    /// Chooses the next level of the run and sets the current boss to that level's boss. The first
    /// call of a run keeps the first entry; each later call moves one entry on (the last entry
    /// stays the last).
    /// </summary>
    public void SetNextBossRushEnemy()
    {
        if (bossRushStarted && bossRushLevelIndex < bossRushLevels.Length - 1)
        {
            bossRushLevelIndex++;
        }

        GameDataManager.instance.SetCurrentBoss(bossRushLevels[bossRushLevelIndex]);
    }

    /// <summary>
    /// Opens the screen with the bosses defeated and the run's total score, between bosses and at
    /// the run's end.
    /// </summary>
    public void StartBossRushScreen()
    {
        // Blocks acceptance from a previous showing until the new delay elapses.
        canContinue = false;

        updateBossRush = StartCoroutine(CorOpenBossRushScreen());
        StartCoroutine(CorEnableCanContinueAfterDelay());
    }

    private void ConfirmBossRushScore()
    {
        AudioManager.instance.StopNonLoopingMusic();
        AudioManager.instance.PlayRoundRobinSFX(9);

        // stop updating score
        StopCoroutine(updateBossRush);

        SaveBossRushHighscore(GameDataManager.instance.GetTotalBossRushScore());

        // Every boss so far beaten and a level left: the run goes on. Otherwise it ends.
        string nextScene = "MainMenu";
        if (GameDataManager.instance.bossRushBossesDefeated > bossRushLevelIndex && bossRushLevelIndex < bossRushLevels.Length - 1)
        {
            SetNextBossRushEnemy();
            nextScene = "Level_" + bossRushLevels[bossRushLevelIndex];
        }

        StartCoroutine(CorLoadScene(nextScene));
    }
    #endregion

    #region Coroutines
    private IEnumerator CorOpenBossRushScreen()
    {
        bossesDefeatedText.text = GameDataManager.instance.bossRushBossesDefeated.ToString();
        totalScoreText.text = string.Empty;
        highScoreText.text = string.Empty;

        int totalBossRushScore = GameDataManager.instance.GetTotalBossRushScore();

        bossRushFinishedPanel.SetActive(true);

        yield return new WaitForSeconds(2.35f);

        int totalScoreCounter = 0;

        AudioManager.instance.stoppableSFXSource.volume = AudioManager.instance.sfxVolume;
        AudioManager.instance.PlayStoppableSFX(0);

        // Same count-up as the arcade screen: about 2 s of unscaled time whatever the total.
        while (totalScoreCounter < totalBossRushScore)
        {
            totalScoreCounter += Mathf.Max(1, (int)(Time.unscaledDeltaTime * (totalBossRushScore / 2)));

            if (totalScoreCounter > totalBossRushScore)
            {
                totalScoreCounter = totalBossRushScore;
            }

            totalScoreText.text = FormatScore(totalScoreCounter);

            yield return new WaitForEndOfFrame();
        }

        totalScoreText.text = FormatScore(totalBossRushScore);

        AudioManager.instance.StopStoppableSFX();
        AudioManager.instance.PlayRoundRobinSFX(20);

        // Saved scores are read again so the comparison uses the file, not values in memory.
        GameDataManager.instance.LoadHighscores();
        highScoreText.text = FormatScore(Mathf.Max(totalBossRushScore, GameDataManager.instance.bossRushHighscore));
    }

    private IEnumerator CorEnableCanContinueAfterDelay()
    {
        yield return new WaitForSeconds(5f);
        canContinue = true;
    }

    private IEnumerator CorLoadScene(string sceneName)
    {
        FadeController.instance.FadeIn();

        yield return new WaitForSecondsRealtime(2f);

        bossRushFinishedPanel.SetActive(false);

        yield return new WaitForSecondsRealtime(0.5f);

        LevelLoader.instance.LoadLevel(sceneName);
    }
    #endregion

    #region Helper Methods
    private void SaveBossRushHighscore(int score)
    {
        GameDataManager.instance.LoadHighscores();

        // Ties keep the stored score, since a new record must be strictly greater.
        if (score > GameDataManager.instance.bossRushHighscore)
        {
            GameDataManager.instance.bossRushHighscore = score;
            GameDataManager.instance.SaveHighscores();
        }
    }

    private string FormatScore(int score)
    {
        return string.Format("{0:#,###0}", score);
    }
    #endregion
}
