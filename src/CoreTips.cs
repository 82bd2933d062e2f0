/*
 * Shows a hint on the puzzle board: after 12 seconds without a left click, or when the
 * onActivationTips event fires, ActivationTips picks a tile according to the current level type,
 * counts the hint and gives the tile a shine material. Update moves the shader's _ShineLocation
 * while a tile is highlighted. Any click restarts the 12-second countdown and removes the
 * highlight. The effect, material and value fields are shared by the picking methods, Update and
 * the removal code, so only one tile shines at a time. IEDestroyShaderEffect takes the highlight
 * off after 5 seconds unless a newer hint has replaced it, and Start must run before any hint
 * because the picking methods read CG and MIC.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoreTips : MonoBehaviour
{
    /// <summary>
    /// Number of hints triggered so far. It is incremented before a tile is chosen, so a call that
    /// finds no tile still counts, and IEDestroyShaderEffect compares it to tell its own hint from
    /// a later one.
    /// </summary>
    [SerializeField]
    private int tips = 0;
												
    private CellGeneration CG;
    private TrainingController TC;
    private MouseInputController MIC;
    /// <summary>
    /// Handle of the running idle countdown, kept so TapTimerStart can stop it before starting
    /// another and only one countdown runs.
    /// </summary>
    private IEnumerator timerCoroutine;

    /// <summary>
    /// Object that now carries the shine material: a tile, or in classic levels a tile's
    /// grandchild. It is null when no hint is shown, which also stops the animation in Update.
    /// </summary>
    [SerializeField] private GameObject effect;
    /// <summary>
    /// What the renderer's material property returns after matEffect is assigned, so SetFloat
    /// affects only this tile and DestroyShaderEffect can destroy that instance.
    /// </summary>
    Material material;
    Material defaultMaterial;
    public Material matEffect;
    [Space]
    [SerializeField] float value = 0;
			
    public int GetTipsValue
    {
        get
        {
            return tips;
        }
    }
			
    void Awake()
    {
        EventManager.onActivationTips.Subscribe(ActivationTips);
    }
			
    void OnDestroy()
    {
        EventManager.onActivationTips.UnSubscribe(ActivationTips);
    }

    // Start is called before the first frame update
    void Start()
    {
        CG = FindObjectOfType<CellGeneration>();
        TC = FindObjectOfType<TrainingController>();
        MIC = FindObjectOfType<MouseInputController>();
    }

    void Update()
    {
        // A click counts as player activity: the idle countdown starts over from 12 seconds and
        // any visible hint is removed.
        if (Input.GetMouseButtonDown(0))
        {
            TapTimerStart();
            DestroyShaderEffect();
        }

        // The shine sweeps at 1 unit per second from -0.5 up to 2 and then jumps back, so one pass
        // takes 2.5 seconds; for example, value 1.98 plus a 0.03-second frame gives 2.01, which
        // resets to -0.5.
        if (effect != null)
        {
            value += 1 * Time.deltaTime;
            material.SetFloat("_ShineLocation", value);

            if (value >= 2)
            {
                value = -0.5f;
            }
        }
    }

    #region TAP MODE

    /// <summary>
    /// Stops any earlier countdown before starting the new one, so repeated clicks postpone the
    /// hint instead of stacking timers.
    /// </summary>
    public void TapTimerStart()
    {
        if (timerCoroutine != null)
        {
            StopCoroutine(timerCoroutine);
        }

        timerCoroutine = IETimerTap(12);
        StartCoroutine(timerCoroutine);
    }

    /// <summary>
    /// Waits ping seconds, shows a hint, then starts the next countdown, so an idle player keeps
    /// getting hints.
    /// </summary>
    private IEnumerator IETimerTap(float ping)
    {
        yield return new WaitForSeconds(ping);

        Use();
        TapTimerStart();
    }
			
    #endregion

    public void Use()
    {
        ActivationTips();
    }

    public void InitializeAdvertisement()
    {
    }

    private void ActivationTips()
    {
        // No hint is shown when the board has no cells or the game is already won or lost.
        if (CG.cellPack.Count == 0 || MIC.isWin || MIC.isDefeat)
        {
            return;
        }

        // Hints are also held back while tutorial mode is on and the TrainingController on the
        // object named TrainingCanvas is active.
        if (GameManagersScript.EnableTutorial && GameObject.Find("TrainingCanvas").GetComponent<TrainingController>().isActive)
        {
            return;
        }

        // The count rises before the level-type dispatch, so it also rises for level types with no
        // case below and for calls that find no tile.
        AddCount();

        // Clears the previous highlight first, so its material instance is destroyed before effect
        // is overwritten.
        if (effect != null)
        {
            DestroyShaderEffect();
        }

        switch (ServerInteractionScript.CurrentLevel.Type)
        {
            case LevelType.ROTATE:
                Tips_Rotate();
                break;
            case LevelType.SWITCH:
                Tips_Swype();
                break;
            case LevelType.SLIDE:
                Tips_Slide();
                break;
            case LevelType.CLASSIC:
                Tips_Classic();
                break;
            case LevelType.CLASSIC_WITHOUT_ROTATE:
                Tips_Classic_Without_Rotate();
                break;
        }
    }
			
    private void AddCount()
    {
        tips++;
    }

    private void Tips_Rotate()
    {
        try
        {
            GameObject randomCell = null;
            List<GameObject> cellList = new List<GameObject>();

            // The candidates are all cells whose CellOptions.GetStatus() is false, and one of them
            // is picked at random.
            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                if (!CG.cellPack[i].GetComponent<CellOptions>().GetStatus())
                {
                    cellList.Add(CG.cellPack[i]);
                }
            }

            if (cellList.Count > 0)
            {
                randomCell = cellList[Random.Range(0, cellList.Count)];
            }

            // With no candidate, randomCell stays null, this line throws, and the catch below only
            // logs, so no hint appears.
            if (randomCell.GetComponent<CellOptions>() == null)
            {
                return;
            }

            effect = randomCell;
            // Assigning matEffect and reading material back gives this tile its own instance,
            // which the shine animation and DestroyShaderEffect then act on.
            effect.GetComponent<SpriteRenderer>().material = matEffect;

            material = effect.GetComponent<SpriteRenderer>().material;
            value = -0.5f;
            material.SetFloat("_ShineLocation", value);

            // Starts the 5-second removal; value -0.5 puts the shine at the start of its sweep.
            StartCoroutine(IEDestroyShaderEffect());
            SoundManagerScript.CreateSound(SoundEffect.star2);
        }
        catch
        {
            Debug.Log("Error!");
        }
    }

    private void Tips_Swype()
    {
        // Same choice as Tips_Rotate: a random cell anywhere on the board whose GetStatus() is
        // false.
        try
        {
            GameObject randomCell = null;
            List<GameObject> cellList = new List<GameObject>();

            for (int i = 0; i < CG.cellPack.Count; i++)
            {
                if (!CG.cellPack[i].GetComponent<CellOptions>().GetStatus())
                {
                    cellList.Add(CG.cellPack[i]);
                }
            }

            if (cellList.Count > 0)
            {
                randomCell = cellList[Random.Range(0, cellList.Count)];
            }

            if (randomCell.GetComponent<CellOptions>() == null)
            {
                return;
            }

            effect = randomCell;
            effect.GetComponent<SpriteRenderer>().material = matEffect;

            material = effect.GetComponent<SpriteRenderer>().material;
            value = -0.5f;
            material.SetFloat("_ShineLocation", value);

            StartCoroutine(IEDestroyShaderEffect());
            SoundManagerScript.CreateSound(SoundEffect.star2);
        }
        catch
        {
            Debug.Log("Error!");
        }
    }
			
    private void Tips_Slide()
    {
        try
        {
            GameObject randomCell = null;
            List<GameObject> cellList = new List<GameObject>();
            Collider[] hitColliders;

            // Probes the four cells next to CG.blackObject, one globalCellSizeY step up, down,
            // right and left (the same step is used for x), with radius 0.5 on CG.layerMask[0];
            // for example, with blackObject at the origin and a step of 2.7, the probes sit at
            // (0,2.7), (0,-2.7), (2.7,0) and (-2.7,0).
            hitColliders = Physics.OverlapSphere(CG.blackObject.transform.position + new Vector3(0, CG.globalCellSizeY, 0), 0.5f, CG.layerMask[0].value);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].GetComponent<CellOptions>() != null && !hitColliders[i].GetComponent<CellOptions>().GetStatus())
                {
                    cellList.Add(hitColliders[i].gameObject);
                    // Only the first matching collider per side is kept, so the list holds at most
                    // four cells.
                    break;
                }
            }

            hitColliders = Physics.OverlapSphere(CG.blackObject.transform.position + new Vector3(0, -CG.globalCellSizeY, 0), 0.5f, CG.layerMask[0].value);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].GetComponent<CellOptions>() != null && !hitColliders[i].GetComponent<CellOptions>().GetStatus())
                {
                    cellList.Add(hitColliders[i].gameObject);
                    break;
                }
            }

            hitColliders = Physics.OverlapSphere(CG.blackObject.transform.position + new Vector3(CG.globalCellSizeY, 0, 0), 0.5f, CG.layerMask[0].value);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].GetComponent<CellOptions>() != null && !hitColliders[i].GetComponent<CellOptions>().GetStatus())
                {
                    cellList.Add(hitColliders[i].gameObject);
                    break;
                }
            }

            hitColliders = Physics.OverlapSphere(CG.blackObject.transform.position + new Vector3(-CG.globalCellSizeY, 0, 0), 0.5f, CG.layerMask[0].value);
            for (int i = 0; i < hitColliders.Length; i++)
            {
                if (hitColliders[i].GetComponent<CellOptions>() != null && !hitColliders[i].GetComponent<CellOptions>().GetStatus())
                {
                    cellList.Add(hitColliders[i].gameObject);
                    break;
                }
            }

            if (cellList.Count > 0)
            {
                // One of up to four neighbours is picked at random; if there are none, the same
                // throw-and-log path as in Tips_Rotate follows.
                randomCell = cellList[Random.Range(0, cellList.Count)];
            }

            if (randomCell.GetComponent<CellOptions>() == null)
            {
                return;
            }

            effect = randomCell;
            effect.GetComponent<SpriteRenderer>().material = matEffect;

            material = effect.GetComponent<SpriteRenderer>().material;
            value = -0.5f;
            material.SetFloat("_ShineLocation", value);

            StartCoroutine(IEDestroyShaderEffect());
            SoundManagerScript.CreateSound(SoundEffect.star2);
        }
        catch
        {
            Debug.Log("Error!");
        }
    }

    private void Tips_Classic()
    {
        GameObject randomCell = null;
        // Because lowestZ starts at 0, only cells with a negative z qualify, and the one with the
        // smallest z wins; for example, z values -0.1, -0.3 and 0.2 select the -0.3 cell. Cells in
        // CG.CellPanelList and inactive cells are skipped.
        float lowestZ = 0;

        for (int i = 0; i < CG.cellPack.Count; i++)
        {
            if (!CG.cellPack[i].GetComponent<CellOptions>().GetStatus() && !CG.CellPanelList.Contains(CG.cellPack[i]) && CG.cellPack[i].gameObject.activeSelf)
            {
                if (CG.cellPack[i].transform.position.z < lowestZ)
                {
                    lowestZ = CG.cellPack[i].transform.position.z;
                    randomCell = CG.cellPack[i];
                }
            }
        }

        if (randomCell == null || randomCell.GetComponent<CellOptions>() == null)
        {
            return;
        }

        // No hint is shown while MIC.pTarget is set, although the count has already risen.
        if (MIC.pTarget != null)
        {
            return;
        }

        SpriteRenderer spriteRender = randomCell.GetComponent<SpriteRenderer>();
        // Takes the shared MIC.lastSortingOrder and then increments it, so this tile draws above
        // tiles that received earlier values.
        spriteRender.sortingOrder = MIC.lastSortingOrder++;

        // The shine goes on the first child of the tile's first child, not on the tile itself.
        effect = randomCell.transform.GetChild(0).transform.GetChild(0).gameObject;
        effect.GetComponent<SpriteRenderer>().material = matEffect;

        material = effect.GetComponent<SpriteRenderer>().material;
        value = -0.5f;
        material.SetFloat("_ShineLocation", value);

        StartCoroutine(IEDestroyShaderEffect());
        SoundManagerScript.CreateSound(SoundEffect.star2);
    }

    /// <summary>
    /// Same tile choice and highlight as Tips_Classic.
    /// </summary>
    private void Tips_Classic_Without_Rotate()
    {
        GameObject randomCell = null;
        float lowestZ = 0;

        for (int i = 0; i < CG.cellPack.Count; i++)
        {
            if (!CG.cellPack[i].GetComponent<CellOptions>().GetStatus() && !CG.CellPanelList.Contains(CG.cellPack[i]) && CG.cellPack[i].gameObject.activeSelf)
            {
                if (CG.cellPack[i].transform.position.z < lowestZ)
                {
                    lowestZ = CG.cellPack[i].transform.position.z;
                    randomCell = CG.cellPack[i];
                }
            }
        }

        if (randomCell == null || randomCell.GetComponent<CellOptions>() == null)
        {
            return;
        }

        if (MIC.pTarget != null)
        {
            return;
        }

        SpriteRenderer spriteRender = randomCell.GetComponent<SpriteRenderer>();
        spriteRender.sortingOrder = MIC.lastSortingOrder++;

        effect = randomCell.transform.GetChild(0).transform.GetChild(0).gameObject;
        effect.GetComponent<SpriteRenderer>().material = matEffect;

        material = effect.GetComponent<SpriteRenderer>().material;
        value = -0.5f;
        material.SetFloat("_ShineLocation", value);

        StartCoroutine(IEDestroyShaderEffect());
        SoundManagerScript.CreateSound(SoundEffect.star2);
    }

    private IEnumerator IEDestroyShaderEffect()
    {
        // A later hint (counted in tips) has its own 5 seconds; this one then leaves it alone.
        int shown = tips;
        yield return new WaitForSeconds(5);
        if (effect != null && shown == tips)
        {
            DestroyShaderEffect();
        }
    }

    /// <summary>
    /// Removes the highlight if there is one, and always restarts the idle countdown, so a hint
    /// removed by a click, by a new hint or by the 5-second timer delays the next automatic hint by
    /// 12 seconds.
    /// </summary>
    private void DestroyShaderEffect()
    {
        if (effect != null)
        {
            // Puts the default sprite material (made once) on the tile and frees the tile's copy of
            // the shine material.
            if (defaultMaterial == null)
            {
                defaultMaterial = new Material(Shader.Find("Sprites/Default"));
            }
            effect.GetComponent<SpriteRenderer>().material = defaultMaterial;
            Destroy(material);
            // Clearing effect stops the shine animation in Update and lets the next hint take its
            // place.
            effect = null;
        }

        TapTimerStart();
    }
}
