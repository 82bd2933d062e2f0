/*
 * Looks up an animator's clip by name and returns its length in seconds, or 0 when no clip
 * matches, so a wait on that result ends at once.
 */
using UnityEngine;

public static class AnimationUtils {
    public static float GetAnimationTime(this Animator animator, string animationName) {
        AnimationClip[] clips = animator.runtimeAnimatorController.animationClips;
        float time = 0;
        for (int i = 0; i < clips.Length; i++) {
            if (clips[i].name == animationName) {
                time = clips[i].length;
                break;
            }
        }
        return time;
    }
}
