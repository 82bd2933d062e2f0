/*
 * Feeds a string into a row of AirportText cells, one character per child, and blanks the cells
 * past its end with a space.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class AirportTextController : MonoBehaviour {

    [SerializeField] InputField inputField;
    public List<GameObject> collection = new List<GameObject>();

    /// <summary>
    /// Uppercases each character. The loop is bounded by the child count but indexes collection, so
    /// collection needs at least that many entries.
    /// </summary>
    public void UpdateText () {
        string str = inputField.text;
        for (int i = 0; i < transform.childCount; i++) {
            if (str.Length > i) {
                collection[i].GetComponent<AirportText>().Activate(str[i].ToString().ToUpper());
            } else {
                collection[i].GetComponent<AirportText>().Activate(" ");
            }
        }
    }

    /// <summary>
    /// Fills collection from the children as it goes and keeps characters exactly as given, without
    /// uppercasing.
    /// </summary>
    public void UpdateText(string text)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            collection.Add(transform.GetChild(i).gameObject);
            if (text.Length > i)
            {
                collection[i].GetComponent<AirportText>().Activate(text[i].ToString());
            }
            else
            {
                collection[i].GetComponent<AirportText>().Activate(" ");
            }
        }
    }
}
