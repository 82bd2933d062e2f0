using UnityEngine;
using UnityEngine.UI;
using static Player.GameLevelScene;

namespace Player
{
    /// <summary>
    /// The windows of a level's end: the win window (its stars, medal and rating table with the flip-letter
    /// rows), the lose window, the first win's roulette, the rate window and the level's facts.
    /// </summary>
    public static class LevelEndPrefabs
    {
        const string Modals = "Prefabs/UI/Modals/";

        /// <summary>Letter cells of a rating row's name: the longest name the server keeps.</summary>
        const int NameLetters = 22;

        public static void Register()
        {
            Resources.RegisterPrefab(Modals + "WinModalWindow", WinWindow);
            Resources.RegisterPrefab(Modals + "LoseModalWindow", LoseWindow);
            Resources.RegisterPrefab(Modals + "FirstWinBonusModalWindow", FirstWinBonusWindow);
            Resources.RegisterPrefab(Modals + "GoogleVoteModalWindow", GoogleVoteWindow);
            Resources.RegisterPrefab(Modals + "DidYouKnowModalWindow", DidYouKnowWindow);
        }

        /// <summary>
        /// UIWinModalWindowController: header, steps, time, coins, three stars, the x2 button (an
        /// EventTrigger), did-you-know, the new-city panel, next and reload (each with its "open" clip),
        /// and the medal and rating-table prefabs.
        /// </summary>
        static GameObject WinWindow()
        {
            GameObject root = Build.Ui("WinModalWindow");
            var window = root.AddComponent<UIWinModalWindowController>();
            Transform modalBase = CommonPrefabs.ModalRoot(root);
            window.windowAnimator = root.GetComponent<Animator>();
            window.header = Build.Text("HeaderText", modalBase);
            window.StepsText = Build.Text("StepsText", modalBase);
            window.TimeText = Build.Text("TimeText", modalBase);
            window.LootText = Build.Text("LootText", modalBase);

            Transform stars = Build.Ui("Stars", modalBase).transform;
            window.stars = new StarController[3];
            for (int i = 0; i < 3; i++)
            {
                Image star = Build.Image("Star" + i, stars);
                Build.Animator(star.gameObject, ("star_idle", 1f), ("star", 0.5f), ("star_full", 1f));
                window.stars[i] = star.gameObject.AddComponent<StarController>();
                Build.Text("Star", star.transform, "★").gameObject.SetActive(false);
                star.gameObject.AddComponent<StarLit>();
            }

            window.X2ButtonImage = Build.Image("X2Button", modalBase);
            window.buttonTrigger = Build.ClickTrigger(window.X2ButtonImage.gameObject, window.X2Click);
            window.getX2Text = Build.Text("Text", window.X2ButtonImage.transform);
            window.buttonSkins = Build.Sprites("WinX2Button", 2);
            // "InfoButton" and the images of its "Did_You Know_button_Prefab", which the tutorial lights.
            Button info = Build.Button("InfoButton", modalBase, window.DidYouKnowButtonClick, "");
            window.didYouKnowText = info.GetComponentInChildren<Text>();
            Transform didYouKnow = Build.Ui("Did_You Know_button_Prefab", info.transform).transform;
            Build.Image("Did_you_know_button_side", didYouKnow);
            Build.Image("Did_you_know_button_top", didYouKnow);
            window.newCityPanel = Build.Ui("NewCityPanel", modalBase);
            window.newCityOpenText = Build.Text("Text", window.newCityPanel.transform);

            // Next sits on the window's root, with the "icon" the tutorial points at.
            window.nextButton = Build.Button("NextButton", root.transform, window.CloseButtonClick);
            Build.Image("icon", window.nextButton.transform);
            window.nextButtonAnimator = Build.Animator(window.nextButton.gameObject, ("open", 0.3f));
            window.reloadButton = Build.Button("ReloadButton", modalBase, window.ReloadButtonClick);
            window.reloadButtonAnimator = Build.Animator(window.reloadButton.gameObject, ("open", 0.3f));

            window.medalPrefab = Engine.CreatePrefab(Medal);
            window.ratingTablePrefab = Engine.CreatePrefab(RatingTable);
            return root;
        }

        /// <summary>MedalScript: the medal image, its three sprites and the stamp animations.</summary>
        static GameObject Medal()
        {
            Image image = Build.Image("Medal", null);
            var medal = image.gameObject.AddComponent<MedalScript>();
            medal.medalImage = image;
            medal.medalSprites = Build.Sprites("Medal", 3);
            medal.animator = Build.Animator(image.gameObject, ("Top_Medal_Ready", 0.3f), ("Top_Medal_Stamp", 0.5f), ("Top_Medal_Idle", 1f));
            return image.gameObject;
        }

