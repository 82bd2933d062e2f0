/*
 * Lays out a grid of map chunks from textures preloaded in GameManagersScript, gives the camera
 * the map bounds, and keeps the chunks around the camera at the camera's texture level. Init runs
 * in Awake, so the preload buffer must be filled before this object wakes, and it is cleared once
 * every chunk has taken its texture. While the camera moves, each Update asks the chunks in a
 * window around it to update. The loading shadow stays up until every chunk reports an updated
 * texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class MapGenerator : MonoBehaviour
{
    [Space]
    public GameObject chunkPrefab;
    public Transform mapContainer;

    public int mapArraySizeX = 20;
    public int mapArraySizeY = 10;

    [Space]
    Vector4 bounds = new Vector4(-40, 40, -15, 25);

    float minX = 0;
    float maxX = 0;
    float minY = 0;
    float maxY = 0;
    float width = 0;
    float height = 0;
    float chunkWidth = 0;
    float chunkHeight = 0;

    public bool isMapChunkTextureLoaded = false;

    public CameraController gameCamera;

    public ChunkScript[,] chunksArray;
    public Vector2[,] chunksCoordinates;


    private List<ChunkScript> chunkTextureBuffer;
    int chunkTextureBufferSize = 81;

    private void Awake()
    {
        Init();
    }

    void Update()
    {
        UpdateChunksTexture();
    }

    void Init()
    {
        // The map spans about 159.99 by 79.99 units, so a 20 × 10 grid gives chunks just under 8
        // units on a side for the index math in LoadChunkOnCamera.
        minX = -79.99487f;
        maxY = 44.99744f;
        maxX = 79.99487f;
        minY = -34.99744f;
        width = maxX - minX;
        height = maxY - minY;

        chunkWidth = width / mapArraySizeX;
        chunkHeight = height / mapArraySizeY;

        bounds = new Vector4(minX, maxX, minY, maxY);
        gameCamera.SetMapBounds(bounds);

        chunkTextureBuffer = new List<ChunkScript>();

        chunksArray = new ChunkScript[mapArraySizeX, mapArraySizeY];
        chunksCoordinates = new Vector2[mapArraySizeX, mapArraySizeY];

        for (int y = 0; y < mapArraySizeY; y++)
        {
            for (int x = 0; x < mapArraySizeX; x++)
            {
                GameObject go = Instantiate(chunkPrefab, mapContainer);
                // Chunks are spaced 10.24 units apart around the container center, and (size - 1)
                // / 2 is integer division. With 20 columns, x runs from (0 - 9 - 0.5) × 10.24 =
                // -97.28 to 97.28; with 10 rows, y = 0 sits at the top, 46.08, down to -46.08.
                Vector2 pos = new Vector2((x - (mapArraySizeX - 1) / 2 - 0.5f) * 10.24f, -(y - (mapArraySizeY - 1) / 2 - 0.5f) * 10.24f);
                go.transform.localPosition = pos; 
                chunksCoordinates[x, y] = pos;
                chunksArray[x, y] = go.GetComponent<ChunkScript>();
                chunksArray[x, y].name = string.Format("Chunk({0};{1})", x, y);
                chunksArray[x, y].Init(new Vector2(x, y), 2, GameManagersScript.mapTexturePreloadBuffer[x, y]);
            }
        }

        GameManagersScript.ClearPreLoadMapTextureBuffer();
        StartCoroutine(ShowLoadgingShadow());
    }

    /// <summary>
    /// Shows the loading shadow at once and closes it on the first frame after
    /// isMapChunkTextureLoaded turns true.
    /// </summary>
    IEnumerator ShowLoadgingShadow()
    {
        GameManagersScript.ShowLoadingShadow();
        yield return new WaitUntil(() => isMapChunkTextureLoaded);
        GameManagersScript.CloseLoadinghadow();
    }

    void UpdateChunksTexture()
    {
        if (gameCamera.isCameraMove)
        {
            LoadChunkOnCamera();
        }

        if (!isMapChunkTextureLoaded)
        {
            // Once every chunk reports an updated texture, the flag is set and this full scan no
            // longer runs.
            isMapChunkTextureLoaded = CheckTextureUpdating();
        }
    }

    public void LoadChunkOnCamera()
    {
        float cameraPosX = gameCamera.transform.position.x;
        float cameraPosY = gameCamera.transform.position.y;

        float distanceToMinX = Vector2.Distance(new Vector2(minX, 0), new Vector2(cameraPosX, 0));
        float distanceToMaxY = Vector2.Distance(new Vector2(0, maxY), new Vector2(0, cameraPosY));

        // Grid indexes come from the distance to the left and top edges. A camera at (0, 0) gives
        // an x index of 79.99487 × 20 / 159.98974 = 10 and a y index of 44.99744 × 10 / 79.99488 =
        // 5.625, floored to 5.
        int xIndex = Mathf.FloorToInt((distanceToMinX * mapArraySizeX) / width);
        int yIndex = Mathf.FloorToInt((distanceToMaxY * mapArraySizeY) / height);

        int rowCount = gameCamera.CalculateCameraRadius();
        // The window is widened by 16:9, so it spans columnCount columns by rowCount rows around the
        // camera.
        int columnCount = Mathf.FloorToInt(rowCount * 1.7777778f);

        // Offsets start at -round(count / 2), and every index is clamped into the grid, so near an
        // edge the border chunks are asked again. With rowCount 5 and columnCount 8, rows run -2
        // to 2 (Mathf.RoundToInt(2.5) is 2) and columns -4 to 3.
        for (int i = 0; i < rowCount; i++)
        {
            for (int j = 0; j < columnCount; j++)
            {
                int x = ClampX((xIndex + (j - Mathf.RoundToInt(columnCount / 2f))));
                int y = ClampY((yIndex + (i - Mathf.RoundToInt(rowCount / 2f))));

                chunksArray[x, y].UpdateTexture(gameCamera.textureLevelToLoad);
            }
        }
    }

    bool CheckTextureUpdating()
    {
        for (int y = 0; y < mapArraySizeY; y++)
        {
            for (int x = 0; x < mapArraySizeX; x++)
            {
                if (!chunksArray[x, y].isTextureUpdated)
                {
                    return false;
                }
            }
        }

        return true;
    }

    void CheckChunkTextureBuffer()
    {
        // Evicts only the oldest entry per call, once the list holds more than 81 chunks.
        if (chunkTextureBuffer.Count > chunkTextureBufferSize)
        {
            chunkTextureBuffer[0].ResetTexture();
            chunkTextureBuffer.RemoveAt(0);
        }
    }

    int ClampX(int x)
    {
        return Mathf.Clamp(x, 0, mapArraySizeX - 1);
    }

    int ClampY(int y)
    {
        return Mathf.Clamp(y, 0, mapArraySizeY - 1);
    }
}
