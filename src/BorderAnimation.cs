/*
 * Pulses the shader's "_Frequency" on this object's material, ramping it up and down between 0 and
 * 4. Start binds the material the same way the shine component does and turns the pulse on by
 * itself. Active stops the pulse and resets the value to 0.
 */
using UnityEngine;

public class BorderAnimation : MonoBehaviour
{
    private Material material;

    [SerializeField]
    private bool active = false;
    [SerializeField]
    private float value = 0f;
    private bool decreasing;

    void Start()
    {
        if (GetComponent<UnityEngine.UI.Image>() != null)
        {
            // This Image's own copy, so the pulse plays on it alone; freed with this component.
            material = GetComponent<UnityEngine.UI.Image>().material = new Material(GetComponent<UnityEngine.UI.Image>().material);
        }
        else
        {
            material = GetComponent<SpriteRenderer>().material;
        }

        Active(true);
    }

    void OnDestroy()
    {
        if (GetComponent<UnityEngine.UI.Image>() != null)
        {
            Destroy(material);
        }
    }

    void Update()
    {
        if (active == true)
        {
            // At 4 units per second, one climb from 0 to 4 takes about a second and the fall back
            // takes another. The flag flips at each end.
            if (value >= 4 && decreasing == false)
                decreasing = true;

            if (decreasing == false)
                value += 4f * Time.deltaTime;
            else
                value -= 4f * Time.deltaTime;

            if (decreasing == true && value <= 0f)
                decreasing = false;

            material.SetFloat("_Frequency", value);
        }
    }

    /// <summary>
    /// With mode false it writes to material, which Start sets first.
    /// </summary>
    public void Active(bool mode)
    {
        active = mode;
        if (mode == false)
        {
            value = 0;
            material.SetFloat("_Frequency", value);
        }
    }
}
