using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One item of the album carousel: the level's preview picture with its complexity and puzzle-kind
/// badges and, when the level has one, its best player. ImageManagerScript places and scales the
/// items and hides the canvases of those far from the centre.
/// </summary>
public class ImageContainerScript : MonoBehaviour
{
    // Place of the item in the sorted carousel.
    public int id;

    public Level LevelEntity;

    public Image imageSourceContainer;
    public Canvas canvas;
    public bool isCanvasVisible = true;

    public Image complexityTypeImage;
    public Image levelTypeImage;

    /// <summary>
    /// Badges indexed by LevelComplexity (EASY, MIDDLE, HARD).
    /// </summary>
    public Sprite[] complexitySprites = new Sprite[3];

    /// <summary>
    /// Badges indexed by LevelType (ROTATE, SWITCH, SLIDE, CLASSIC, CLASSIC_WITHOUT_ROTATE).
    /// </summary>
    public Sprite[] levelTypeSprites = new Sprite[5];

    // Best player of the level; hidden when the level has none.
    public AlbumTopUserAvatar topUser;

    /// <summary>
    /// Fills the item from the data loaded for its level.
    /// </summary>
    public void Initialization(int id, ImageContainerData data)
    {
        this.id = id;
        LevelEntity = data.LevelEntity;
        name = "ImageContainer" + id;

        imageSourceContainer.sprite = data.PreviewImage;
        complexityTypeImage.sprite = complexitySprites[(int)LevelEntity.Complexity];
        levelTypeImage.sprite = levelTypeSprites[(int)LevelEntity.Type];

        bool hasTopUser = data.TopUserAvatar != null && LevelEntity.RelatedBestUser != null;
        if (topUser != null)
        {
            topUser.gameObject.SetActive(hasTopUser);
            if (hasTopUser)
            {
                topUser.SetTopUser(data.TopUserAvatar, LevelEntity.RelatedBestUser.name);
            }
        }

        isCanvasVisible = canvas.enabled;
        DgLog.Log("[Album] image container " + id + ": " + LevelEntity.Name + " " + LevelEntity.Type + " " + LevelEntity.Complexity);
    }

    /// <summary>
    /// Shows or hides the item by switching its canvas.
    /// </summary>
    public void SetVisible(bool visible)
    {
        canvas.enabled = visible;
        isCanvasVisible = visible;
    }
}
