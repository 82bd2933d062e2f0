/*
 * Emits a burst of 30 particles from pSystem's ParticleSystem when Emit is called.
 */
using UnityEngine;

public class Gem_Emission : MonoBehaviour
{
    public GameObject pSystem;

    public void Emit()
    {
        pSystem.GetComponent<ParticleSystem>().Emit(30);
    }
}
