using System.Collections.Generic;
using welvalin.util;

/// <summary>
/// Random picks taken in turn from the numbers the server gave for the match, so both sides of a
/// game draw the same ones.
/// </summary>
public class RandomGenerator : Singleton<RandomGenerator>
{
    private List<int> numbers = new List<int>();
    private int next;

    public void SetRandomNumbers(List<int> randomNumbers)
    {
        numbers = randomNumbers ?? new List<int>();
        next = 0;
    }

    /// <summary>
    /// A number from 0 to max - 1; the list starts over when it runs out.
    /// </summary>
    public int GetRandNum(int max)
    {
        if (numbers.Count == 0)
            return UnityEngine.Random.Range(0, max);
        int number = numbers[next];
        next = (next + 1) % numbers.Count;
        return System.Math.Abs(number) % max;
    }
}
