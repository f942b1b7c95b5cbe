/*
 * Holds the audio clips assigned in the Inspector. On Awake it also builds a map from block id
 * bytes to clip arrays, which Audio uses to pick material sounds. The first instance to wake
 * becomes Instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

public class AudioContainer : MonoBehaviour
{
    public AudioClip ButtonClick;
    public AudioClip CoinsPurchase;
    public AudioClip GameMusic;
    public AudioClip MainMenuMusic;
    public Dictionary<byte, AudioClip[]> MaterialSounds;
    public AudioClip PickupBlockDrop;

    // block materials
    public AudioClip[] Gravel;
    public AudioClip[] Wood;
    public AudioClip[] Stone;
    public AudioClip[] Grass;
    public AudioClip[] Glass;

    // interactable blocks
    public AudioClip DoorOpen;
    public AudioClip DoorClose;
    public AudioClip[] Hit;
    public AudioClip Crouch;
    
    // player sounds
    public AudioClip[] Die;
    public AudioClip FallDown;
    public AudioClip Fall;
    public AudioClip HitTreshold;
    public AudioClip JumpBegin;
    public AudioClip JumpEnd;
    public AudioClip[] Pain;
    public AudioClip[] Steps;

    public static AudioContainer Instance { get; private set; }

    private void InitSounds()
    {
        // Several keys share one array; 121, 18, 118, 81 and 110 all map to Grass.
        MaterialSounds = new Dictionary<byte, AudioClip[]>
        {
            {20, Instance.Glass},
            {121, Instance.Grass},
            {18, Instance.Grass},
            {118, Instance.Grass},
            {81, Instance.Grass},
            {110, Instance.Grass},
            {17, Instance.Wood},
            {1, Instance.Stone},
            {12, Instance.Gravel},
            {13, Instance.Gravel}
        };
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        // This runs even when Instance was already set. A second container then builds its map
        // from the first container's clips, because the map reads Instance's fields.
        InitSounds();
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
