using UnityEngine.UI;

/// <summary>
/// Text outline effect; RatingModalElementScript sets its effectColor.
/// </summary>
public class Outline8 : Outline
{
}
