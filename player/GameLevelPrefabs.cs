using UnityEngine;

namespace Player
{
    /// <summary>
    /// The GameLevel's prefabs that Resources.Load asks for: the board cell and jigsaw piece, the slide
    /// cells, the grid line, the zoom hints and the win fireworks.
    /// </summary>
    public static class GameLevelPrefabs
    {
        static readonly string[] fireworks =
        {
            "Prefabs/Effects/FireWorks/FireWork", "Prefabs/Effects/FireWorks/FireWork2", "Prefabs/Effects/FireWorks/FireWork3",
            "Prefabs/Effects/FireWorks/FireWork4", "Prefabs/Effects/Fireworks_1", "Prefabs/Effects/Fireworks_3"
        };

        public static void Register()
        {
            Resources.RegisterPrefab("Prefabs/Gameplay/CellSprite", CellSprite);
            Resources.RegisterPrefab("Prefabs/Gameplay/ClassicCell", ClassicCell);
            Resources.RegisterPrefab("Prefabs/Gameplay/CellBlackBorder", () => SpriteObject("CellBlackBorder").AddComponent<BorderAnimation>().gameObject);
            Resources.RegisterPrefab("Prefabs/Gameplay/InvisibleCell", InvisibleCell);
            Resources.RegisterPrefab("Prefabs/Gameplay/BlackCellForViewImage", () => SpriteObject("BlackCellForViewImage"));
            Resources.RegisterPrefab("Prefabs/Gameplay/LinePref", LinePref);
            Resources.RegisterPrefab("Prefabs/Effects/zoomInAnimation", () => SpriteObject("zoomInAnimation"));
            Resources.RegisterPrefab("Prefabs/Effects/zoomOutAnimation", () => SpriteObject("zoomOutAnimation"));
            foreach (string path in fireworks)
            {
                string name = path.Substring(path.LastIndexOf('/') + 1);
                Resources.RegisterPrefab(path, () => Build.Go(name));
            }
        }

        /// <summary>One board cell: the tile sprite, the collider taps and neighbour queries hit, CellOptions.</summary>
        static GameObject CellSprite()
        {
            GameObject cell = SpriteObject("CellSprite");
            cell.AddComponent<BoxCollider>();
            cell.AddComponent<CellOptions>();
            return cell;
        }

        /// <summary>
        /// A jigsaw piece: child 0 "CellSprite" (the picture; the hint shines it), then "CellMask1".."CellMask4"
        /// (up, right, down, left), each a SpriteMask with its outline sprite as child 0.
        /// </summary>
        static GameObject ClassicCell()
        {
            GameObject piece = Build.Go("ClassicCell");
            Build.Go("CellSprite", piece.transform).AddComponent<SpriteRenderer>();
            for (int i = 1; i <= 4; i++)
            {
                GameObject mask = Build.Go("CellMask" + i, piece.transform);
                mask.AddComponent<SpriteMask>();
                Build.Go("Border", mask.transform).AddComponent<SpriteRenderer>();
            }
            return piece;
        }

        static GameObject InvisibleCell()
        {
            GameObject cell = Build.Go("InvisibleCell");
            cell.AddComponent<InvisibleCellOptions>();
            return cell;
        }

        /// <summary>A grid line: LineRenderer with its two points and the transparency states LineController plays.</summary>
        static GameObject LinePref()
        {
            GameObject line = Build.Go("LinePref");
            line.AddComponent<LineRenderer>();
            Build.Animator(line, ("TransparencyON", 0.3f), ("TransparencyOFF", 0.3f));
            return line;
        }

        static GameObject SpriteObject(string name)
        {
            GameObject go = Build.Go(name);
            go.AddComponent<SpriteRenderer>();
            return go;
        }
    }
}
