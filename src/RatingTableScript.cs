/*
 * Shows a small leaderboard window for the current level. It fetches the user top from the server,
 * keeps the current user and up to two neighbours, and lays them out as rows. Start hides the
 * children, StartInit waits for the request and parses it, and ContinueInit builds the rows and
 * reveals them. It then waits for the popup animation before setting isInitiated and starting each
 * row's text animation. GenerateElements runs Sort, FindNearUsers, CreateElement and
 * CalculateYPositions in that order, and they share the elements list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RatingTableScript : MonoBehaviour
{
    public GameObject ratingModalElementPrefab;
    public Transform elementsContainer;
    public Animator animator;

    /// <summary>
    /// Becomes true only after the popup wait and PlayAnimation finish, and false as soon as
    /// WaitAndClose begins.
    /// </summary>
    public bool isInitiated = false;

    /// <summary>
    /// Vertical distance between row centres, in the container's local units.
    /// </summary>
    private float yStep = 72f;

    /// <summary>
    /// Row scripts in display order; CalculateYPositions uses each one's index to place it.
    /// </summary>
    private List<RatingModalElementScript> elements = new List<RatingModalElementScript>();

    private void Start()
    {
        Init();
    }

    private void Init()
    {
        // Children stay hidden until ContinueInit has built the rows, so a failed request leaves
        // nothing visible.
        GetComponent<ModalWindowBlocker>().SetChildRenderer(false);
        StartCoroutine(StartInit());
    }

    private IEnumerator StartInit()
    {
        yield return StartCoroutine(ServerInteractionScript.GetUserTop(ServerInteractionScript.CurrentLevel));

        try
        {
            // The retry action restarts this whole coroutine, request included. A
            // ServerInteractionException skips ContinueInit, so no rows are built and isInitiated
            // stays false.
            ServerInteractionScript.DeserializeServerResponse(ServerResponceType.UserTop, GameManagersScript.ExitGame, new List<UnityAction>() { () => StartCoroutine(StartInit()) });
            StartCoroutine(ContinueInit());
        }
        catch (ServerInteractionException e)
        {
            DgLog.Log("[Modal Window] Error in GetUserTop: " + e.Message);
            yield break;
        }
    }

    private IEnumerator ContinueInit()
    {
        GenerateElements();
        GetComponent<ModalWindowBlocker>().SetChildRenderer(true);
        // PlayAnimation yields a single frame, so isInitiated turns true one frame after the popup
        // animation's length has passed.
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Popup"));
        yield return StartCoroutine(PlayAnimation());
        isInitiated = true;
        foreach (RatingModalElementScript element in elements)
        {
            element.PlayTextAnimation();
        }
    }

    private IEnumerator PlayAnimation()
    {
        yield return null;
    }

    private void GenerateElements()
    {
        // Sorting works on this copy, so the order of CurrentUserTop itself is left as it was.
        List<UserTop> list = new List<UserTop>(ServerInteractionScript.CurrentUserTop);
        list = Sort(list);
        list = FindNearUsers(list);

        // Null means an empty top or one without the current user's name; the window then destroys
        // itself instead of showing rows.
        if (list == null)
        {
            Destroy(gameObject);
            return;
        }

        // Labels count up by one from the first row's Rate: rows with Rate 7, 8, 9 read "7.",
        // "8.", "9.".
        int rank = list[0].Rate;
        for (int i = 0; i < list.Count; i++)
        {
            RatingModalElementScript.RatingModalElementType type = RatingModalElementScript.RatingModalElementType.Blue;
            // Every row whose Name matches the current user's is coloured; all other rows stay
            // Blue.
            if (list[i].Name == ServerInteractionScript.CurrentUser.Name)
            {
                // A negative LastRatingPosition marks that no position is stored, so the row is
                // Green.
                if (ServerInteractionScript.LastRatingPosition < 0)
                {
                    type = RatingModalElementScript.RatingModalElementType.Green;
                }
                else
                {
                    // Red when the new Rate is larger than the stored last position, green
                    // otherwise, including a tie.
                    type = ((list[i].Rate > ServerInteractionScript.LastRatingPosition) ? RatingModalElementScript.RatingModalElementType.Red : RatingModalElementScript.RatingModalElementType.Green);
                }
            }

            CreateElement(type, $"{rank}.", list[i].Name);
            rank++;
        }

        CalculateYPositions();
    }

    /// <summary>
    /// Bubble sort, ascending by Rate, in place. The strict comparison keeps rows with equal Rate
    /// in their incoming order. Null or empty input yields null, which FindNearUsers passes on.
    /// </summary>
    private List<UserTop> Sort(List<UserTop> listToSort)
    {
        if (listToSort == null || listToSort.Count == 0)
        {
            return null;
        }

        for (int i = 0; i < listToSort.Count; i++)
        {
            for (int j = 0; j < listToSort.Count - i - 1; j++)
            {
                if (listToSort[j].Rate > listToSort[j + 1].Rate)
                {
                    UserTop value = listToSort[j];
                    listToSort[j] = listToSort[j + 1];
                    listToSort[j + 1] = value;
                }
            }
        }

        return listToSort;
    }

    private List<UserTop> FindNearUsers(List<UserTop> unCutUserTop)
    {
        if (unCutUserTop == null || unCutUserTop.Count == 0)
        {
            return null;
        }

        List<UserTop> list = new List<UserTop>();
        int playerIndex = -1;
        for (int i = 0; i < unCutUserTop.Count; i++)
        {
            // Only the first row carrying the user's name counts.
            if (unCutUserTop[i].Name == ServerInteractionScript.CurrentUser.Name)
            {
                playerIndex = i;
                break;
            }
        }

        // At most three rows are shown, fewer when the top has fewer entries.
        int shownCount = Mathf.Clamp(unCutUserTop.Count, 0, 3);
        if (playerIndex == -1)
        {
            return null;
        }

        // Example with 10 rows: user at index 0 shows indices 0–2, and user at 9 shows 7–9. User
        // at 4 shows 3–5, one neighbour on each side.
        if (playerIndex == 0)
        {
            for (int j = 0; j < shownCount; j++)
            {
                list.Add(unCutUserTop[j]);
            }
        }
        else if (playerIndex == unCutUserTop.Count - 1)
        {
            for (int k = unCutUserTop.Count - shownCount; k < unCutUserTop.Count; k++)
            {
                list.Add(unCutUserTop[k]);
            }
        }
        else if (shownCount < 3)
        {
            list.Add(unCutUserTop[playerIndex]);
        }
        else
        {
            for (int l = playerIndex - 1; l < playerIndex + 2; l++)
            {
                list.Add(unCutUserTop[l]);
            }
        }

        return list;
    }

    private void CalculateYPositions()
    {
        for (int i = 0; i < elements.Count; i++)
        {
            RectTransform rectTransform = elements[i].GetComponent<RectTransform>();
            // Rows are centred on zero with the first at the top. For 3 rows, i = 0 gives
            // -(72·(-1.5) + 36) = 72, i = 1 gives 0 and i = 2 gives -72; a single row sits at 0.
            rectTransform.localPosition = new Vector3(rectTransform.localPosition.x, 0f - (yStep * (i - elements.Count / 2f) + ((elements.Count % 2 != 1) ? 0f : 0.5f * yStep)), rectTransform.localPosition.z);
        }
    }

    private void CreateElement(RatingModalElementScript.RatingModalElementType type, string num, string userName)
    {
        // Rows are parented to elementsContainer, so their localPosition is relative to it.
        GameObject elementObject = Object.Instantiate(ratingModalElementPrefab, elementsContainer);
        RatingModalElementScript element = elementObject.GetComponent<RatingModalElementScript>();
        element.Init(type, num, userName);
        elements.Add(element);
    }

    public void CloseWindow()
    {
        StartCoroutine(WaitAndClose());
    }

    private IEnumerator WaitAndClose()
    {
        // Cleared before the close animation, so readers of isInitiated see the window as closing
        // at once.
        isInitiated = false;
        animator.Play("Modal Close");
        yield return new WaitForSeconds(AnimationUtils.GetAnimationTime(animator, "Modal Close"));
        Object.Destroy(base.gameObject);
    }
}
