/*
 * Keeps each enabled particle system component in a shared static list, adding it on enable and
 * removing it on disable, after Awake caches its ParticleSystem and transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SplittableParticleSystem : MonoBehaviour
{
  public static FastList< SplittableParticleSystem > particleSystems = new FastList< SplittableParticleSystem >( 16 );

  [NonSerialized] public ParticleSystem system;
  [NonSerialized] public Transform xform;

  public float slideScaler = 1.0f;
  public float slideVelocityScaler = 0.0f;

  public bool slideEmitter = false;

  void Awake()
  {
    system = GetComponent< ParticleSystem >();
    xform = transform;
  }

  void OnEnable()
  {
    particleSystems.Add( this );
  }

  void OnDisable()
  {
    particleSystems.Remove( this );
  }
}