        /// <summary>RatingTableScript: the window animator, the rows' container "Elements" and the row prefab.</summary>
        static GameObject RatingTable()
        {
            GameObject root = Build.Ui("RatingTable");
            var table = root.AddComponent<RatingTableScript>();
            table.animator = Build.ModalAnimator(root);
            table.elementsContainer = Build.Ui("Elements", root.transform).transform;
            root.AddComponent<ModalWindowBlocker>();
            table.ratingModalElementPrefab = Engine.CreatePrefab(RatingRow);
            return root;
        }

        /// <summary>
        /// A rating row (RatingModalElementScript): its background, the place "Num" (with Outline8), the
        /// arrow, and the name "Name" as flip letters (AirportTextController over AirportText cells).
        /// </summary>
        static GameObject RatingRow()
        {
            Image background = Build.Image("RatingRow", null);
            var row = background.gameObject.AddComponent<RatingModalElementScript>();
            row.background = background;
            row.backgroundSprites = Build.Sprites("RatingRow", 3);
            row.numText = Build.Text("Num", background.transform);
            row.numText.gameObject.AddComponent<Outline8>();
            row.arrowIcon = (RectTransform)Build.Image("Arrow", background.transform).transform;
            row.airportTextController = Build.Ui<AirportTextController>("Name", background.transform);
            for (int i = 0; i < NameLetters; i++)
            {
                Letter(row.airportTextController.transform, i);
            }
            return background.gameObject;
        }

        /// <summary>One flip letter: "Content" (the part that turns) with the letter "Text", and the two flap texts.</summary>
        static void Letter(Transform name, int index)
        {
            GameObject letter = Build.Ui("Letter" + index, name);
            var flip = letter.AddComponent<AirportText>();
            GameObject content = Build.Ui("Content", letter.transform);
            SetField(flip, "content", content);
            SetField(flip, "text", Build.Text("Text", content.transform, "0"));
            SetField(flip, "transparentText", new[] { Build.Text("Upper", letter.transform), Build.Text("Lower", letter.transform), null, null });
        }

        /// <summary>
        /// LoseModalScript: header, the continue offer (steps gained, gem price) and its button, time and
        /// steps, and "try again?" with Yes (EventTrigger; its Button is the one the window reveals) and No.
        /// </summary>
        static GameObject LoseWindow()
        {
            GameObject root = Build.Ui("LoseModalWindow");
            var window = root.AddComponent<LoseModalScript>();
            Transform modalBase = CommonPrefabs.ModalRoot(root);
            window.animator = root.GetComponent<Animator>();
            window.header = Build.Text("HeaderText", modalBase);
            window.timeTextBox = Build.Text("TimeText", modalBase);
            window.stepsTextBox = Build.Text("StepsText", modalBase);
            window.continueText1 = Build.Text("ContinueText1", modalBase);
            window.stepsCostTextBox = Build.Text("StepsCostText", modalBase);
            window.continueText2 = Build.Text("ContinueText2", modalBase);
            window.gemTextBox = Build.Text("GemText", modalBase);
            // The offer's Continue stays shown (the tutorial's lose story points at its "Image"); the
            // window's next button is its own, hidden during the tutorial.
            Transform continuePanel = Build.Ui("ContinuePanel", Build.Ui("BackgroundPanel", root.transform).transform).transform;
            Button continueButton = Build.Button("ContinueButton", continuePanel, window.ContinueClick, "");
            window.continueButtonText = continueButton.GetComponentInChildren<Text>();
            Build.Image("Image", continueButton.transform);
            window.nextButton = Build.Button("NextButton", modalBase);
            window.nextButtonAnimator = Build.Animator(window.nextButton.gameObject, ("open", 0.3f));

            window.tryAgainText = Build.Text("TryAgainText", modalBase);
            window.buttonsSprites = Build.Sprites("LoseYesNo", 3);
            window.reloadButton = Build.Button("YesButton", modalBase, null, "");
            window.YesButton = window.reloadButton.GetComponent<Image>();
            window.YesText = window.reloadButton.GetComponentInChildren<Text>();
            window.YesButtonTrig = Build.ClickTrigger(window.YesButton.gameObject, window.YesClick);
            window.NoButton = Build.Image("NoButton", modalBase);
            window.NoText = Build.Text("Text", window.NoButton.transform);
            window.NoButtonTrig = Build.ClickTrigger(window.NoButton.gameObject, window.NoClick);
            return root;
        }

        /// <summary>
        /// FirstWinBonusModalWindow: header, text, the seven roulette slots (FirstBonusItemScript: an idle
        /// and a lit background, "ItemImageContainer/ItemImage") and the catch/claim button.
        /// </summary>
        static GameObject FirstWinBonusWindow()
        {
            GameObject root = Build.Ui("FirstWinBonusModalWindow");
            var window = root.AddComponent<FirstWinBonusModalWindow>();
            Transform modalBase = CommonPrefabs.ModalRoot(root);
            window.animator = root.GetComponent<Animator>();
            window.header = Build.Text("HeaderText", modalBase);
            window.mainText = Build.Text("MainText", modalBase);
            window.itemContainer = Build.Ui("Items", modalBase).transform;
            window.itemContainers = new System.Collections.Generic.List<FirstBonusItemScript>();
            for (int i = 0; i < 7; i++)
            {
                var slot = Build.Ui<FirstBonusItemScript>("Item" + i, window.itemContainer);
                slot.backgrounds = new System.Collections.Generic.List<GameObject>
                {
                    Build.Image("Idle", slot.transform).gameObject, Build.Image("Lit", slot.transform).gameObject
                };
                slot.backgrounds[1].SetActive(false);
                Build.Image("ItemImage", Build.Ui("ItemImageContainer", slot.transform).transform);
                window.itemContainers.Add(slot);
            }
            window.claimText = Build.Button("CatchButton", modalBase, window.CatchButtonClick, "").GetComponentInChildren<Text>();
            return root;
        }

