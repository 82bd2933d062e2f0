using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The "Prototype" scene, outside the game's scene list (start it with GAME_SCENE=Prototype): the cube
    /// mode's 7x4 grid (CubeMode cuts its 1024x512 picture, a blank placeholder), a cell with TestCellBake,
    /// and the two windows that no code opens, UIModalWindow (given one example call of its Initialization) and
    /// InfoModalScript, with the "ModalWindowsManager" that UIModalWindow finds.
    /// </summary>
    public static class PrototypeScene
    {
        public static void Register()
        {
            SceneManager.RegisterScene("Prototype", BuildScene);
        }

        static void BuildScene()
        {
            Common.Camera().orthographicSize = 8f;
            (_, Canvas modal) = Common.Canvases();
            Build.Go("ModalWindowsManager").AddComponent<ModalWindowsManager>();

            GameObject cube = Build.Go("CubeMode");
            cube.transform.position = new Vector3(0f, 1.5f, 0f);
            var mode = cube.AddComponent<CubeMode>();
            GameLevelScene.SetField(mode, "sourceTex", new Texture2D(1024, 512) { name = "Images/CubeMode" });
            GameLevelScene.SetField(mode, "layerMask", new LayerMask[] { GameLevelScene.AllLayers });

            GameObject cell = Object.Instantiate(Resources.Load("Prefabs/Gameplay/CellSprite") as GameObject);
            cell.name = "TestCell";
            cell.transform.position = new Vector3(0f, -6f, 0f);
            cell.transform.localScale = new Vector3(2.7f, 2.7f, 0.1f);
            cell.GetComponent<CellOptions>().StatusOriginPosition = cell.transform.position;
            cell.AddComponent<TestCellBake>();

            // The generic dialog: "HeaderText", the back button first among its buttons and the prefab of the
            // generated ones (a Button with a "Text" label); then the call that other code would make: a header
            // and two actions, the first one closing the dialog.
            var dialog = Build.Ui<UIModalWindow>("UIModalWindow", modal.transform);
            Build.Text("HeaderText", dialog.transform);
            Build.Button("BackButton", dialog.transform);
            dialog.modalButtonPref = Engine.CreatePrefab(() => Build.Button("ModalButton", null, null, "").gameObject);
            dialog.Initialization(new List<UnityAction> { () => Debug.Log("[Prototype] OK clicked"), () => Debug.Log("[Prototype] More clicked") },
                dialog.CloseWindow, "Prototype dialog", new List<string> { "OK", "More" }, new List<bool> { true, false });

            // The facts panel: its texts, the arrows and the close button (the inspector's handlers).
            var facts = Build.Ui<InfoModalScript>("InfoModalWindow", modal.transform);
            facts.nameText = Build.Text("NameText", facts.transform);
            facts.descriptionText = Build.Text("DescriptionText", facts.transform);
            facts.factText = Build.Text("FactText", facts.transform);
            Build.Button("LeftButton", facts.transform, facts.LeftButtonClick);
            Build.Button("RightButton", facts.transform, facts.RightButtonClick);
            Build.Button("CloseButton", facts.transform, facts.CloseWindow);
        }
    }
}
