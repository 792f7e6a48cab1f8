/*
 * Plays the assigned particles whenever any collider enters this object's trigger.
 */
using UnityEngine;

public class GameOverLandParticle : MonoBehaviour {

    public ParticleSystem particles;

    void OnTriggerEnter(Collider other)
    {
        particles.Play();
    }
}
