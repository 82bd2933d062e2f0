/// <summary>
/// Sound effects that SoundManagerScript.CreateSound plays.
/// </summary>
public enum SoundEffect
{
    /// <summary>
    /// Members take their values from their order, so inserting one anywhere but the end renumbers
    /// every member after it.
    /// </summary>
    Click_1,
    Click_2,
    HelperBabaOpen,
    AlbumList,
    PuzzleClassicUp,
    PuzzleClassicDown,
    CellStatusTrue,
    Swap1,
    Win,
    Lose,
    Continue,
    star1,
    star2,
    star3,
    buy,
    error,
    ПЫНЬ,
    bonus,
    topPlayer,
    gift,
    fireworks,
    vay1,
    vay2,
    vay3
}
