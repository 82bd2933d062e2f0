using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pop-up of a received bonus (the Resources/BonusGift prefab): an icon and a "+N" text.
/// BonusGiftManager creates it hidden, sets its icon and text, and shows it in turn; the gift
/// plays its "open" animation and then destroys itself.
/// </summary>
public class BonusGift : MonoBehaviour
{
    /// <summary>
    /// The name also picks the icon: Images/Icons/BonusGift/{name}Icon. None means no bonus.
    /// </summary>
    public enum Icon
    {
        Steps,
        Energy,
        SoftCoin,
        HardCoin,
        None
    }

    public Image icon;
    public Text text;

    public void Initialization()
    {
        StartCoroutine(OpenAndDestroy());
    }

    public void ChangeSprite(Sprite sprite)
    {
        icon.sprite = sprite;
    }

    public void ChangeText(string value)
    {
        text.text = value;
    }

    /// <summary>
    /// Lives as long as the "open" animation, the time the manager waits before it moves on, and
    /// one frame more, so the manager drops it from its queue before it is destroyed.
    /// </summary>
    private IEnumerator OpenAndDestroy()
    {
        Animator animator = GetComponent<Animator>();
        animator.Play("open");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "open"));
        yield return null;
        Destroy(gameObject);
    }
}
