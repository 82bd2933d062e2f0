using UnityEngine;

/// <summary>
/// Кнопка переключения между режимами игры (сложно, средне, легко)
/// </summary>
public class PuzzleTypeButtonScript : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
