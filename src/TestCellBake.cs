/*
 * On click, rebuilds the cell by unbaking and then baking its CellOptions again.
 */
using UnityEngine;

[RequireComponent(typeof(CellOptions))]
public class TestCellBake : MonoBehaviour
{
    private void OnMouseDown()
    {
        gameObject.GetComponent<CellOptions>().Unbake();
        gameObject.GetComponent<CellOptions>().Bake();
    }
}
