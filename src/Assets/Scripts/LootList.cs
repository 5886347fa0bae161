/*
 * Picks a random item with odds in proportion to each item's chance: AddLootItem adds to a running
 * total, and getRandomItem rolls within that total and walks the list subtracting chances.
 */
using System.Collections.Generic;

// Picks items at random, each weighted by its chance
public class LootList<T>
{
    private List<T> items = new List<T>();
    private List<float> chances = new List<float>();
    private float totalChance = 0;

    public void AddLootItem(T item, float chance)
    {
        items.Add(item);
        chances.Add(chance);
        totalChance += chance;
    }

    public T getRandomItem()
    {
        float roll = UnityEngine.Random.Range(0f, totalChance);
        for (int i = 0; i < items.Count; i++)
        {
            // With chances 1 and 3 the total is 4; a roll of 2.5 leaves 1.5 after the first item
            // and -1.5 after the second, so the second is picked.
            roll -= chances[i];
            if (roll < 0)
            {
                return items[i];
            }
        }
        // Reached only when the roll never drops below zero, such as a roll equal to the total.
        return items[items.Count - 1];
    }
}
