/*
 * Holds one map chunk's sprite renderer and swaps in the sprite for the requested detail level,
 * loading it asynchronously from Resources. currentTextureLevel acts as a token: UpdateTexture
 * starts a load only when the level changes, a finished load applies its sprite only if its level
 * is still current, and ResetTexture clears both the token and the sprite. Init must run first,
 * because it fetches the renderer that every other method uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static WorldMapManager;

// скрипт подгрузки(и выгрузки текстур и тайлмапов)

public class ChunkScript : MonoBehaviour
{
    private SpriteRenderer spriteRenderer;

    public Vector2 arrayId;

    public bool isTextureUpdated = true;
    private int currentTextureLevel = -1;

    private void Awake()
    {
    }

    private void Start()
    {
    }

    public void Init(Vector2 id, int textureLevel, Sprite sprite = null)
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        arrayId = id;

        if (sprite != null)
        {
            spriteRenderer.sprite = sprite;
        }
    }

    public void UpdateTexture(int textureLevel)
    {
        if (currentTextureLevel != textureLevel)
        {
            currentTextureLevel = textureLevel;
            StartCoroutine(LoadTextureAsync(textureLevel, (int)arrayId.x, (int)arrayId.y));
        }
    }

    /// <summary>
    /// Асинхронно из Resources/Images/WorldMap/level/(x+1)_(y+1)
    /// </summary>
    /// <param name="level">Уровень детализации</param>
    /// <param name="x">X-индекс чанка</param>
    /// <param name="y">Y-индекс чанка</param>
    private IEnumerator LoadTextureAsync(int level, int x, int y)
    {

        // Stays false until a load that is still current finishes.
        isTextureUpdated = false;
        
        // Chunk indexes are 0-based but file names are 1-based, so chunk (0, 2) at level 1 loads
        // Images/WorldMap/1/1_3.
        ResourceRequest request = Resources.LoadAsync<Sprite>($"Images/WorldMap/{level}/{x+1}_{y+1}");
        yield return request;

        if (level != currentTextureLevel)
        {
            // A later UpdateTexture or ResetTexture has replaced this load.
            yield break;
        }

        if (request.asset != null)
        {
            var sprite = request.asset as Sprite;
            SetSprite(sprite, level);
        }
        else
        {
            // A missing asset clears the sprite rather than keeping the previous level's image.
            spriteRenderer.sprite = null;
        }

        isTextureUpdated = true;
    }

    public void SetSprite(Sprite sprite, int level)
    {
        if (sprite != null)
        {
            spriteRenderer.sprite = sprite;
        }
        else
        {
            spriteRenderer.sprite = null;
        }
    }

    public void ResetTexture()
    {
        currentTextureLevel = -1;
        spriteRenderer.sprite = null;
        // A load still running is dropped, so none is pending.
        isTextureUpdated = true;
    }

    private void Update()
    {
    }
}
