using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Clicks go to the manager, which owns selection state; hover only changes scale, never face
/// state.
/// </summary>
public class CardItem : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public string CardId;              // shared between exactly 2 cards
    private CardMatchManager manager;  // manager handles logic

    //Reference to printing the sprite that is to become the front of the card
    public Image CardDisplayImage;

    //Store sprite assets for flipping card
    public Sprite CardFrontSprite; // set when spawned
    public Sprite CardBackSprite;

    public bool IsFaceUp { get; private set; }
    public bool IsMatched { get; private set; }

    /// <summary>
    /// Called once per spawned card; leaves it face down and unmatched, so a reused prefab carries
    /// no old state.
    /// </summary>
    public void Init(string id, CardMatchManager mgr, Sprite frontSprite, Sprite backSprite)
    {
        CardId = id;
        manager = mgr;

        CardFrontSprite = frontSprite;
        CardBackSprite = backSprite;

        IsFaceUp = false;
        IsMatched = false;

        ShowBack();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Matched cards ignore clicks, so a finished pair can never be flipped or picked again.
        if (IsMatched) return;
        manager.OnCardClicked(this);
    }

    // Hover feedback
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Only proceed if the card hasn't been flipped up yet
        if (!IsFaceUp && !IsMatched)
        {
            // Visual feedback: Grow card slightly on hover
            transform.localScale = Vector3.one * 1.05f; 
        }
    }

    /// <summary>
    /// Always resets scale, even for face-up cards, so a card flipped while hovered does not stay
    /// enlarged.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        // Reset size
        transform.localScale = Vector3.one;
    }
    

    public void FlipUp()
    {
        IsFaceUp = true;
        ShowFront();
    }

    public void FlipDown()
    {
        IsFaceUp = false;
        ShowBack();
    }

    /// <summary>
    /// Sets face up too, so later clicks and hover treat a matched card as shown.
    /// </summary>
    public void SetMatched()
    {
        IsMatched = true;
        IsFaceUp = true;
        ShowFront(); 
    }

    /// <summary>
    /// With no image assigned the flip changes state only, not visuals.
    /// </summary>
    private void ShowFront()
    {
        if (CardDisplayImage != null)
            CardDisplayImage.sprite = CardFrontSprite;
    }

    private void ShowBack()
    {
        if (CardDisplayImage != null)
            CardDisplayImage.sprite = CardBackSprite;
    }
}
