/*
 * On classic levels, fits this background to the cell panel: x scale from the panel's world scale,
 * y from the generator's, placed at the panel origin. Other level types hide its sprite.
 */
using UnityEngine;

public class CellPanelBackground : MonoBehaviour {
    private CellGeneration CG;
    private GameObject panel;

    public void init() {

        // Other level types return before the lookup, so CG and panel stay null for them.
        if (ServerInteractionScript.CurrentLevel.Type != LevelType.CLASSIC && ServerInteractionScript.CurrentLevel.Type != LevelType.CLASSIC_WITHOUT_ROTATE) {
            transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
            return;
        }

        CG = FindObjectOfType<CellGeneration>();
        panel = CG.CellPanel;

        transform.localScale = new Vector3(panel.transform.lossyScale.x, CG.transform.lossyScale.y, 1);
        transform.position = new Vector3(CG.CellPanelOriginPosition.x, CG.CellPanelOriginPosition.y, -0.01f);
    }
}
