/*
 * Plays an idle sound and a random idle animation on 2% of checks; the task stays running until
 * the animation's duration has passed.
 */
using System.Collections;

public class EntityAiLookIdle : EntityAIBase
{
    readonly LivingEntity _idleEntity;
    private float _lookX;
    private float _lookZ;
    private bool _playAnimation;

    public EntityAiLookIdle(LivingEntity livingEntity)
    {
        _idleEntity = livingEntity;
        MutexBits = 3;
    }


    public override bool ShouldExecute()
    {
        return UnityEngine.Random.Range(0.0f, 1f) < 0.02f;
    }

    public override bool ContinueExecuting()
    {
        return _playAnimation;
    }

    public override void StartExecuting()
    {
        Logger.Log(Logger.LogComponents.AI, "Start idle ai task: " + _idleEntity.name);
        _idleEntity.PlayIdleSound();
        // The flag stops a second coroutine from starting; ContinueExecuting reads it, so the task
        // ends when the coroutine clears it after the wait.
        if (!_playAnimation)
        {
            _playAnimation = true;
            _idleEntity.StartCoroutine(PlayIdleAnimation());
        }
    }

    private IEnumerator PlayIdleAnimation()
    {
        yield return new UnityEngine.WaitForSeconds(_idleEntity.Model.Play(Assets.Scripts.Tools.Tools.GetRandomItem(_idleEntity.IdleAnimations).GetAnimation()));
        _playAnimation = false;
    }
}
