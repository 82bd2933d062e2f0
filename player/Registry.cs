namespace Player
{
    /// <summary>Registers every scene and prefab: the loading scene first, then the common prefabs and the game's scenes.</summary>
    public static class Registry
    {
        public static void RegisterAll()
        {
            LoadingScene.Register();
            CommonPrefabs.Register();
            StorePrefabs.Register();
            WorldMapScene.Register();
            AlbumScene.Register();
            GameLevelScene.Register();
            PrototypeScene.Register();
            LevelEndPrefabs.Register();
        }
    }
}
