/*
 * Sets up one row of a rating table. Init picks the background sprite, the outline color of the
 * number and the arrow state from the row type, and stores the user name. PlayTextAnimation later
 * passes that name to the airport text controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatingModalElementScript : MonoBehaviour
{
    /// <summary>
    /// The order Blue, Red, Green is the index order 0, 1, 2 used for backgroundSprites and
    /// textBorderColors.
    /// </summary>
    public enum RatingModalElementType
    {
        Blue,
        Red,
        Green
    }
    public Image background;
    public Sprite[] backgroundSprites;
    public Font[] textFonts;

    /// <summary>
    /// HTML hex strings parsed by SetTextBorderColor, taken by the same index as backgroundSprites.
    /// </summary>
    private readonly string[] textBorderColors = { "#005F84FF", "#841E00FF", "#0E800CFF" };
    public Text numText;
    private string userName;
    public AirportTextController airportTextController;
    public RectTransform arrowIcon;

    /// <summary>
    /// Инициализация элемента таблицы
    /// </summary>
    public void Init(RatingModalElementType type, string num, string _userName)
    {
        // Blue hides the arrow. Red and Green show it, and Red also turns it 180 degrees about z.
        switch (type)
        {
            case RatingModalElementType.Blue:
                // синий
                background.sprite = backgroundSprites[0];
                SetTextBorderColor(numText, textBorderColors[0]);
                arrowIcon.gameObject.SetActive(false);
                break;
            case RatingModalElementType.Red:
                // красный
                background.sprite = backgroundSprites[1];
                SetTextBorderColor(numText, textBorderColors[1]);
                arrowIcon.gameObject.SetActive(true);
                arrowIcon.localEulerAngles = new Vector3(arrowIcon.localEulerAngles.x, arrowIcon.localEulerAngles.y,
                    180);
                break;
            case RatingModalElementType.Green:
                // зеленый
                background.sprite = backgroundSprites[2];
                SetTextBorderColor(numText, textBorderColors[2]);
                arrowIcon.gameObject.SetActive(true);
                // Green does not reset the arrow's z rotation, so a row initialized as Red and
                // then as Green keeps the 180-degree turn.
                break;
        }

        numText.text = num;
        userName = _userName;
    }

    public void PlayTextAnimation()
    {
        // Init must run first; until then userName is null.
        airportTextController.UpdateText(userName);
    }

    /// <summary>
    /// Задать цвет обводки текста
    /// </summary>
    /// <param name="text"></param>
    /// <param name="colorHex"></param>
    void SetTextBorderColor(Text text, string colorHex)
    {
        Color color;
        // If the string does not parse, the outline keeps its current color. The text needs an
        // Outline8 component.
        if (ColorUtility.TryParseHtmlString(colorHex, out color))
        {
            text.GetComponent<Outline8>().effectColor = color;
        }
    }
}
