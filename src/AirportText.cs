/*
 * Animates one flip-style character cell. While active, Update turns the content about its x axis
 * by speedRotate degrees per frame. At every half turn it snaps back and shows a random character
 * from the localization string. Activate sets a target, dims the text and starts a random timer of
 * 0.5 to 3 seconds; when the timer ends, Deactivation puts up the target character and stops the
 * spin.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine;

public class AirportText : MonoBehaviour {

    [SerializeField] string targetText = "0";
    [SerializeField] string currentText = "0";
    string localization = " 0123456789ABCDREFGHIJKLMNOPQRSTUVWYXYZАБВГДЕЁЖЗИЙКЛМНОПРСТУФХЦЧШЩЪЫЬЭЮЯ";
    int index;
    [Range(0.1f, 100f)] [SerializeField] float speedRotate = 1f;
    /// <summary>
    /// Degrees turned since the last symbol change. Starting at -90 puts the first change after 90
    /// degrees, which is 90 frames at speedRotate 1; each later change comes after 180 degrees.
    /// </summary>
    public float count = -90f;
    Color originColor;
    Color transparentColor;

    [Space]
    [SerializeField] bool isActive = false;
    [Space]
    [SerializeField] GameObject content;
    [SerializeField] Text text;
    [Space]
    [SerializeField] Text[] transparentText = new Text[4];
    IEnumerator deactivationTimer;

    // Use this for initialization
    void Awake () {
        originColor = text.color;
        // Unity divides all four channels, alpha included, so opaque white becomes about 0.83 on
        // each channel and the cell looks dimmed while spinning.
        transparentColor = originColor / 1.2f;
    }
	
	// Update is called once per frame
	void Update () {

        if (isActive) {
            Rotate();
        }
    }

    public void Activate (string str) {
        // A string equal to the one shown is ignored. Otherwise any running timer is replaced, so
        // the target of the last call wins.
        if (str != currentText) {
            targetText = str;
            text.color = transparentColor;
            if (deactivationTimer != null) {
                StopCoroutine(deactivationTimer);
            }
            deactivationTimer = IEDeactivation(Random.Range(0.5f, 3f));
            StartCoroutine(deactivationTimer);
            isActive = true;
        }
    }

    void Rotate () {
        // Rotation is applied per frame rather than per second, so the spin speed follows the
        // frame rate.
        content.transform.localEulerAngles -= Vector3.right * speedRotate;
        count -= speedRotate;

        if (count <= -180f) {
            content.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
            count = 0f;
            NextSymbol();
        }
    }

    void NextSymbol () {
        index = Random.Range(0, localization.Length);
        string symbol = localization[index].ToString();
        text.text = symbol;

        transparentText[1].text = symbol;
        transparentText[0].text = symbol;

        currentText = symbol;
    }

    void SetSymbol (string str) {
        text.text = str;

        transparentText[1].text = str;
        transparentText[0].text = str;

        currentText = str;
    }

    bool CheckStatus () {
        if (currentText == targetText) {
            Deactivation();
            return true;
        }
        return false;
    }

    public void ChangeLocalization (string str) {
        localization = str;
    }

    void Deactivation () {
        SetSymbol(targetText);
        isActive = false;
        content.transform.localEulerAngles = Vector3.zero;
        count = -90f;
        transparentText[0].text = transparentText[1].text = " ";
        text.color = originColor;
    }

    IEnumerator IEDeactivation (float ping) {
        yield return new WaitForSeconds(ping);
        Deactivation();
    }
}
