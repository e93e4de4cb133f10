/*
 * Animates the cash label: ReduceCash counts its number down to zero in steps, while AddCash
 * forwards to ScoreCounter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScoreAnimation : MonoBehaviour
{
    private Text text;

    void Start()
    {
        text = GetComponent<Text>();
    }

    public void AddCash()
    {
        ScoreCounter.instance.AddCash();
    }

    public void ReduceCash()
    {
        StartCoroutine("CashReduction");
    }

    private IEnumerator CashReduction()
    {
        // The label must be one prefix character followed by an integer. For "¤25", the step is
        // max(1, 2) = 2, giving 23, 21, … 1, then 0, at 0.05 s per step.
        int startingCash = int.Parse(text.text.Substring(1));
        int currentCash = int.Parse(text.text.Substring(1));

        while(currentCash > 0)
        {
            currentCash -= Mathf.Max(1, startingCash/10);
            if(currentCash<0)
            {
                currentCash = 0;
            }
            text.text = "¤" + currentCash;
            yield return new WaitForSeconds(0.05f);
        }
    }
}
