/*
 * Info dialog that cycles through a fixed set of fact entries with wrap-around in both directions.
 * It raises the modal open event on start and the close event on destroy.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class InfoModalScript : MonoBehaviour
{
    public Text nameText;
    public Text descriptionText;
    public Text factText;
    public string[] factsTexts;
    private int currentFactId;

    // Use this for initialization
    void Start()
    {
        EventManager.onModalWindowOpen.Call(this.gameObject);

        // Replaces any inspector-assigned array, so exactly these six entries are shown, starting
        // at index 0.
        factsTexts = new string[] { "fact1", "fact2", "fact3", "fact4", "fact5", "fact6" };
        RefreshFact();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void RefreshFact()
    {
        factText.text = factsTexts[currentFactId];
    }

    public void CloseWindow()
    {
        Destroy(this.gameObject);
    }

    public void LeftButtonClick()
    {
        // Forward step with wrap: from index 5 of 6 it returns to 0.
        currentFactId = (currentFactId + 1) % factsTexts.Length;
        RefreshFact();
    }

    public void RightButtonClick()
    {
        // Adding the length before the modulo keeps the result non-negative: from 0 it goes to (0
        // - 1 + 6) % 6 = 5.
        currentFactId = (currentFactId - 1 + factsTexts.Length) % factsTexts.Length;
        RefreshFact();
    }



    void OnDestroy()
    {
        EventManager.onModalWindowClose.Call(gameObject);
    }
}
