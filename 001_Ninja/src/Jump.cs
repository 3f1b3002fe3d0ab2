/*
 * Enemy component that, with a given probability, makes the enemy hop from one side of the tower
 * to the mirrored side. Collision starts a jump when the enemy runs into a trigger named after its
 * jump type, and PushOut, EatHero and Run end or undo the jump's tweens and flag.
 */
using UnityEngine;

public class Jump : EnemyComponent
{
    public enum JumpTypes
    {
        Never,
        JumpB,
        JumpC,
        /// <summary>
        /// Static is an alias of Never, so both compare equal.
        /// </summary>
        Static = Never
    }
    
    public static readonly float jumpScale = 1.5f;
    protected static readonly float jumpYDistance = 100;
    protected JumpTypes jumpType;
    protected float jumpProb;
    protected float localXBeforeJump;
    protected bool isInJump;
    
    public JumpTypes JumpType
    {
        get
        {
            return jumpType;
        }
        set
        {
            jumpType = value;
            // Every type other than JumpB, Never included, takes the type C probability.
            jumpProb = jumpType == JumpTypes.JumpB ? PlayerController.Instance.EnemySettings.EnemyTypeBJumpProb : PlayerController.Instance.EnemySettings.EnemyTypeCJumpProb;
        }
    }
    
    public float LocalXBeforeJump
    {
        get
        {
            return localXBeforeJump;
        }
    }
    
    public bool IsInJump
    {
        get
        {
            return isInJump;
        }
    }
    
    public void Collision(Collider2D other)
    {
        if (enemy != null && 
            enemy.State == EnemyState.Running &&
            other.tag == "Jump" && 
            other.name == jumpType.ToString() &&
            Randomizer.GetRandValue(0f, 100f) <= jumpProb)
        {
            DoJump();
        }
    }
    
    public void DoJump()
    {
        enemy.State = EnemyState.Jumping;
        localXBeforeJump = enemy.transform.localPosition.x;
        isInJump = true;
        
        LeanTween.cancel(enemy.gameObject);
        // Mirrors x across the tower centre while rising: x 30 moves to -30 and 100 units up.
        Vector3 offset = new Vector3(-enemy.transform.localPosition.x * 2, jumpYDistance, 0);
        // The jump covers its 100 units three times faster than running: at Speed 50 it lasts
        // about 0.67 seconds.
        float time = jumpYDistance / enemy.Speed / 3;
        LeanTween.moveLocal(enemy.gameObject, enemy.transform.localPosition + offset, time).setOnComplete(enemy.JumpEnded);
        // The skeleton grows and shrinks back within the jump time, half of it each way.
        LeanTween.scale(enemy.skeleton.gameObject, enemy.transform.localScale * jumpScale, time / 2).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong(1);
        
        enemy.FireJumpEvent();
    }
    
    public void PushOut(float time)
    {
        if (isInJump)
        {
            // Only a jump in progress is undone, by returning to the x recorded in DoJump and to
            // normal scale.
            LeanTween.moveLocalX(enemy.gameObject, LocalXBeforeJump, time);
            LeanTween.scale(enemy.skeleton.gameObject, Vector3.one, time);
        }
    }
    
    public void EatHero(float time)
    {
        isInJump = false;
        LeanTween.scale(enemy.gameObject, enemy.transform.localScale * jumpScale, time / 2).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong(1);
    }
    
    public void Run()
    {
        isInJump = false;
    }
}
