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
        float num = Randomizer.GetRandOneMinusOne();
        if (counter >= maxEnemySequence)
        {
            num = -lastSign;
        }
        if (Mathf.Sign(num) != lastSign)
        {
            counter = 0;
            lastSign = Mathf.Sign(num);
        }
        counter++;
        return num;
    }
}
