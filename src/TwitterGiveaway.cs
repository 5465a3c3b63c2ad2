/*
 * Pressing F5 shows a random name from the list in the winner text every frame for five seconds,
 * then plays the confetti and leaves the last name shown as the winner.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using rnd = UnityEngine.Random;

public class TwitterGiveaway : MonoBehaviour
{
    public string[] twitternames;

    public TextMeshProUGUI winnerText;

    public ParticleSystem confetti;

    bool doRandom = false;
    float randomizeTimer = 5f;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F5))
        {
            randomizeTimer = 5f;
            doRandom = true;
        }

        if (doRandom == true)
        {
            if (randomizeTimer > 0)
            {
                // The integer Range excludes its upper bound, so 0 to Length minus one are valid
                // indices.
                int disPick = rnd.Range(0, twitternames.Length);
                winnerText.text = twitternames[disPick];
                randomizeTimer -= Time.deltaTime;
            }
            else
            {
                confetti.Play();
                doRandom = false;
            }
        }

    
    }
}
