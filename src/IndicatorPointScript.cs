/*
 * Lets a click or tap on an indicator point jump the album to its linked container, unless
 * controls are blocked, a modal window is open or that container is already current.
 */
using UnityEngine;

public class IndicatorPointScript : MonoBehaviour
{
    ImageManagerScript imageContainerManager;
    /// <summary>
    /// Stays -1 until CreateIndicatorPoint assigns the container index.
    /// </summary>
    public int linkedImageContainerId = -1;

    void Start()
    {
        imageContainerManager = FindObjectOfType<ImageManagerScript>();
    }

    void Update()
    {
    }

    private void OnMouseDown()
    {
        if (!GameManagersScript.BlockControl &&
            !GameManagersScript.BlockAlbumControl &&
            !ModalWindowsManager.isModalWindowActive &&
            imageContainerManager.currentImageContainer != linkedImageContainerId)
        {
            imageContainerManager.SwitchImageContainer(linkedImageContainerId);
        }
    }
}
