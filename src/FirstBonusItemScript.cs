/*
 * One slot of the first-win roulette. Init sets its sprite at a dimmed 59% tint, and HighlightItem
 * switches it between the dimmed state and a lit, enlarged state with a different background. Init
 * must run before HighlightItem, because itemImage is only looked up there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FirstBonusItemScript : MonoBehaviour
{

    private Text numText;
    private Image itemImage;
    public List<GameObject> backgrounds;
    // Use this for initialization

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(Sprite image)
    {
        // The child path is fixed, so the prefab must contain ItemImageContainer/ItemImage with an
        // Image component.
        itemImage = transform.Find("ItemImageContainer/ItemImage").GetComponent<Image>();
        itemImage.sprite = image;
        itemImage.color = Color.white *0.59f;
        itemImage.SetNativeSize();
    }

    public void SwitchBackground(int id)
    {
        // Only the entry at id stays active. An id outside the list deactivates every background.
        for(int i = 0; i < backgrounds.Count; i++)
        {
            if(i == id)
            {
                backgrounds[i].SetActive(true);
            }
            else
            {
                 backgrounds[i].SetActive(false);
            }
        }
    }

    public void HighlightItem(bool flag)
    {
        if (flag)
        {
            // Each highlight plays the swap sound, so a roulette pass produces one sound per step.
            SoundManagerScript.CreateSound(SoundEffect.Swap1);
            SwitchBackground(1);
            // The lit state uses scale 0.9 and full white. The plain state returns to 0.8 and the
            // same 0.59 tint that Init applies.
            itemImage.GetComponent<RectTransform>().localScale = Vector2.one * 0.9f;
            itemImage.color = Color.white;
        }
        else
        {
            SwitchBackground(0);
            itemImage.GetComponent<RectTransform>().localScale = Vector2.one * 0.8f;
            itemImage.color = Color.white * 0.59f;
        }
    }
}
