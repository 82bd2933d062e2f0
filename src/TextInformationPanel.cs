using UnityEngine;

/// <summary>
/// Lower information panel of the puzzle screen (level name and complexity). CellGeneration gives it
/// its resting places for the board's camera and switches automove on; the panel then slides toward
/// newPosition each frame and stops there.
/// </summary>
public class TextInformationPanel : MonoBehaviour
{
    /// <summary>
    /// World units per second the panel moves at.
    /// </summary>
    private const float MOVE_SPEED = 20f;

    // Place where the panel rests while it is shown.
    public Vector3 originPosition;

    // Place where the panel rests when it is moved out of the way.
    public Vector3 targetPosition;

    // Place the panel is heading to now.
    public Vector3 newPosition;

    // The panel moves toward newPosition while this is set; it clears itself on arrival.
    public bool automove;

    private void Update()
    {
        if (!automove)
        {
            return;
        }

        transform.position = Vector3.MoveTowards(transform.position, newPosition, MOVE_SPEED * Time.deltaTime);
        if (transform.position == newPosition)
        {
            automove = false;
        }
    }
}
