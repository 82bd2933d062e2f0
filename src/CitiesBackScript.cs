/*
 * Holds a city marker's sprites and indicator canvas, orders them around one sorting value, and
 * turns a blinking highlight on the pointer sprite on or off.
 */
using System.Collections;
using UnityEngine;

public class CitiesBackScript : MonoBehaviour
{
    public SpriteRenderer pointer_base;
    public SpriteRenderer pointer;
    public SpriteRenderer pointer_circle;
    public Canvas indicator;
    public SpriteRenderer ok_sign;

    Material defaultMaterial;

    void Start()
    {
        defaultMaterial = pointer.material;
    }

    /// <summary>
    /// Stacks the parts from layer-1 for the base up to layer+2 for the ok sign, with the pointer
    /// and indicator at layer, so each city uses a band of sorting values.
    /// </summary>
    public void SetSortingLayer(int layer)
    {
        if (pointer_base != null)
            pointer_base.sortingOrder = layer - 1;

        if (pointer != null)
            pointer.sortingOrder = layer;

        if (pointer_circle != null)
            pointer_circle.sortingOrder = layer + 1;

        if (ok_sign != null)
            ok_sign.sortingOrder = layer + 2;

        if (indicator != null)
            indicator.sortingOrder = layer;
    }

    public void PlayBlinkAnimation(bool state)
    {
        if (pointer == null)
            return;
    
        if (state)
        {
            // Turning the blink on loads the Emission material and adds BlickAnimation only if it
            // is absent; turning it off restores the material captured in Start and destroys the
            // component.
            pointer.material = Resources.Load<Material>("Material/Emission");
            if(pointer.GetComponent<BlickAnimation>() == null)
                pointer.gameObject.AddComponent<BlickAnimation>();
            pointer.GetComponent<BlickAnimation>().Active(true);
        }
        else
        {
    
            pointer.material = defaultMaterial;
            var blick = pointer.GetComponent<BlickAnimation>();
            if(blick != null)
            {
                blick.Active(false);
                Destroy(blick);
            }
        }
    }

    /// <summary>
    /// Must be run with StartCoroutine; blinking stops after duration seconds.
    /// </summary>
    public IEnumerator PlayBlinkAnimationForWhile(float duration)
    {
        PlayBlinkAnimation(true);
        yield return new WaitForSeconds(duration);
        PlayBlinkAnimation(false);
    }



    void Update()
    {

    }
}
