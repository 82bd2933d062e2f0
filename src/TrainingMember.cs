/*
 * Points the tutorial mask at this object. A SpriteRenderer gives its sprite, world position and
 * scale, then native size; a UI Image gives its sprite, position and rect size. Objects with
 * neither leave the mask unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrainingMember : MonoBehaviour
{
    public void Activate()
    {
        TrainingController tc = FindObjectOfType<TrainingController>();

        if (GetComponent<SpriteRenderer>() != null)
        {
            tc.ChangeMaskSprite(GetComponent<SpriteRenderer>().sprite);
            tc.ChangeMaskCoord(transform.position);
            tc.ChangeMaskSize(transform.lossyScale);
            tc.SetNativeSize();
        }
        else if (GetComponent<Image>() != null)
        {
            tc.ChangeMaskSprite(GetComponent<Image>().sprite);
            tc.ChangeMaskCoord(transform.position);
            tc.ChangeMaskRectSize(GetComponent<RectTransform>().rect.width, GetComponent<RectTransform>().rect.height);
        } 
    }
}
