/*
 * Builds a board of pairs as children of this object. After checking its references and sprite
 * pool, it picks uniquePairsToSpawn distinct sprite entries at random and adds each to a deck
 * twice. It then shuffles the deck and instantiates one CardItem per entry. Each card gets the
 * shared match manager, which is how its clicks reach the matching logic.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardSpawner : MonoBehaviour
{
    [Header("Config")]
    public int uniquePairsToSpawn = 10;
    
    [Header("References")]
    public CardItem cardPrefab;
    public CardMatchManager matchManager;


    [Header("Sprites")]
    // source for all possible front sprites (must be >= uniquePairsToSpawn)
    public List<Sprite> possibleFrontSprites;

    // single back sprite shared by all cards
    public Sprite cardBackSprite;

    public void SpawnCards()
    {
        ClearExistingCards();

        if (cardPrefab == null)
        {
            Debug.LogError("CardSpawner: cardPrefab is not assigned.");
            return;
        }
        if (matchManager == null)
        {
            Debug.LogError("CardSpawner: matchManager is not assigned.");
            return;
        }
        // A pool smaller than the pair count would make GetRange in PickRandomUniqueSprites run
        // past the end of the list, so spawning stops here.
        if (possibleFrontSprites == null || possibleFrontSprites.Count < uniquePairsToSpawn)
        {
            Debug.LogError($"CardSpawner: Need at least {uniquePairsToSpawn} sprites in possibleFrontSprites.");
            return;
        }
        if (cardBackSprite == null)
        {
            Debug.LogError("CardSpawner: cardBackSprite is not assigned.");
            return;
        }

        // Pick unique sprites from the pool
        List<Sprite> selected = PickRandomUniqueSprites(possibleFrontSprites, uniquePairsToSpawn);

        // Create 2 copies of each selected front sprite
        List<Sprite> deck = new List<Sprite>(uniquePairsToSpawn * 2);
        foreach (Sprite s in selected)
        {
            deck.Add(s);
            deck.Add(s);
        }

        // Shuffle the deck
        Shuffle(deck);

        // Spawn GameObjects and initialize
        foreach (Sprite frontSprite in deck)
        {
            CardItem card = Instantiate(cardPrefab, this.transform);

            // CardId uses front sprite name so pairs are identical
            string id = frontSprite.name;

            // Because the id is the sprite name, two cards count as a pair whenever their front
            // sprites' names are equal.
            card.Init(id, matchManager, frontSprite, cardBackSprite);
        }
    }

    private void ClearExistingCards()
    {
        // Removes every child of this spawner, card or not, before the new board is added.
        for (int i = this.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(this.transform.GetChild(i).gameObject);
        }
    }

    private List<Sprite> PickRandomUniqueSprites(List<Sprite> source, int count)
    {
        // Shuffles a copy, so the assigned pool keeps its order. For example, with 30 sprites and
        // a count of 10, the first 10 of the shuffled copy are returned.
        List<Sprite> copy = new List<Sprite>(source);
        Shuffle(copy);
        return copy.GetRange(0, count);
    }

    private void Shuffle<T>(List<T> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            // The integer form of Random.Range excludes its upper bound, so j falls in i..Count-1.
            // Swapping each slot with a random later-or-same slot gives a Fisher–Yates shuffle.
            int j = Random.Range(i, list.Count);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }
}