        /// <summary>
        /// GoogleVote's three frames (each with its animator): "rate us?" yes/no, the five stars, and the
        /// review field with its send button.
        /// </summary>
        static GameObject GoogleVoteWindow()
        {
            GameObject root = Build.Ui("GoogleVoteModalWindow");
            var vote = root.AddComponent<GoogleVote>();
            Build.Image("Background", root.transform);

            GameObject first = Build.Ui("FirstFrame", root.transform);
            vote.animator1 = Build.ModalAnimator(first);
            vote.firstFrameHeader = Build.Text("HeaderText", first.transform);
            vote.yesButtonText = Build.Button("YesButton", first.transform, vote.OpenSecondFrame, "").GetComponentInChildren<Text>();
            Button no = Build.Button("NoButton", first.transform, null, "");
            no.onClick.AddListener(Build.Call(no.gameObject, vote, nameof(GoogleVote.CloseWindow), 1));
            vote.noButtonText = no.GetComponentInChildren<Text>();

            GameObject second = Build.Ui("SecondFrame", root.transform);
            vote.animator2 = Build.ModalAnimator(second);
            vote.secondFrameHeader = Build.Text("HeaderText", second.transform);
            var stars = new System.Collections.Generic.List<GameObject>();
            for (int i = 0; i < 5; i++)
            {
                Button star = Build.Button("Star" + i, second.transform);
                star.onClick.AddListener(Build.Call(star.gameObject, vote, nameof(GoogleVote.Selection), i));
                stars.Add(star.gameObject);
            }
            second.SetActive(false);

            GameObject third = Build.Ui("ThirdFrame", root.transform);
            vote.animator3 = Build.ModalAnimator(third);
            vote.thirdFrameHeader = Build.Text("HeaderText", third.transform);
            Text field = Build.Text("ReviewField", third.transform);
            vote.sendButtonText = Build.Button("SendButton", third.transform, vote.SendFeedback, "").GetComponentInChildren<Text>();
            third.SetActive(false);

            SetField(vote, "FirstFrame", first);
            SetField(vote, "SecondFrame", second);
            SetField(vote, "ThirdFrame", third);
            InputField review = field.gameObject.AddComponent<InputField>();
            review.textComponent = field;
            SetField(vote, "IF", review);
            SetField(vote, "stars", stars);
            SetField(vote, "ColorStar", Build.Sprite("RateStarColor"));
            SetField(vote, "nonColorStar", Build.Sprite("RateStar"));
            return root;
        }

        /// <summary>
        /// DidYouKnowModal: the level's name, description and fact, the left and right arrows (each a
        /// Button with the EventTrigger that pages, and two arrow images) and the close button.
        /// </summary>
        static GameObject DidYouKnowWindow()
        {
            GameObject root = Build.Ui("DidYouKnowModalWindow");
            var window = root.AddComponent<DidYouKnowModal>();
            Transform modalBase = CommonPrefabs.ModalRoot(root);
            window.animator = root.GetComponent<Animator>();
            window.nameText = Build.Text("NameText", modalBase);
            window.descriptionText = Build.Text("DescriptionText", modalBase);
            window.factText = Build.Text("FactText", modalBase);
            window.RightButton = Build.Button("RightButton", modalBase);
            Build.ClickTrigger(window.RightButton.gameObject, window.RightButtonClick);
            window.LeftButton = Build.Button("LeftButton", modalBase);
            Build.ClickTrigger(window.LeftButton.gameObject, window.LeftButtonClick);
            window.arrowImages = new[]
            {
                Build.Image("Up", window.RightButton.transform), Build.Image("Down", window.RightButton.transform),
                Build.Image("Up", window.LeftButton.transform), Build.Image("Down", window.LeftButton.transform)
            };
            window.arrowSprites = Build.Sprites("FactArrow", 4);
            Build.Button("CloseButton", modalBase, window.CloseButtonClick);
            return root;
        }

        /// <summary>Stands in for what a star's animation shows: its "Star" is seen once the star has played.</summary>
        class StarLit : MonoBehaviour
        {
            void Update()
            {
                AnimatorStateInfo state = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
                transform.Find("Star").gameObject.SetActive(state.IsName("star") || state.IsName("star_full"));
            }
        }
    }
}
