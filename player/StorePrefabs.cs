using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The store window that the upper panel's + buttons open on a page (life, coins or gems), and the rate
    /// window that the settings window's rate button opens.
    /// </summary>
    public static class StorePrefabs
    {
        public static void Register()
        {
            Resources.RegisterPrefab("Prefabs/UI/Modals/StoreModalWindow", StoreModalWindow);
            Resources.RegisterPrefab("Prefabs/UI/Modals/GoogleVoteModalWindow", GoogleVoteModalWindow);
        }

        /// <summary>
        /// StoreModalWindow: the window animator ("Modal Popup", "Modal_Store_Open", "Modal Close"), a
        /// ModalWindowBlocker over "Background" and "ModalBase"; ModalBase holds the header, "ItemsContainer"
        /// (the page's cells go there, one copy of the cell prefab a store item) and the close button.
        /// </summary>
        static GameObject StoreModalWindow()
        {
            GameObject root = Build.Ui("StoreModalWindow");
            var window = root.AddComponent<StoreModalWindow>();
            window.animator = Build.Animator(root, ("Modal Popup", 0.3f), ("Modal_Store_Open", 0.3f), ("Modal Close", 0.3f));
            Build.Image("Background", root.transform);
            Transform modalBase = Build.Ui("ModalBase", root.transform).transform;
            root.AddComponent<ModalWindowBlocker>();
            window.headerText = Build.Text("HeaderText", modalBase);
            window.itemsContainer = Build.Ui("ItemsContainer", modalBase).transform;
            window.itemContainerPrefab = Engine.CreatePrefab(() => WorldMapPrefabs.StoreCell(null).gameObject).GetComponent<StoreItemContainer>();
            Build.Button("CloseButton", modalBase, window.CloseWindow);
            return root;
        }

        /// <summary>
        /// GoogleVote: three frames, each with its window animator. "FirstFrame" asks (yes: the second frame; no:
        /// close), "SecondFrame" holds the five stars (Selection 0..4), "ThirdFrame" (shown after a low rating)
        /// the review field and the send button. The star sprites are blank.
        /// </summary>
        static GameObject GoogleVoteModalWindow()
        {
            GameObject root = Build.Ui("GoogleVoteModalWindow");
            var vote = root.AddComponent<GoogleVote>();

            Transform first = Frame(root, "FirstFrame", out vote.animator1);
            vote.firstFrameHeader = Build.Text("HeaderText", first);
            vote.yesButtonText = Build.Button("YesButton", first, vote.OpenSecondFrame, "").GetComponentInChildren<Text>();
            Button no = Build.Button("NoButton", first, null, "");
            no.onClick.AddListener(Build.Call(no.gameObject, vote, nameof(GoogleVote.CloseWindow), 1));
            vote.noButtonText = no.GetComponentInChildren<Text>();

            Transform second = Frame(root, "SecondFrame", out vote.animator2);
            vote.secondFrameHeader = Build.Text("HeaderText", second);
            var stars = new List<GameObject>();
            for (int i = 0; i < 5; i++)
            {
                Button star = Build.Button("Star" + (i + 1), second);
                star.onClick.AddListener(Build.Call(star.gameObject, vote, nameof(GoogleVote.Selection), i));
                stars.Add(star.gameObject);
            }

            Transform third = Frame(root, "ThirdFrame", out vote.animator3);
            vote.thirdFrameHeader = Build.Text("HeaderText", third);
            Text review = Build.Text("ReviewField", third);
            InputField field = review.gameObject.AddComponent<InputField>();
            field.textComponent = review;
            vote.sendButtonText = Build.Button("SendButton", third, vote.SendFeedback, "").GetComponentInChildren<Text>();
            second.gameObject.SetActive(false);
            third.gameObject.SetActive(false);

            SetField(vote, "FirstFrame", first.gameObject);
            SetField(vote, "SecondFrame", second.gameObject);
            SetField(vote, "ThirdFrame", third.gameObject);
            SetField(vote, "IF", field);
            SetField(vote, "stars", stars);
            SetField(vote, "ColorStar", Build.Sprite("ColorStar"));
            SetField(vote, "nonColorStar", Build.Sprite("NonColorStar"));
            return root;
        }

        /// <summary>A frame of the rate window with the window animator ("Modal Popup", "Modal Close").</summary>
        static Transform Frame(GameObject root, string name, out Animator animator)
        {
            Image frame = Build.Image(name, root.transform);
            animator = Build.ModalAnimator(frame.gameObject);
            return frame.transform;
        }

        /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
        static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
