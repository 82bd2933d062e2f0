/*
 * Builds a modal dialog at runtime from parallel lists: one button per supplied action, each with
 * a label and an optional close-on-click, plus a header string and a back button bound to its own
 * action. Once the buttons are created, they are placed in a single row by setting their
 * RectTransform anchors as fractions of the window. ActiveState can later lock or unlock every
 * button at once, and CloseWindow destroys the whole window object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Linq;

public class UIModalWindow : MonoBehaviour
{

    ModalWindowsManager manager;

    Text headerText;

    public GameObject modalButtonPref;

    List<Button> mainButtonsList = new List<Button>();

    Button backButton;

    public bool isActive;

    public float identX = 0.3f;
    public float identY = 0.25f;

    public float buttonRatio = 0.8f;

    // Use this for initialization
    void Start()
    {
        manager = GameObject.Find("ModalWindowsManager").GetComponent<ModalWindowsManager>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// buttonsNames and closeAfterButtonClick are read with the same index as functions, so each
    /// must hold at least as many entries as functions. The back button is fetched before any modal
    /// button is instantiated, so that lookup cannot return one of the new buttons.
    /// </summary>
    public void Initialization(List<UnityAction> functions, UnityAction backFunction, string headerString, List<string> buttonsNames, List<bool> closeAfterButtonClick)
    {
        headerText = GameObject.Find(gameObject.name + "/HeaderText").GetComponent<Text>();
        backButton = GetComponentInChildren<Button>();
        backButton.onClick.AddListener(backFunction);
        headerText.text = headerString;

        int i = 0;
        foreach (UnityAction element in functions)
        {
            Button modalButton = Instantiate(modalButtonPref, transform).GetComponent<Button>();
            modalButton.onClick.AddListener(element);
            if (closeAfterButtonClick[i] == true)
            {
                modalButton.onClick.AddListener(() => CloseWindow());
            }

            modalButton.name = "ModalButton " + (i);
            modalButton.gameObject.GetComponentInChildren<Text>().text = buttonsNames[i];
            mainButtonsList.Add(modalButton);
            i++;
        }
        if (mainButtonsList.Count > 0)
        {
			// The horizontal margin is derived from the vertical one through 9/16. With identY
			// 0.25, buttonRatio 0.8 and two buttons, identX is 0.140625, identLength is 0.71875,
			// buttonWidth is 0.2875 and the gap is 0.14375, which gives x anchors of 0.140625 to
			// 0.428125 and 0.571875 to 0.859375.
			identX = identY * 9.0f /16.0f;
			float identLength = 1.0f - identX * 2.0f;
            float buttonWidth = identLength * buttonRatio / mainButtonsList.Count;
			float identBetweenButtons;
			// A single button gets no gap, which also avoids dividing by zero.
			if(mainButtonsList.Count - 1 == 0)
				identBetweenButtons = 0;
			else
				identBetweenButtons = (identLength - buttonWidth * mainButtonsList.Count) / (mainButtonsList.Count - 1);

			for (int j = 0; j < mainButtonsList.Count; j++)
			{
                mainButtonsList[j].GetComponent<RectTransform>().anchorMin = new Vector2(identX + j * buttonWidth + j * identBetweenButtons, identY);
                mainButtonsList[j].GetComponent<RectTransform>().anchorMax = new Vector2(identX + j * buttonWidth + j * identBetweenButtons + buttonWidth, 1.0f - identY);
			}
        }
    }

    public void ActiveState(bool state)
    {
        isActive = state;
        Button[] buttons = GetComponentsInChildren<Button>();
        foreach (Button element in buttons)
        {
            element.interactable = state;
        }
    }

    public void CloseWindow()
    {
        Destroy(gameObject);
    }
}
