using System;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The Album's prefabs: the carousel item and its dot (prefab fields of ImageManagerScript), and the
    /// modal windows the Album opens on load (the profile window of the tutorial, the share window
    /// after a top result).
    /// </summary>
    public static class AlbumPrefabs
    {
        public static void Register()
        {
            Resources.RegisterPrefab("Prefabs/UI/Modals/ProfileModalWindow", ProfileModalWindow);
            Resources.RegisterPrefab("Prefabs/UI/Modals/ShareModalWindow", ShareModalWindow);
        }

        /// <summary>
        /// One carousel item: its own Canvas (hidden far from the centre) and, under child 0 "Frame",
        /// the preview "Image" at child 1 (the tutorial masks it), the kind badge inside "Badges" (whose
        /// Animator the tutorial plays "idle_alter" on), the complexity badge and the best player.
        /// </summary>
        public static GameObject ImageContainer()
        {
            GameObject root = Build.Ui("ImageContainer");
            var item = root.AddComponent<ImageContainerScript>();
            item.canvas = root.AddComponent<Canvas>();

            Transform frame = Build.Ui("Frame", root.transform).transform;
            Build.Image("Back", frame);
            item.imageSourceContainer = Build.Image("Image", frame);
            GameObject badges = Build.Ui("Badges", frame);
            Build.Animator(badges, ("idle", 1f), ("idle_alter", 1f));
            item.levelTypeImage = Build.Image("LevelType", badges.transform);
            item.complexityTypeImage = Build.Image("Complexity", frame);
            // Blank badges named after what they show (EASY.., ROTATE..), in the enums' order.
            item.complexitySprites = Array.ConvertAll(Enum.GetNames<LevelComplexity>(), n => Build.Sprite("Album/Complexity/" + n));
            item.levelTypeSprites = Array.ConvertAll(Enum.GetNames<LevelType>(), n => Build.Sprite("Album/LevelType/" + n));

            var topUser = Build.Ui<AlbumTopUserAvatar>("TopUser", frame);
            topUser.avatarImage = Build.Image("Avatar", topUser.transform);
            topUser.header = Build.Text("Header", topUser.transform);
            topUser.userNameText = Build.Text("UserName", topUser.transform);
            item.topUser = topUser;
            return root;
        }

        /// <summary>A dot under the carousel: a world sprite with a collider, so a tap selects its level.</summary>
        public static GameObject IndicatorPoint()
        {
            GameObject dot = Build.Go("IndicatorPoint");
            dot.AddComponent<SpriteRenderer>();
            dot.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
            dot.AddComponent<IndicatorPointScript>();
            return dot;
        }

        /// <summary>
        /// The profile window: "ModalWindow" holds the avatar, the avatar button ("AvatarEditButton" with
        /// "Image (1)"), the name box "NameEdit" whose "NameField" is the Text with the InputField, the
        /// button tagged "changename", and the close button. The tutorial finds these by path.
        /// </summary>
        static GameObject ProfileModalWindow()
        {
            GameObject root = Build.Ui("ProfileModalWindow");
            root.AddComponent<ModalWindowBlocker>();
            var profile = root.AddComponent<ProfileModalWindowScript>();
            var social = root.AddComponent<SocialController>();
            profile.animator = Build.ModalAnimator(root);

            Transform window = Build.Image("ModalWindow", root.transform).transform;
            profile.avatarImage = Build.Image("Avatar", window);
            social.AvatarFrame = profile.avatarImage.gameObject;
            Button avatarEdit = Build.Button("AvatarEditButton", window, profile.AvatarEditButtonClick);
            Build.Image("Image (1)", avatarEdit.transform);

            profile.nameText = Build.Text("NameText", window);
            Transform nameEdit = Build.Image("NameEdit", window).transform;
            Text nameField = Build.Text("NameField", nameEdit);
            InputField input = nameField.gameObject.AddComponent<InputField>();
            input.textComponent = nameField;
            // When the edit ends the typed name is cleaned of the characters a nickname may not hold, then taken
            // (3 to 22 characters) or the old one shown again.
            var validate = (PersistentCall)Build.Call(nameField.gameObject, profile, nameof(ProfileModalWindowScript.ValidateNickName)).Target;
            input.onEndEdit.AddListener(validate.Invoke);
            var change = (PersistentCall)Build.Call(nameField.gameObject, social, nameof(SocialController.ChangeNickName)).Target;
            input.onEndEdit.AddListener(change.Invoke);
            profile.userNameField = nameField;
            social.InputFieldTextBox = nameField.gameObject;

            Button changeName = Build.Button("ChangeNameButton", window, social.OpenInputField);
            changeName.gameObject.tag = "changename";
            social.ButtonChangeNickname = changeName.gameObject;

            GameObject facebook = Build.Ui("FacebookButton", window);
            profile.facebookText = Build.Text("Text", facebook.transform);
            social.FaceBookGameObject = facebook;

            Button close = Build.Button("CloseButton", window, profile.CloseButtonClick);
            profile.closeText = Build.Text("Text", close.transform);
            return root;
        }

        /// <summary>The share window: header, text, medals, the gem prize, share buttons and close.</summary>
        static GameObject ShareModalWindow()
        {
            GameObject root = Build.Ui("ShareModalWindow");
            root.AddComponent<ModalWindowBlocker>();
            var share = root.AddComponent<ShareModal>();
            share.animator = Build.ModalAnimator(root);

            Transform window = Build.Image("ModalWindow", root.transform).transform;
            share.header = Build.Text("Header", window);
            share.mainText = Build.Text("MainText", window);
            share.medal1 = Build.Image("Medal1", window);
            share.medal2 = Build.Image("Medal2", window);
            share.medal3 = Build.Image("Medal3", window);
            share.gemText = Build.Text("GemText", window);
            Button shareButton = Build.Button("ShareButton", window, share.ShareClick);
            share.buttonText = Build.Text("Text", shareButton.transform);
            Build.Button("FacebookButton", window, share.FacebookShareClick);
            Build.Button("CloseButton", window, share.CloseWindow);
            return root;
        }
    }
}
