using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One daily reward cell, shown with its image and day number.
/// </summary>
public class DailyItemContainerScript:MonoBehaviour {

    public Text textBox;

    public Image itemImage;

    // Use this for initialization
    void Start () {
		
	}
		
	// Update is called once per frame
	void Update () {
		
	}

    public void Init(Sprite image, string text) {
        textBox.text = text;
        itemImage.sprite = image;
        // Resizes to the sprite's own size because reward images differ.
        itemImage.SetNativeSize();
    }
}
