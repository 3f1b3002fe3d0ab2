/*
 * Returns a random side, but once one sign has been returned maxEnemySequence times in a row, it
 * forces the opposite sign.
 */
using UnityEngine;

public class AntiEnemySequence
{
    protected int maxEnemySequence;

    protected float lastSign;

    protected int counter;

    public AntiEnemySequence(int maxEnemySequence)
    {
        this.maxEnemySequence = maxEnemySequence;
    }

    public float ControlSequence()
    {
        float side = Randomizer.GetRandOneMinusOne();
        if (counter >= maxEnemySequence)
        {
            // The forced value is exactly ±1. With a max of 2, the outputs go +, + and then −1.
            side = -lastSign;
        }
        if (Mathf.Sign(side) != lastSign)
        {
            counter = 0;
            lastSign = Mathf.Sign(side);
        }
        counter++;
        return side;
    }
}
