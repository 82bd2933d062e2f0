/*
 * Slices the level picture into a grid of cell sprites and builds the board that the other
 * gameplay scripts play on. Awake only shows the level's complexity badge; Initialization is the
 * real entry point. It sizes the camera and board, creates one cell per grid slot row by row, and
 * then branches on puzzle mode, tutorial and level type. In puzzle mode it loads the pieces into a
 * side panel, slides the panel in and later moves panel pieces aside when one is taken or returned
 * (Fall). Coroutines here repeat by starting a new copy of themselves after a short wait, and they
 * share the cellPack, CellPanelList, pauseMove and fallCount state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// One instance owns every cell of the current level: cellPack holds all cells in row-major order
/// (index = y * sizeX + x), and CellPanelList holds the puzzle pieces still waiting in the side
/// panel.
/// </summary>
public class CellGeneration : MonoBehaviour
{
    /**
     * Класс для нарезки картинки грида на ячейки
     **/
    public int TEMPCOUNT;

    // Картинка для нарезки на ячейки
    public Texture2D sourceTex;

    // Вырезка из текстуры 
    private Rect sourceRect;

    // Размер X
    public int sizeX;

    // Размер Y
    public int sizeY;

    // Префab ячейки
    private GameObject CellResourser;

    // Префab не видимой ячейки
    private GameObject InvisibleCellResourser;

    // Массив ячеек
    public List<GameObject> cellPack;
    // Начальная точка для размещения ячеек
    private Vector3 originPos;
    // Выбор на какие слои будет производиться обращение при тапе
    public LayerMask[] layerMask;
    // Задний фон панели ячеек для пазла
    public GameObject cellPanelBackground;
    // Проверка на включение рандомного переворота ячеек
    public bool CellRandomRotation;

    // Проверка на включение рандомного передвижения пустой ячейки
    public bool CellRandomBlackPosition;

    //Количество раз которое черная ячейка будет мешать по сетке
    public int CellRandomBlackPositionSteps = 20;

    // Черная пустая ячейка
    public GameObject blackObject;

    // Включить перемешивание ячеек
    public bool NeedRandomSwype;

    // Вслкючить перемешивание вращения ячеек
    public bool NeedRandomRotationPuzzle;

    // Режим пазла
    public bool bPuzzleMode;

    // Панель на котором раскладываются ячейки для пазла
    public GameObject CellPanel;

    // Позиция куда перемещается ячейка при нажатии на кнопу поиска ячейки
    public List<Vector3> ZoomPositions;

    // Блок для расчетов куда перемещать ячейки
    public float blockX;

    // Блок для расчетов куда перемещать ячейки
    public float blockY;

    // Размер рамки ячейки в закрытом состоянии
    public float borderSizePercents = .3f;

    // Ячейки слайда, которые перемещаются при слайде
    public List<GameObject> BlackSlideBorderCells;

    // Ячейки на панели
    public List<GameObject> CellPanelList;

    // Ячейки на панели бордер
    public List<GameObject> CellPanelListBorder;

    // Позиции на которые падают ячейки при открытии панели
    private List<Vector3> CellPanelPositionsList;

    // Размер ячейки оригинал
    public float CellSizeX, CellSizeY;

    // Какое растояние будет использоваться для размещения их противоположных сторонах полотна
    public float CellShift;

    // Массив ячеек собранный для подсчета пикселей
    public List<GameObject> ColletionCellPack;

    // Переменная для расчета задержки альтернативного вращения ячеек
    private float globalPing;

    // Проверка на установку в позицию пазла
    public bool pauseMove;

    // Для пиннга на отключения звука при первом перемешивании пазла
    private int countMove;

    // Начало игры
    public bool StartGame;

    // Контроллер мыши
    private MouseInputController MC;

    // Анимация кнопки увеличить масштаб
    public GameObject zoomIn;

    // Анимация кнопки уменьшить масштаб
    public GameObject zoomOut;

    // Текстура рамки для ячейки
    public Sprite borderSprite;

    // Фоновая картинка
    public Transform backgroundImage;

    // Позиция которую будет занимать панель с ячейками
    public Vector3 CellPanelOriginPosition;

    // Количество падающих ячеек
    public int fallCount;

    // Блокировка запуска игры (начала отсидета времени)
    public bool blockGo;

    /// <summary>
    /// Set to a fixed gap for laying out panel slots, then reset near the end of Initialization to
    /// half a cell's world height plus .2; Fall uses the later value.
    /// </summary>
    public float distancebetween;

    // Блокировка для открытия панели с ячейкаим для Туториала
    public bool TutorialBlockPlayStory;

    /// <summary>
    /// Set in each complexity branch to half the first cell's world height minus .2.
    /// </summary>
    public float complexityShift;

    /// <summary>
    /// World height of the first cell, taken after setup; used as the tutorial search radius and in
    /// Fall's step size.
    /// </summary>
    public float globalCellSizeY;

    // Временная ячейка для Черной ячейки для слайдов, так как при перемещении она влияет на подсчет пикселей
    private GameObject blackTemp;

    // Определенная ячейка для подсказки в обучении
    public GameObject TutorialPuzzleTarget;

    // Двигается ли панель 
    public bool panelMoveON;

    // Спрайты сложности уровня
    [SerializeField] private  Sprite[] ComplexitySprite = new Sprite[3];
    
    
    /// <summary>
    /// Local scale of the first cell, captured once the cells have their final size.
    /// </summary>
    public Vector3 saveCellSizeForPuzzle = Vector3.zero;
    /// <summary>
    /// Reassigned per complexity in puzzle mode: 10 for EASY, 15 for MIDDLE, 20 for HARD.
    /// </summary>
    public float speedChangeSizeForPuzzle = 10f;

    /// <summary>
    /// Speed in world units per second for IEFall's MoveTowards; puzzle mode raises it to 15, 20 or
    /// 25 by complexity, otherwise it stays 10.
    /// </summary>
    private float fallspeed = 10f;
    private void Awake()
    {
        
        // Defaults to the first sprite and "EASY", so a complexity matching none of the three
        // cases still shows the EASY badge.
        Sprite complexity = ComplexitySprite[0];
        string complexityText = "EASY";
            switch (ServerInteractionScript.CurrentLevel.Complexity)
			{
                case LevelComplexity.EASY:
                    complexity = ComplexitySprite[0];
                    complexityText = "EASY";
                    break;
                case LevelComplexity.MIDDLE:
                    complexity = ComplexitySprite[1];
                    complexityText = "NORM";
                    break;
                case LevelComplexity.HARD:
                    complexity = ComplexitySprite[2];
                    complexityText = "HARD";
                    break;
            }
        

        // GameObject.Find only returns active objects, so a missing or inactive badge gives null;
        // both lookups log the error and carry on instead of throwing.
        var imageComplexity = GameObject.Find("UICanvas/LowerPanel/LevelNameText/LevelComplexity");
        if (imageComplexity != null)
        {
            var imageComponent = imageComplexity.GetComponent<Image>();
            if (imageComponent != null)
            {
                imageComponent.sprite = complexity;
            }
            else
            {
                DgLog.LogError($"Cannot find imageComponent of UICanvas/LowerPanel/LevelNameText/LevelComplexity");
            }
        }
        else
        {
            DgLog.LogError("Cannot find UICanvas/LowerPanel/LevelNameText/LevelComplexity");
        }

        // The second lookup is the label nested under the badge image and receives the complexity
        // text.
        imageComplexity = GameObject.Find("UICanvas/LowerPanel/LevelNameText/LevelComplexity/Complexity");
        if (imageComplexity != null)
        {
            var textComponent = imageComplexity.GetComponent<Text>();
            if (textComponent != null)
            {
                textComponent.text = complexityText;
            }
            else
            {
                DgLog.LogError($"Cannot find imageComponent of UICanvas/LowerPanel/LevelNameText/LevelComplexity/Complexity");
            }
        }
        else
        {
            DgLog.LogError("Cannot find UICanvas/LowerPanel/LevelNameText/LevelComplexity/Complexity");
        }
    }
    /// <summary>
    /// Builds the whole level. sX and sY are the grid's column and row counts; shift is the number
    /// of random swap steps, with 0 meaning 20. Needs the GameController, CellPanel,
    /// CellPanelBackground, ViewImageButton and CoreCamera objects in the scene, and
    /// GameManagersScript.image already loaded.
    /// </summary>
    public void Initialization(int sX, int sY, int shift)
    {
        // Created for every level type; kept only for SLIDE levels and destroyed otherwise further
        // down.
        blackTemp = Instantiate(Resources.Load("Prefabs/Gameplay/BlackCellForViewImage")) as GameObject;

        GameObject borderCell = Resources.Load("Prefabs/Gameplay/CellBlackBorder") as GameObject;

        distancebetween = 1.5500001f;

        // Настройка загружаемой картинки

        sourceTex = GameManagersScript.image.texture;


        // Настройка размера нарезки

        sizeX = sX;
        sizeY = sY;

        // Keeps the background's scale in the same ratio to the camera size. Example: scale 10
        // with orthographicSize 5 gives ratio 2; for sizeY 4 the new size is 8 and the scale
        // becomes 16.
        float oldDistanse = backgroundImage.localScale.x / Camera.main.orthographicSize;

        // orthographicSize is half the view height, so the view is 4 * sizeY units tall, which is
        // more than the board's 2.7 * sizeY.
        Camera.main.orthographicSize = sizeY * 2;

        float newDistanse = Camera.main.orthographicSize * oldDistanse;

        backgroundImage.localScale = new Vector2(newDistanse, newDistanse);

        GameObject lowerPanel = GameObject.Find("UICanvas/LowerPanel");

        TextInformationPanel textInfo;

        if (lowerPanel != null)
        {
            textInfo = lowerPanel.GetComponent<TextInformationPanel>();
            if (textInfo != null)
            {
                // The lower panel's rest and hidden positions are placed relative to the new
                // camera centre and size, so they scale with the grid height.
                textInfo.originPosition = new Vector3(textInfo.transform.position.x, Camera.main.transform.position.y, textInfo.transform.position.z) - new Vector3(0, Camera.main.orthographicSize / 2.8f, 0);
                textInfo.targetPosition = textInfo.newPosition = new Vector3(textInfo.transform.position.x, Camera.main.transform.position.y, textInfo.transform.position.z) - new Vector3(0, Camera.main.orthographicSize * 1.8f, 0);
                textInfo.automove = true;
            }
        }
        // Throws if the GameController object or its MouseInputController is missing.
        MC = GameObject.Find("GameController").GetComponent<MouseInputController>();
        // Что для заполнения ячеек используется префаб (шаблон)
        CellResourser = Resources.Load("Prefabs/Gameplay/CellSprite") as GameObject;
        InvisibleCellResourser = Resources.Load("Prefabs/Gameplay/InvisibleCell") as GameObject;


        CellPanel = GameObject.Find("CellPanel");

        cellPanelBackground = FindObjectOfType<CellPanelBackground>().gameObject;
        // pauseMove follows puzzle mode during setup; the puzzle branch clears it again once the
        // pieces are placed.
        pauseMove = bPuzzleMode;

        // Создаем новый массив ячеек
        cellPack = new List<GameObject>();

        // Определяем размер ячейки
        CellSizeX = 2.7f;
        CellSizeY = 2.7f;

        // Подгоняем размер мешэе под ячейки.
        gameObject.transform.localScale = new Vector3(CellSizeX * sizeX, CellSizeY * sizeY, .1f);

        // Bottom-left corner of the board: its centre minus half the grid size on each axis.
        originPos = new Vector3(this.transform.position.x - CellSizeX * sizeX / 2, this.transform.position.y - CellSizeY * sizeY / 2, 0);

         // Puts the panel's centre one cell width beyond the board's right edge;
         // transform.transform is the same transform.
         CellPanel.transform.position = transform.transform.position + new Vector3(gameObject.transform.localScale.x / 2 + CellSizeX, 0, 0);

        CellPanelPositionsList = new List<Vector3>();

        

        // Recorded here, but each complexity branch of puzzle mode overwrites it before the panel
        // slides in.
        CellPanelOriginPosition = CellPanel.transform.position;

        int countID = 0;

        GameObject bgImage = gameObject.transform.Find("BackgroundImage").gameObject;
        bgImage.GetComponent<Animator>().Play("idle");

        ViewImageButton zoomComponent = FindObjectOfType<ViewImageButton>();
        // The texture is passed by ref, so ChangeImage may replace the texture that the slicing
        // below reads.
        zoomComponent.ChangeImage(ref sourceTex);

        // Pixel size of one cell, floored. Example: a 1000 x 750 texture on a 4 x 3 grid gives 250
        // x 250; at 1001 pixels wide it is still 250 and the last column of pixels is not sampled.
        Vector2 newCellSize = new Vector2(Mathf.FloorToInt(sourceTex.width / (float)sizeX), Mathf.FloorToInt(sourceTex.height / (float)sizeY));
        // With the default .3 and a 250-pixel cell, the overlap margin is 75 pixels on each inner
        // edge.
        Vector2 borderSize = newCellSize * borderSizePercents;

        ZoomPositions = new List<Vector3>();
        blockX = gameObject.transform.localScale.x / 2;
        blockY = gameObject.transform.localScale.y / 2;

        // The four quarter centres of the board, in order bottom-left, top-left, bottom-right,
        // top-right.
        ZoomPositions.Add(new Vector3(gameObject.transform.position.x - gameObject.transform.localScale.x / 4, 
            gameObject.transform.position.y - gameObject.transform.localScale.y / 4, 0));
        ZoomPositions.Add(new Vector3(gameObject.transform.position.x - gameObject.transform.localScale.x / 4, 
            gameObject.transform.position.y + gameObject.transform.localScale.y / 4, 0));
        ZoomPositions.Add(new Vector3(gameObject.transform.position.x + gameObject.transform.localScale.x / 4, 
            gameObject.transform.position.y - gameObject.transform.localScale.y / 4, 0));
        ZoomPositions.Add(new Vector3(gameObject.transform.position.x + gameObject.transform.localScale.x / 4, 
            gameObject.transform.position.y + gameObject.transform.localScale.y / 4, 0));
        // Начинаем резать tile-сетку на маленькие кусочки и создавать ячейки.
        for (int y = 0; y < sizeY; y++)
            for (int x = 0; x < sizeX; x++)
            {
                // A failure inside one cell is logged and the loop moves on; steps after the
                // failing line are skipped for that cell only.
                try
                {
                    // Создаем объект ячейки
                    GameObject cell = GameObject.Instantiate(CellResourser);
                    var cc = cell.GetComponent<CellOptions>();
                    cell.transform.localScale = new Vector3(CellSizeX, CellSizeY, .1f);
                    // Вычисляем по индексам местоположение - в какой ячейке она находится. Кладем в массив
                    cell.transform.position = (originPos + new Vector3((cell.transform.localScale.x) * x + cell.transform.localScale.x / 2,
     ((cell.transform.localScale.y) * y + cell.transform.localScale.y / 2), -.1f));
                    // The grid coordinates and several copies of the start position are stored;
                    // StatusOriginPosition is where tutorial helper pieces are put back later.
                    cc.coords = new Vector2Int(x, y);
                    cc.savePosition = cell.transform.position;
                    cc.StatusOriginPosition = cell.transform.position;
                    cc.originSize = cell.transform.localScale;

                    cc.animationEnd = false;

                    // countID rises once per created cell, so it matches the row-major index of
                    // the cell in cellPack.
                    cc.cellMagnitIndex = countID;
                    cc.cellMagnitIndexLine = y;
                    cc.cellMagnitIndexCol = x;
                    countID++;
                    // Добавляем ячейку в массив
                    cellPack.Add(cell);
                    // SLIDE levels get a border overlay object at each cell's place;
                    // BlackSlideBorderCells must already be a list, since it is only appended to
                    // here.
                    if (ServerInteractionScript.CurrentLevel.Type == LevelType.SLIDE)
                    {
                        GameObject bcell = GameObject.Instantiate(borderCell);
                        bcell.transform.position = cell.transform.position;
                        bcell.transform.localScale = cell.transform.localScale;
                        bcell.transform.name += " " + y + x;

                        BlackSlideBorderCells.Add(bcell);
                    }
                    cell.transform.name += " " + y + x;

                    cc.loadPos = cell.transform.position;

                    // Pixel origin of this cell in the texture, offset by sourceRect; y = 0 is the
                    // bottom row of both the texture and the board.
                    int cellPosX = Mathf.FloorToInt(sourceRect.x + newCellSize.x * x);
                    int cellPosY = Mathf.FloorToInt(sourceRect.y + newCellSize.y * y);

                    // Puzzle pieces sample extra pixels into neighbouring cells on every inner
                    // edge, but never past the picture's outer edges.
                    if (bPuzzleMode)
                    {
                        // Ячейка с запасом по краям
                        float marginLeft = x > 0 ? borderSize.x : 0;
                        float marginRight = x < sizeX - 1 ? borderSize.x : 0;
                        float marginBottom = y > 0 ? borderSize.y : 0;
                        float marginTop = y < sizeY - 1 ? borderSize.y : 0;

                        var rect = new Rect(Mathf.FloorToInt(cellPosX - marginLeft), Mathf.FloorToInt(cellPosY - marginBottom), Mathf.FloorToInt(newCellSize.x + marginLeft + marginRight), Mathf.FloorToInt(newCellSize.y + marginBottom + marginTop));
                        // The pivot is shifted so the cell's own area stays centred on its slot.
                        // Example: left margin 75, right 0, width 325: pivot x = .5 + 75 / 650 ≈
                        // .615, which is 200 / 325, the centre of the core 250 pixels.
                        cell.GetComponent<SpriteRenderer>().sprite = Sprite.Create(sourceTex, rect, new Vector2(0.5f + (marginLeft - marginRight) / (2 * rect.width), 0.5f + (marginBottom - marginTop) / (2 * rect.height)), 100f, 0, SpriteMeshType.FullRect);
                    }else
                        cell.GetComponent<SpriteRenderer>().sprite = Sprite.Create(sourceTex, new Rect(cellPosX, cellPosY, Mathf.FloorToInt(newCellSize.x), Mathf.FloorToInt(newCellSize.y)), Vector2.one / 2);
                }
                catch
                {
                    DgLog.Log("Error! - Ошибка нарезки текстуры для ячейки №" + (y + x));
                }
            }

        // Gives every cell a random starting rotation before any panel or shuffle setup.
        if (CellRandomRotation)
            for (int i = 0; i < cellPack.Count; i++)
                cellPack[i].GetComponent<CellOptions>().InstanceRandomRotation();
         
            
   
        if (bPuzzleMode)
		{
            
            GetComponent<GenerationPuzzle>().Generation();
            
            // The panel is two cells wide and tall enough for n stacked cells with n - 1 gaps.
            // Example: 12 cells: 12 * 2.7 + 11 * 1.55 = 49.45 units.
            CellPanel.transform.localScale =
                new Vector3(CellSizeX * 2, (CellSizeY * cellPack.Count) + (cellPack.Count * distancebetween) - distancebetween, transform.localScale.z);

            CellPanelList = new List<GameObject>();
            for (int j = 0; j < cellPack.Count; j++)
			{
				cellPack[j].GetComponent<CellOptions>().blockRotation = true;
				CellPanelList.Add(cellPack[j]);
				// Slot j's centre: for j = 0 the terms reduce to half a cell below the panel's top
				// edge, and each later slot is one cell plus one gap lower. z is brought forward
				// by half a gap.
				CellPanelPositionsList.Add(new Vector3(CellPanel.transform.position.x,
					CellPanel.transform.position.y + (CellPanel.transform.localScale.y / 2) + (CellSizeY / 2) - ((CellSizeY + distancebetween) * (j + 1)) + distancebetween,
					CellPanel.transform.position.z - distancebetween / 2));
			}
			// The tutorial layout is a fixed order that indexes cells and slots up to 27, so it
			// needs at least 28 cells; a TrainingController must exist in the scene.
			if (FindObjectOfType<TrainingController>().TutorialCGGenerationPuzzle && GameManagersScript.EnableTutorial)
			{
				cellPack[0].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[4];
				cellPack[1].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[2];
				cellPack[2].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[1];
				cellPack[3].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[3];
				cellPack[4].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[5];
				cellPack[5].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[9];
				cellPack[6].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[6];
				cellPack[7].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[7];
				cellPack[8].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[8];
				cellPack[9].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[0];

				cellPack[10].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[16];
				cellPack[11].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[11];
				cellPack[14].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[12];
				cellPack[15].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[10];
				cellPack[16].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[15];
				cellPack[12].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[13];
				cellPack[13].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[14];

				cellPack[17].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[19];
				cellPack[18].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[17];
				cellPack[19].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[18];
				cellPack[20].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[21];
				cellPack[21].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[22];
				cellPack[22].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[20];

				cellPack[23].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[27];
				cellPack[24].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[25];
				cellPack[25].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[23];
				cellPack[26].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[24];
				cellPack[27].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[26];

				// Panel positions and CellPanelList have the same count here, so every piece gets
				// loadPos equal to its savePosition.
				for (int k = 0; k < CellPanelPositionsList.Count; k++)
				{
					CellPanelList[k].GetComponent<CellOptions>().loadPos = CellPanelList[k].GetComponent<CellOptions>().savePosition;
				}
			}
			else
			{
				// Otherwise each piece draws a random remaining slot and that slot is removed, so
				// every slot is used exactly once; each piece also gets a higher sorting order
				// than the one before.
				for (int j = 0; j < cellPack.Count; j++)
				{
					var co = cellPack[j].GetComponent<CellOptions>();
					var mic = FindObjectOfType<MouseInputController>();
					co.SetSortingOrder(++mic.lastSortingOrder);

					int number = Random.Range(0, CellPanelPositionsList.Count);
					CellPanelList[j].GetComponent<CellOptions>().savePosition = CellPanelPositionsList[number];
					CellPanelList[j].GetComponent<CellOptions>().loadPos = CellPanelPositionsList[number];
					CellPanelPositionsList.Remove(CellPanelPositionsList[number]);
				}
			}
            
			// Pieces are parented to the panel and then placed at their slot in world space.
			for (int j = 0; j < cellPack.Count; j++)
			{
                    if (NeedRandomRotationPuzzle)
						cellPack[j].GetComponent<CellOptions>().InstanceRandomRotation();
				CellPanelList[j].transform.position += -Vector3.forward;
				CellPanelList[j].transform.SetParent(CellPanel.transform);
				CellPanelList[j].transform.position = CellPanelList[j].GetComponent<CellOptions>().savePosition;
			}
			// Pieces are placed, so input may resume and the grid lines are drawn.
			pauseMove = false;
			GetComponent<LineController>().CreateLine(sizeX, sizeY);
			// Moves the panel 20 units to the right so CellPanelOpen can slide it back in.
			CellPanel.transform.position += new Vector3(20, 0, 0);
            
            // The three complexity branches differ only in panel scale (1, 1.5, 2),
            // speedChangeSizeForPuzzle and fallspeed. In the rest x, the two panel half-width
            // terms cancel, leaving the board's right edge plus one cell's world width.
            if (ServerInteractionScript.CurrentLevel.Complexity == LevelComplexity.EASY)
            {
                CellPanel.transform.localScale *= 1f;
               
                CellPanelOriginPosition = new Vector3(transform.position.x + transform.localScale.x / 2
                + CellPanel.transform.localScale.x / 2 - CellPanel.transform.localScale.x / 2 + cellPack[0].transform.lossyScale.x,
                    CellPanelOriginPosition.y, CellPanelOriginPosition.z);

                // The panel starts sliding in after two seconds.
                StartCoroutine(CellPanelOpenPing(2f));
                speedChangeSizeForPuzzle = 10f;    
                complexityShift = cellPack[0].transform.lossyScale.y / 2 - .2f;
                fallspeed = 15f;
            }else
			if(ServerInteractionScript.CurrentLevel.Complexity == LevelComplexity.MIDDLE)
			{
				CellPanel.transform.localScale *= 1.5f;
                
                CellPanelOriginPosition = new Vector3(transform.position.x + transform.localScale.x / 2
                + CellPanel.transform.localScale.x / 2 - CellPanel.transform.localScale.x / 2 + cellPack[0].transform.lossyScale.x,
                    CellPanelOriginPosition.y, CellPanelOriginPosition.z);

                StartCoroutine(CellPanelOpenPing(2f));
                speedChangeSizeForPuzzle = 15f;
                complexityShift = cellPack[0].transform.lossyScale.y / 2 - .2f;
                fallspeed =20f;
            }else
            if(ServerInteractionScript.CurrentLevel.Complexity == LevelComplexity.HARD)
			{
				CellPanel.transform.localScale *= 2f;
                CellPanelOriginPosition = new Vector3(transform.position.x + transform.localScale.x / 2
                + CellPanel.transform.localScale.x / 2 - CellPanel.transform.localScale.x / 2 + cellPack[0].transform.lossyScale.x,
                    CellPanelOriginPosition.y, CellPanelOriginPosition.z);

                StartCoroutine(CellPanelOpenPing(2f));
                speedChangeSizeForPuzzle = 20f;
                complexityShift = cellPack[0].transform.lossyScale.y / 2 - .2f;
                fallspeed = 25f;
            }


            // Classic levels hold back the tutorial story until the panel has opened.
            if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC || ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC_WITHOUT_ROTATE)
            {
                TutorialBlockPlayStory = true;
            }
        }

        // The empty cell is the last cell of the bottom row (y = 0, x = sizeX - 1).
        blackObject = cellPack[sizeX - 1];
        

        if (ServerInteractionScript.CurrentLevel.Type == LevelType.SLIDE)
        {
            // On SLIDE levels the spare black cell takes over the empty cell's place and size and
            // is handed to ViewImageButton.
            FindObjectOfType<ViewImageButton>().blackObjectForSlide = blackTemp;
            blackTemp.transform.position = blackObject.transform.position;
            blackTemp.transform.localScale = blackObject.transform.localScale;
        }
        else
            Destroy(blackTemp);
        // The empty cell is tinted black and its sprite hidden.
        if (CellRandomBlackPosition)
        {
            blackObject.GetComponent<Renderer>().material.color = new Color(0, 0, 0);
            blackObject.GetComponent<SpriteRenderer>().enabled = false;
        }
        if (NeedRandomSwype)
        {
            // A shift of 0 stands for the default 20 swap steps.
            if (shift == 0)
            {
                shift = 20;
            }
            GameObject.Find("GameController").GetComponent<MouseInputController>().RandomIESwap(blackObject, shift, 150, .1f);
        }
        // CoreCamera is initialised only after the board and panel have their final sizes.
        FindObjectOfType<CoreCamera>().Init();
        // Two seconds later the background image closes and MouseInputController.PingStart runs.
        StartCoroutine(CloseBackgroundImage(2f));

        // Для расчетов поз

        saveCellSizeForPuzzle = cellPack[0].transform.localScale;

        // Recomputed from the world scale: a cell 2.7 units tall gives 1.35 + .2 = 1.55.
        distancebetween = cellPack[0].transform.lossyScale.y / 2 + .2f;
        globalCellSizeY = cellPack[0].transform.lossyScale.y;
        if (GameManagersScript.EnableTutorial && bPuzzleMode)
		{
            // In tutorial puzzles, half the pieces (five more on classic levels, never more than the
            // panel holds) are taken out of the panel and placed already solved, unrotated and
            // non-interactive. A random index may hit a different piece each time because the list
            // shrinks.
            int helpTutorialCellCount = CellPanelList.Count / 2;
            if(ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC)
			{
                helpTutorialCellCount = Mathf.Min(helpTutorialCellCount + 5, CellPanelList.Count);
			}
			for (int j = 0; j < helpTutorialCellCount; j++)
			{
				var rand = UnityEngine.Random.Range(0, CellPanelList.Count);

				// Detaching first makes the world position below the board slot itself rather than
				// an offset from the panel.
				CellPanelList[rand].transform.parent = null;
				CellPanelList[rand].transform.position = CellPanelList[rand].GetComponent<CellOptions>().StatusOriginPosition;


				CellPanelList[rand].GetComponent<CellOptions>().SetRotation(0);
				CellPanelList[rand].GetComponent<BoxCollider>().enabled = false;
				CellPanelList[rand].GetComponent<CellOptions>().isHelpTutorPuzzle = true;
				// List.Remove does nothing when the piece is not in the border list.
				CellPanelListBorder.Remove(CellPanelList[rand]);
				CellPanelList.Remove(CellPanelList[rand]);
			}
		}
        if (bPuzzleMode)
        {

            CellVisibleMode cvm = FindObjectOfType<CellVisibleMode>();
            if (cvm != null)
            {
                cvm.ChangeMode(false);
                cvm.ChangeMode(false);
            }


            if (GameManagersScript.EnableTutorial)
            {
                // Finds the first cell within one cell height of the panel centre on the first
                // layer mask; layerMask needs at least one entry.
                Collider[] hitColliders = Physics.OverlapSphere(CellPanel.transform.position, globalCellSizeY, layerMask[0].value);// для обучения
                for (int i = 0; i < hitColliders.Length; i++)
                {
                    if (hitColliders[i].GetComponent<CellOptions>() != null)
                    {
                        
                        TutorialPuzzleTarget = hitColliders[i].gameObject;
                        if(ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC)
						{
                            // On CLASSIC levels the target is turned 90 degrees while detached,
                            // then put back under the panel at its saved world position.
                            Vector3 pos = TutorialPuzzleTarget.transform.position;
                            TutorialPuzzleTarget.transform.parent = null;
                            TutorialPuzzleTarget.GetComponent<CellOptions>().SetRotation(90);
                            TutorialPuzzleTarget.transform.parent = CellPanel.transform;
                            TutorialPuzzleTarget.transform.position = pos;
                         }
                            break;
                    }
                }
            }

        }

        TrainingController tutorialCanvasComponent;
        // Any tutorial locks the cell-visibility button; classic tutorials also set BloackMIC.
        if (GameManagersScript.EnableTutorial)
        {
            tutorialCanvasComponent = GameObject.Find("TrainingCanvas").GetComponent<TrainingController>();
            tutorialCanvasComponent.blockvisiblecellbutton = true;
            if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC || ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC_WITHOUT_ROTATE)
            {
                tutorialCanvasComponent.BloackMIC = true;
            }
        }

        // ROTATE, SWITCH and SLIDE levels hide both images of the visibility toggle and disable
        // its button.
        switch (ServerInteractionScript.CurrentLevel.Type)
        {
            case LevelType.ROTATE:
                FindObjectOfType<CellVisibleMode>().transform.Find("Image1").GetComponent<Image>().enabled = false;
                FindObjectOfType<CellVisibleMode>().transform.Find("Image2").GetComponent<Image>().enabled = false;
                FindObjectOfType<CellVisibleMode>().GetComponent<Button>().enabled = false;
                break;
            case LevelType.SWITCH:
                FindObjectOfType<CellVisibleMode>().transform.Find("Image1").GetComponent<Image>().enabled = false;
                FindObjectOfType<CellVisibleMode>().transform.Find("Image2").GetComponent<Image>().enabled = false;
                FindObjectOfType<CellVisibleMode>().GetComponent<Button>().enabled = false;
                break;
            case LevelType.SLIDE:
                FindObjectOfType<CellVisibleMode>().transform.Find("Image1").GetComponent<Image>().enabled = false;
                FindObjectOfType<CellVisibleMode>().transform.Find("Image2").GetComponent<Image>().enabled = false;
                FindObjectOfType<CellVisibleMode>().GetComponent<Button>().enabled = false;
                break;
        }

        // Camera limits come from the board size and are truncated to whole units. Example: width
        // 10.8 gives xMin -2 and xMax 3; height 8.1 gives ±1.
        FindObjectOfType<CoreCamera>().Camera_xMin = -(int)(transform.localScale.x / 4.8f);
        FindObjectOfType<CoreCamera>().Camera_xMax = (int)(transform.localScale.x / 3.32f);
        FindObjectOfType<CoreCamera>().Camera_yMin = -(int)(transform.localScale.y / 4.85f);
        FindObjectOfType<CoreCamera>().Camera_yMax = (int)(transform.localScale.y / 4.85f);

        cellPanelBackground.GetComponent<CellPanelBackground>().init();

        // Classic levels record each cell's world scale and play the visibility toggle's "close"
        // state.
        if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC || ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC_WITHOUT_ROTATE) {

            for (int i = 0; i < cellPack.Count; i++) {
                cellPack[i].GetComponent<CellOptions>().loadLossyScale = cellPack[i].transform.lossyScale;
            }

            FindObjectOfType<CellVisibleMode>().gameObject.GetComponent<Animator>().Play("close");

        }

		// The tutorial marks the zoom hint as unseen, which also clears TutorZoom below.
		if (GameManagersScript.EnableTutorial)
		{
			GameManagersScript.Settings.zoomIsLooking = false;
		}
		if (!GameManagersScript.Settings.zoomIsLooking)
		{
			CoreCamera cc = FindObjectOfType<CoreCamera>();
			cc.TutorZoom = false;
        }
        
		// The zoom hint is scheduled only outside the tutorial and only if it has not been seen.
		if (!GameManagersScript.EnableTutorial && !GameManagersScript.Settings.zoomIsLooking)
		{
			StartCoroutine(UseZoomAnimation(5.0f));
		}
	}
	/// <summary>
	/// Waits, closes the board's background image, then starts MouseInputController.PingStart after
	/// .1 seconds.
	/// </summary>
	private IEnumerator CloseBackgroundImage(float ping)
	{
		yield return new WaitForSeconds(ping);
		GameObject BackgroundImage = transform.Find("BackgroundImage").gameObject;
		BackgroundImage.GetComponent<Animator>().Play("close");
		StartCoroutine(MC.PingStart(.1f));
	}
	/// <summary>
	/// Only delays the start of the slide-in.
	/// </summary>
	private IEnumerator CellPanelOpenPing(float ping = .01f)
	{
		yield return new WaitForSeconds(ping);
		StartCoroutine(CellPanelOpen(.01f));
	}
	/// <summary>
	/// Moves the panel .5 units left per step, starting a new copy about every .01 seconds (at
	/// least one frame), so a 20-unit gap takes 40 steps. When it reaches or passes the rest x it
	/// snaps there, opens the visibility toggle, flags the panel as active and records every cell's
	/// position and scale.
	/// </summary>
	private IEnumerator CellPanelOpen(float ping = .01f)
	{
		yield return new WaitForSeconds(ping);

		
		CellPanel.transform.position -= new Vector3(.5f, 0, 0);
		if (CellPanel.transform.position.x > CellPanelOriginPosition.x)
		{
			StartCoroutine(CellPanelOpen(ping));
		}
		else
		{
			FindObjectOfType<CellVisibleMode>().gameObject.GetComponent<Animator>().Play("open");
			CellPanel.transform.position = CellPanelOriginPosition;
			FindObjectOfType<CoreCamera>().panelIsActive = true;

			for (int i = 0; i < cellPack.Count; i++) {
				cellPack[i].GetComponent<CellOptions>().loadPos = cellPack[i].transform.position;
                cellPack[i].GetComponent<CellOptions>().loadScale = cellPack[i].transform.localScale;
			}


			if (GameManagersScript.EnableTutorial)
			{
				TrainingController tutorialCanvasComponent = GameObject.Find("TrainingCanvas").GetComponent<TrainingController>();
                TutorialBlockPlayStory = false;
				if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC)
				{
					// Story 60 is unblocked before it is played on classic tutorials.
					tutorialCanvasComponent.currentStory = 60;
					GameManagersScript.blockTrainingStory[60] = false;
					tutorialCanvasComponent.PlayStory(-1);
					tutorialCanvasComponent.BloackMIC = true;
				}
				else if (ServerInteractionScript.CurrentLevel.Type == LevelType.CLASSIC_WITHOUT_ROTATE)
				{
					tutorialCanvasComponent.currentStory = 6;
					tutorialCanvasComponent.PlayStory(-1);
					tutorialCanvasComponent.BloackMIC = true;
                }
                
            }

		}
	}

	/// <summary>
	/// Rotates column i, whose cells are i, i + sizeX, i + 2 * sizeX and so on; with sizeX 4 and i
	/// 1 these are 1, 5 and 9. The call where i equals sizeY starts GoCollCellsToPosition, and
	/// blockGo keeps it from starting twice.
	/// </summary>
	private IEnumerator IEAlternatelyCellRotation(int i, float ping)
    {
        yield return new WaitForSeconds(ping);
        for (int j = 0; j < sizeY; j++)
        {
            int index = i + j * sizeX;
            cellPack[index].GetComponent<CellOptions>().RandomRotation();
        }

        if (i == sizeY)
            if (!blockGo)
            {
                blockGo = true;
                StartCoroutine(GoCollCellsToPosition(.1f));
            }
    }

    /// <summary>
    /// Moves the piece at index toward its saved slot after the delay; an index past the end of
    /// CellPanelList does nothing.
    /// </summary>
    private IEnumerator IEPing(float ping, int index = 0)
    {
        yield return new WaitForSeconds(ping);
        if (index < CellPanelList.Count)
        {
            CellPanelList[index].transform.position += -Vector3.forward;
            CellPanelList[index].transform.SetParent(CellPanel.transform);
            StartCoroutine(IEMoveCollCell(CellPanelList[index], CellPanelList[index].GetComponent<CellOptions>().savePosition, 0));
        }
    }

    /// <summary>
    /// Starts one column rotation per column, each .1 seconds after the previous one (.1, .2, .3
    /// ...).
    /// </summary>
    private IEnumerator GoCollCellsToPositionRotation()
    {
        yield return new WaitForSeconds(.1f);
        float pingAR = .1f;
        for (int j = 0; j < sizeX; j++)
        {
            StartCoroutine(IEAlternatelyCellRotation(j, pingAR));
            pingAR += .1f;
        }
    }

    /// <summary>
    /// Polls every .1 seconds until every cell reports animationEnd; that check runs only when
    /// NeedRandomRotationPuzzle is set. Then each cell gets an IEPing .01 seconds after the
    /// previous one; globalPing keeps growing across calls.
    /// </summary>
    private IEnumerator GoCollCellsToPosition(float ping)
    {
        yield return new WaitForSeconds(ping);
        bool allRotated = true;

        if (NeedRandomRotationPuzzle)
        {
            for (int j = 0; j < cellPack.Count; j++)
            {
                if (!cellPack[j].GetComponent<CellOptions>().animationEnd)
                {
                    allRotated = false;
                    break;
                }
            }
        }

        if (allRotated)
        {
            for (int i = 0; i < cellPack.Count; i++)
            {
                globalPing += .01f;
                StartCoroutine(IEPing(globalPing, i));
            }
        }
        else
            StartCoroutine(GoCollCellsToPosition(.1f));
    }

    /// <summary>
    /// After the wait the piece is put at its saved position. It restarts only while it is inside
    /// the board's vertical band widened by its own size and still left of the target x.
    /// </summary>
    private IEnumerator IEMoveCollCell(GameObject obj, Vector3 saveposition, float speed)
    {
        yield return new WaitForSeconds(.01f);
        obj.transform.position = saveposition;
        if (obj.transform.position.y < transform.position.y + transform.localScale.y/2 + obj.transform.localScale.x)
        {
            if (obj.transform.position.y > transform.position.y - transform.localScale.y/2 - obj.transform.localScale.x)
            {
                if (obj.transform.position.x < saveposition.x)
                {
                    StartCoroutine(IEMoveCollCell(obj, saveposition, speed));
                    yield break;
                }
            }
        }
        obj.transform.position = saveposition;

        // countMove counts finished moves; the call that finds cellPack.Count - 1 already counted
        // ends setup by clearing pauseMove, drawing the grid lines and starting input after one
        // second.
        if (countMove == cellPack.Count - 1)
        {
            pauseMove = false;
            GetComponent<LineController>().CreateLine(sizeX, sizeY);
            StartCoroutine(GameObject.Find("GameController").GetComponent<MouseInputController>().PingStart(1f));
        }
        else
            countMove++;
    }

    /// <summary>
    /// Shifts every panel piece by half a slot pitch relative to y. Without inverse, pieces on each
    /// side move toward y; with inverse they move away from it. Example: with height 2.7 and gap
    /// 1.55 each moves 2.125, so the gap at y changes by 4.25, one full slot.
    /// </summary>
    public void Fall(float y, bool inverse = false, GameObject ObjectaddFromCellPanel = null)
    {
        pauseMove = true;
   
        float shift = (globalCellSizeY + distancebetween) / 2;

        for (int i = 0; i < CellPanelList.Count; i++)
        {
            CellPanelList[i].GetComponent<CellOptions>().fall = true;
            // Each started move adds one to fallCount; IEFall subtracts one when the move ends.
            fallCount++;
            if (!inverse)
            {
                if (CellPanelList[i].transform.position.y <= y)
                    StartCoroutine(IEFall(CellPanelList[i], CellPanelList[i].transform.position + new Vector3(0, shift, 0), y, inverse));

                if (CellPanelList[i].transform.position.y > y)
                    StartCoroutine(IEFall(CellPanelList[i], CellPanelList[i].transform.position + new Vector3(0, -shift, 0), y, inverse));
            }
            else
            {
                if (CellPanelList[i].transform.position.y <= y)
                    StartCoroutine(IEFall(CellPanelList[i], CellPanelList[i].transform.position - new Vector3(0, shift, 0), y, inverse));

                if (CellPanelList[i].transform.position.y > y)
                    StartCoroutine(IEFall(CellPanelList[i], CellPanelList[i].transform.position - new Vector3(0, -shift, 0), y, inverse));
            }
        }


        // The returned piece is added only after the loop, so it does not take part in this shift;
        // the Unity object test is false for null.
        if (ObjectaddFromCellPanel)
        {
            CellPanelList.Add(ObjectaddFromCellPanel);
            if (ObjectaddFromCellPanel.GetComponent<CellOptions>().IsBorder)
                CellPanelListBorder.Add(ObjectaddFromCellPanel);
        }


    }

    /// <summary>
    /// Steps toward pos at fallspeed units per second and restarts until it is within .25, then
    /// snaps there and clears the piece's fall flag.
    /// </summary>
    private IEnumerator IEFall(GameObject obj, Vector3 pos, float y, bool inverse = false)
    {
        yield return new WaitForSeconds(.01f);
        obj.transform.position = Vector3.MoveTowards(obj.transform.position, pos, fallspeed * Time.deltaTime);
        if (Vector3.Distance(obj.transform.position, pos) > .25f)
        {
            StartCoroutine(IEFall(obj, pos, y, inverse));
        }
        else
        {
            obj.transform.position = pos;
            if (obj.GetComponent<CellOptions>() != null)
            {
                obj.GetComponent<CellOptions>().fall = false;
            }
            fallCount--;
            // Количество падающих ячеек
            if (pauseMove && fallCount == 0 && panelMoveON)
            {
                pauseMove = false;
                panelMoveON = false;

                fallCount++;
                if (!inverse)
                {
                    if (CellPanel.transform.position.y <= y)
                        StartCoroutine(IEFall(CellPanel, CellPanel.transform.position + new Vector3(0, CellPanel.transform.localScale.y / cellPack.Count / 2, 0), y, inverse));

                    if (CellPanel.transform.position.y > y)
                        StartCoroutine(IEFall(CellPanel, CellPanel.transform.position + new Vector3(0, -(CellPanel.transform.localScale.y / cellPack.Count / 2), 0), y, inverse));
                }
                else
                {
                    if (CellPanel.transform.position.y <= y)
                        StartCoroutine(IEFall(CellPanel, CellPanel.transform.position - new Vector3(0, CellPanel.transform.localScale.y / cellPack.Count / 2, 0), y, inverse));

                    if (CellPanel.transform.position.y > y)
                        StartCoroutine(IEFall(CellPanel, CellPanel.transform.position - new Vector3(0, -(CellPanel.transform.localScale.y / cellPack.Count / 2), 0), y, inverse));
                }
            }
        }
    }

    /// <summary>
    /// After the delay, if the zoom hint is still unseen, marks it seen, raises the settings event
    /// and, unless TutorZoom is set, spawns the zoom-in effect at the camera centre on the modalUI
    /// sorting layer.
    /// </summary>
    private IEnumerator UseZoomAnimation(float ping)
    {
        yield return new WaitForSeconds(ping);

        if (!GameManagersScript.Settings.zoomIsLooking)
        {
            GameManagersScript.Settings.zoomIsLooking = true;
            EventManager.onSettingsUpdate.Call();

            CoreCamera cc = FindObjectOfType<CoreCamera>();
            if (!cc.TutorZoom)
            {
                zoomIn = Instantiate(Resources.Load("Prefabs/Effects/zoomInAnimation"), Vector3.zero, Quaternion.identity) as GameObject;

                zoomIn.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

                zoomIn.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0);
                zoomIn.GetComponent<SpriteRenderer>().sortingLayerName = "modalUI";
            }
        }
    }

    /// <summary>
    /// Cells are created without a parent and in puzzle mode are children of CellPanel, so
    /// destroying this object does not remove them; each one is destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        for(int i = 0; i < cellPack.Count; ++i)
        {
            Destroy(cellPack[i]);
        }
    }

}
