/// <summary>
/// Maps each of the five level types to its localized display name from
/// GameManagersScript.Localization; any other value returns null, which callers must handle.
/// </summary>
public static class LevelTypeDisplayName {
    public static string GetDisplayLevelTypeName(LevelType type) {
        switch (type) {
            case LevelType.ROTATE:
                return GameManagersScript.Localization.levelType_rotate;
            case LevelType.SWITCH:
                return GameManagersScript.Localization.levelType_switch;
            case LevelType.SLIDE:
                return GameManagersScript.Localization.levelType_slide;
            case LevelType.CLASSIC:
                return GameManagersScript.Localization.levelType_classic;
            case LevelType.CLASSIC_WITHOUT_ROTATE:
                return GameManagersScript.Localization.levelType_classic_without_rotate;
        }

        return null;
    }
}
