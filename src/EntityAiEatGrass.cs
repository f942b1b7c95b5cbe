/*
 * At random moments, lets an entity graze when it stands in a block with id 121 or on a block with
 * id 2. It clears the path and runs a coroutine through the eat animations. At the EatEnd step,
 * that coroutine removes the id 121 block or turns the id 2 block below into id 3, then calls
 * EatGrassBonus. The coroutine, ContinueExecuting and ResetTask all share the _eatAnimationPlaying
 * flag.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Tools;
using UnityEngine;


public class EntityAiEatGrass : EntityAIBase
{
    private readonly LivingEntity _entity;
    private bool _eatAnimationPlaying;
    private Coroutine _eatCoroutine;

    public EntityAiEatGrass(LivingEntity livingEntity)
    {
        _entity = livingEntity;
        // Bits 1, 2 and 4, so this task cannot run beside any task whose mask shares one of them.
        MutexBits = 7;
    }


    public override bool ShouldExecute()
    {
        // One chance in 50 per check for a child and one in 500 for an adult.
        if (Random.Range(0, _entity.IsChild ? 50 : 500) != 0)
            return false;
        var blockAtFeet = MapInstance.GetBlockData(Vector3i.Unity2MapPosition(_entity.Position));
        var blockBelow = MapInstance.GetBlockData(Vector3i.Unity2MapPosition(_entity.Position) + Vector3i.Down);
        return blockAtFeet.Id == 121 || blockBelow.Id == 2;
    }

    public override bool ContinueExecuting()
    {
        return _eatAnimationPlaying && _entity.PathNavigate.NoPath();

    }

    public override void StartExecuting()
    {
        Logger.Log(Logger.LogComponents.AI, "start ai grass task : " + _entity.name);
        _entity.PathNavigate.ClearPathEntity();
        // StartCoroutine runs up to the first yield at once, so the flag is already true when the
        // scheduler next calls ContinueExecuting.
        if (!_eatAnimationPlaying) _eatCoroutine = _entity.StartCoroutine(PlayEatAnimations());
    }

    public override void ResetTask()
    {
        Logger.Log(Logger.LogComponents.AI, "stop ai grass task : " + _entity.name);
        _eatAnimationPlaying = false;
        if (_eatCoroutine != null) _entity.StopCoroutine(_eatCoroutine);
        _eatCoroutine = null;
        _entity.Model.Stop();
    }

    private IEnumerator PlayEatAnimations()
    {
        _eatAnimationPlaying = true;
        var eatAnims = _entity.EatAnimation.GetAnimation();        
        foreach (var eatAnim in eatAnims)
        {
            if (eatAnim.Equals("EatEnd"))
            {
                var blockAtFeet = MapInstance.GetBlockData(_entity.Position3i);
                if (blockAtFeet.Id == 121)
                {
                    MapInstance.RemoveBlock(_entity.Position3i);
                    _entity.EatGrassBonus();
                }
                else if (MapInstance.GetBlockData(_entity.Position3i + Vector3i.Down).Id == 2)
                {
                    MapInstance.SetBlockAndRecompute(new BlockData(3, 0, 1, 1), _entity.Position3i + Vector3i.Down);
                    _entity.EatGrassBonus();
                }
            }
            yield return new WaitForSeconds(_entity.Model.Play(eatAnim));
            // When the flag is cleared or a path is set, this check fails and the loop stops after
            // the current animation.
            if (!ContinueExecuting())
            {
                break;
            }

        }
        _eatAnimationPlaying = false;
    }
}
