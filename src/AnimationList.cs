/// <summary>
/// Animator states that AnimationController switches to; each name equals the state's name in the Animator.
/// </summary>
public enum AnimationList
{
    press,
    close,
    closealter,
    gem_anim,
    puzzle_coin_flip
}
