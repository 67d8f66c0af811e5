/*
 * Runs the two-pick cycle behind every card click. The first pick is flipped up and stored. The
 * second pick locks input and starts CheckMatch, which after a short pause either marks both cards
 * matched or flips both back, then clears the picks and unlocks.
 */
using System.Collections;
using UnityEngine;

public class CardMatchManager : MonoBehaviour
{
    public CardItem firstCardSelected;
    public CardItem secondCardSelected;
    public float flipBackDelay = 0.6f;

    private bool inputLocked = false;

    void Start()
    {
        firstCardSelected = null;
        secondCardSelected = null;
        inputLocked = false;
    }

    public void OnCardClicked(CardItem card)
    {
        if (inputLocked) return;

        // allow canceling first pick by clicking same card
        if (firstCardSelected == card && secondCardSelected == null)
        {
            // This cancel test has to run before the face-up check below, because the first pick
            // is itself face up and would otherwise be ignored.
            card.FlipDown();
            firstCardSelected = null;
            return;
        }


        // block clicking already flipped
        if (card.IsFaceUp) return; 

        if (firstCardSelected == null)
        {
            firstCardSelected = card;
            card.FlipUp();
            return;
        }

        
        secondCardSelected = card;
        card.FlipUp();

        // While locked, every click returns at once, so no third card can turn during the pause.
        inputLocked = true;
        StartCoroutine(CheckMatch());
    }

    private IEnumerator CheckMatch()
    {
        // tiny delay so second card renders before checking
        yield return new WaitForSeconds(0.15f);

        if (firstCardSelected != null && secondCardSelected != null && firstCardSelected.CardId == secondCardSelected.CardId)
        {
            // Match
            firstCardSelected.SetMatched();
            secondCardSelected.SetMatched();
        }
        else
        {
            // No match
            yield return new WaitForSeconds(flipBackDelay);
            // On a mismatch both cards stay face up for 0.15 + flipBackDelay seconds, which is
            // 0.75 s with the default 0.6.
            if (firstCardSelected != null) firstCardSelected.FlipDown();
            if (secondCardSelected != null) secondCardSelected.FlipDown();
        }

        firstCardSelected = null;
        secondCardSelected = null;
        inputLocked = false;
    }
}
