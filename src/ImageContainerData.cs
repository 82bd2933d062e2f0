using UnityEngine;

/// <summary>
/// What one album carousel item shows, loaded before the album opens: the level, its preview
/// picture and the avatar of its best player (null when the level has none).
/// </summary>
public class ImageContainerData
{
    public Level LevelEntity { get; }
    public Sprite PreviewImage { get; }
    public Sprite TopUserAvatar { get; }

    public ImageContainerData(Level level, Sprite preview, Sprite topUserAvatar)
    {
        LevelEntity = level;
        PreviewImage = preview;
        TopUserAvatar = topUserAvatar;
    }
}
