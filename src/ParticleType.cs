/*
 * Collects all ParticleSystems on its object and children in Awake. Its Type is
 * ParticleGenerator's pool key, and it carries a playing flag.
 */
using System;
using UnityEngine;

public class ParticleType : MonoBehaviour {

    public ParticleSystem[] ParticleSystems { get; protected set; }

    public bool IsPlaying { get; set; }
    public EnumParticleType Type;

    public enum EnumParticleType { TorchParticle = 0, FurnaceParticle};
    // Use this for initialization
    void Awake ()
	{
        ParticleSystems = this.gameObject.GetComponentsInChildren<ParticleSystem>();
	}
}
