/*
 * Sweeps a shine across a material by advancing the shader's "_ShineLocation" while active. Start
 * binds the material (a copy for a UI Image, the sprite renderer's otherwise), Update drives the
 * sweep, and Active starts it or stops it back at 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlickAnimation : MonoBehaviour {

    private Material material;

    [SerializeField]
    private bool active = false;
    [SerializeField]
    private float value = 0f;

    void Start () {
        if (GetComponent<Image>() != null)
        {
            // This Image's own copy, so the shine moves on it alone; freed with this component.
            material = GetComponent<Image>().material = new Material(GetComponent<Image>().material);
        }
        else
        {
            material = GetComponent<SpriteRenderer>().material;
        }
    }

    void OnDestroy () {
        if (GetComponent<Image>() != null)
        {
            Destroy(material);
        }
    }

    void Update () {
		if(active == true)
        {
            // Advances one unit per second. Writes stop above 1.4, so the shine holds for about
            // 0.4 s until 1.8 resets the value to 0 and the sweep restarts.
            value += 1f * Time.deltaTime;

            if (value <= 1.4f)
            {
                material.SetFloat("_ShineLocation", value);
            }
            else if (value > 1.8f)
            {
                value = 0;
            }
        }
	}

    public void Active(bool mode)
    {
        // Any exception is caught and logged, such as one from a call made before Start has set
        // material.
        try
        {
            active = mode;
            if (mode == false)
            {
                value = 0;
                material.SetFloat("_ShineLocation", value);
            }
        }
        catch
        {
            Debug.Log("ERROR!");
        }
    }
}
