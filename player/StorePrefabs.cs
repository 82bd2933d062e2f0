using UnityEngine;

namespace Player
{
    /// <summary>The store window that the upper panel's + buttons open on a page (life, coins or gems).</summary>
    public static class StorePrefabs
    {
        public static void Register()
        {
            Resources.RegisterPrefab("Prefabs/UI/Modals/StoreModalWindow", StoreModalWindow);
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
    }
}
