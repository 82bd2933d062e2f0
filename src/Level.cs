using System;
using UnityEngine;

/// <summary>
/// A puzzle level of a city: its picture (full size and album preview), kind and complexity, the
/// step limits, the price and steps of a continue, the grid ratio, its facts and its best player.
/// </summary>
public class Level
{
    private readonly LevelType? type;
    private readonly LevelComplexity? complexity;
    private readonly LevelImage[] images;

    public string Name { get; }
    public string Display { get; }
    public string Description { get; }
    public string[] Facts { get; }
    /// <summary>
    /// Kind of puzzle; only meaningful when IsValid() holds.
    /// </summary>
    public LevelType Type => type.GetValueOrDefault();
    /// <summary>
    /// Complexity; only meaningful when IsValid() holds.
    /// </summary>
    public LevelComplexity Complexity => complexity.GetValueOrDefault();
    public int MaxSteps { get; }
    public int MinSteps { get; }
    /// <summary>
    /// Gems a continue after a loss costs.
    /// </summary>
    public int ContinueCost { get; }
    /// <summary>
    /// Steps a continue adds.
    /// </summary>
    public int ContinueSteps { get; }
    /// <summary>
    /// Columns (x) and rows (y) of the puzzle grid; null when the server sent none.
    /// </summary>
    public Vector2? Ratio { get; }
    public BestUser RelatedBestUser { get; }

    /// <summary>
    /// A type or complexity of null means the server named one this game does not know.
    /// </summary>
    public Level(string name, string display, string description, string[] facts, LevelType? type, LevelComplexity? complexity,
        int maxSteps, int minSteps, int continueCost, int continueSteps, Vector2? ratio, BestUser bestUser, LevelImage[] images)
    {
        Name = name;
        Display = display;
        Description = description;
        Facts = facts ?? new string[0];
        this.type = type;
        this.complexity = complexity;
        MaxSteps = maxSteps;
        MinSteps = minSteps;
        ContinueCost = continueCost;
        ContinueSteps = continueSteps;
        Ratio = ratio;
        RelatedBestUser = bestUser;
        this.images = images ?? new LevelImage[0];
    }

    /// <summary>
    /// The level's picture of the given kind, or null when the server sent none.
    /// </summary>
    public LevelImage GetImage(ImageEntityType imageType)
    {
        return Array.Find(images, image => image.Type == imageType);
    }

    /// <summary>
    /// Whether the level can be shown in the album and played: a name, one of the five puzzle kinds,
    /// a known complexity, a step limit with 0 &lt; MinSteps &lt;= MaxSteps, a grid ratio of at
    /// least 1 x 1, and both a full-size and a preview picture with an address.
    /// </summary>
    public bool IsValid()
    {
        if (string.IsNullOrEmpty(Name))
        {
            return false;
        }
        if (!type.HasValue || type.Value == LevelType.Training || !complexity.HasValue)
        {
            return false;
        }
        if (MaxSteps <= 0 || MinSteps <= 0 || MinSteps > MaxSteps)
        {
            return false;
        }
        if (!Ratio.HasValue || Ratio.Value.x < 1 || Ratio.Value.y < 1)
        {
            return false;
        }
        LevelImage full = GetImage(ImageEntityType.FULL_HD);
        LevelImage preview = GetImage(ImageEntityType.PREVIEW_HD);
        bool valid = full != null && !string.IsNullOrEmpty(full.Url) && preview != null && !string.IsNullOrEmpty(preview.Url);
        if (!valid)
        {
            DgLog.Log($"<color=red>[Entity]</color> Level {Name} has no full-size or preview image");
        }
        return valid;
    }

    /// <summary>
    /// Readable description for the log.
    /// </summary>
    public string GetInfo()
    {
        string ratio = Ratio.HasValue ? $"{Ratio.Value.x} x {Ratio.Value.y}" : "none";
        string type = this.type.HasValue ? this.type.Value.ToString() : "unknown";
        string complexity = this.complexity.HasValue ? this.complexity.Value.ToString() : "unknown";
        return $"Level: {Name} ({Display})\nType: {type}\nComplexity: {complexity}\nSteps: {MinSteps}-{MaxSteps}\n" +
            $"Continue: {ContinueSteps} steps for {ContinueCost}\nRatio: {ratio}\nImages: {images.Length}";
    }
}
