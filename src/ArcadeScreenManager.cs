/*
 * Shows the end-of-arcade results panel. Per-level scores from GameDataManager fill thirteen text
 * fields, and then the total counts up over roughly two seconds while a stoppable sound plays.
 * StartArcadeScreen starts the count-up coroutine and a separate five-second timer. Update accepts
 * the Accept press only after that timer sets canContinue; the press stops the count-up, submits
 * the total to the leaderboards and fades back to the main menu. One static instance is kept.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ArcadeScreenManager : MonoBehaviour
{
    public static ArcadeScreenManager instance;

    public GameObject arcadeFinishedPanel;

    [Space(10)]
    public TextMeshProUGUI level_0_Score;
    public TextMeshProUGUI level_1_Score;
    public TextMeshProUGUI level_2_Score;
    public TextMeshProUGUI level_3_Score;
    public TextMeshProUGUI level_4_Score;
    public TextMeshProUGUI level_5_Score;
    public TextMeshProUGUI level_6_Score;
    public TextMeshProUGUI level_7_Score;
    public TextMeshProUGUI level_8_Score;
    public TextMeshProUGUI level_9_Score;
    public TextMeshProUGUI level_10_Score;
    public TextMeshProUGUI level_11_Score;
    public TextMeshProUGUI level_12_Score;
    public TextMeshProUGUI total_Score;

    /// <summary>
    /// Read by Update. It stays false until CorEnableCanContinueAfterDelay sets it, and it is
    /// cleared again on the first accepted press.
    /// </summary>
    private bool canContinue;
    /// <summary>
    /// Handle to the count-up coroutine, so ConfirmArcadeScore can stop that coroutine and not
    /// every coroutine on this object.
    /// </summary>
    private Coroutine updateArcade;

    #region MonoBehaviours
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroy is deferred, so ResetArcadeScreen below still runs on the duplicate during
            // this call.
            Destroy(this.gameObject);
        }

        ResetArcadeScreen();
    }

    // Update is called once per frame
    void Update()
    {
        if (canContinue)
        {
            if (InputControlManager.instance.playerNavigationActions.Accept.WasPressed)
            {
                // Cleared before confirming, so a press in a later frame cannot submit the score a
                // second time.
                canContinue = false;
                AudioManager.instance.StopStoppableSFX();

                ConfirmArcadeScore();
            }
        }
    }
    #endregion

    #region Class-Called Methods
    public void StartArcadeScreen()
    {
        canContinue = false;

        ResetArcadeScreen();

        AudioManager.instance.PlayNonLoopingMusic(9);
        updateArcade = StartCoroutine(CorOpenArcadeScreen());
        StartCoroutine(CorEnableCanContinueAfterDelay());
    }

    private void ConfirmArcadeScore()
    {
        AudioManager.instance.StopNonLoopingMusic();
        AudioManager.instance.StopStoppableSFX();
        AudioManager.instance.PlayRoundRobinSFX(9);

        // stop updating score
        StopCoroutine(updateArcade);

        // transition out
        arcadeFinishedPanel.SetActive(false);

        // add score to leaderboards
        LeaderboardsManager.instance.AddScoreToLeaderboards(GameDataManager.instance.GetTotalAradeScore());

        // the run is over: back to the title
        StartCoroutine(CorBackToMainMenu());
    }
    #endregion

    #region Coroutines
    private IEnumerator CorBackToMainMenu()
    {
        FadeController.instance.FadeIn();

        // This wait ignores Time.timeScale, so the fade gets two real seconds before the scene
        // changes.
        yield return new WaitForSecondsRealtime(2f);

        LevelLoader.instance.LoadLevel("MainMenu");
    }

    private IEnumerator CorOpenArcadeScreen()
    {
        level_0_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(0));
        level_1_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(1));
        level_2_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(2));
        level_3_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(3));
        level_4_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(4));
        level_5_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(5));
        level_6_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(6));
        level_7_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(7));
        level_8_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(8));
        level_9_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(9));
        level_10_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(10));
        level_11_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(11));
        level_12_Score.text = FormatScore(GameDataManager.instance.GetArcadeScore(12));
        total_Score.text = string.Empty;

        int totalArcadeScore = GameDataManager.instance.GetTotalAradeScore();

        arcadeFinishedPanel.SetActive(true);

        // Waits in scaled time before the count-up begins; the count-up itself advances with
        // unscaledDeltaTime.
        yield return new WaitForSeconds(2.35f);

        int totalScoreCounter = 0;

        AudioManager.instance.stoppableSFXSource.volume = AudioManager.instance.sfxVolume;
        AudioManager.instance.PlayStoppableSFX(0);

        // If the total is zero or negative, the loop is skipped and the total text stays empty.
        while (totalScoreCounter < totalArcadeScore)
        {
            // The step is deltaTime times half the total (integer division), so the counter
            // reaches the total in about two seconds. Example: a total of 10,000 at 60 fps adds
            // (int)(0.0167*5000) = 83 per frame. Mathf.Max keeps the counter moving when the
            // product truncates to 0, as it does for small totals.
            totalScoreCounter += Mathf.Max(1, (int)(Time.unscaledDeltaTime * (totalArcadeScore / 2))); // we want the score to reach max value in around 2 seconds

            // Clamped so the final frame shows exactly the total and never overshoots it.
            if (totalScoreCounter > totalArcadeScore)
            {
                totalScoreCounter = totalArcadeScore;
            }

            total_Score.text = FormatScore(totalScoreCounter);

            yield return new WaitForEndOfFrame();
        }

        AudioManager.instance.StopStoppableSFX();
        AudioManager.instance.PlayRoundRobinSFX(20);
    }

    private IEnumerator CorEnableCanContinueAfterDelay()
    {
        // Scaled-time delay that blocks confirming for five seconds after opening. This covers the
        // 2.35 s pause plus about two seconds of counting.
        yield return new WaitForSeconds(5f);
        canContinue = true;
    }
    #endregion

    #region Helper Methods
    private string FormatScore(int score)
    {
        // Groups thousands with the culture's separator and keeps at least one digit. For example,
        // 1234567 becomes "1,234,567" and 0 becomes "0".
        return string.Format("{0:#,###0}", score);
    }

    private void ResetArcadeScreen()
    {
        level_0_Score.text = "0";
        level_1_Score.text = "0";
        level_2_Score.text = "0";
        level_3_Score.text = "0";
        level_4_Score.text = "0";
        level_5_Score.text = "0";
        level_6_Score.text = "0";
        level_7_Score.text = "0";
        level_8_Score.text = "0";
        level_9_Score.text = "0";
        level_10_Score.text = "0";
        level_11_Score.text = "0";
        level_12_Score.text = "0";
        total_Score.text = string.Empty;
    }
    #endregion
}
