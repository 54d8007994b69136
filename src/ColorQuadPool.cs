/*
 * Shows a grid of colored quads, drawn from a pool of reusable objects, and counts blue and red
 * quads inside three paint zones. UpdateAreas rebuilds everything from a packed bit array holding
 * one layer per block of bytes; SetColorQuads and RemoveColorQuads then apply single-cell changes
 * by index. Each index encodes its layer as index / sceneArea and its cell as index % sceneArea,
 * so color, position and zone counters all come from one number. The pool starts at 512 quads and
 * doubles when every quad is in use.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-zone quad tallies; allQuads is set by UpdateAreas, the color counts by each added or removed
/// quad.
/// </summary>
public class AreaInfo
{
    #region Public Fields

    public int redQuads;
    public int blueQuads;
    public int allQuads;
    public PaintZone paintZone;

    #endregion

    #region Constructors

    public AreaInfo()
    {
        this.redQuads = this.blueQuads = this.allQuads = 0;
    }

    #endregion

    #region Public Methods

    public bool IsPointIn(Vector3 point)
    {
        // Bounds are inclusive on both sides, and paintZone has to be assigned on this object
        // before any point is tested.
        return point.x >= paintZone.x1 && point.x <= paintZone.x2
            && point.y >= paintZone.y1 && point.y <= paintZone.y2;
    }

    public void Clear()
    {
        this.redQuads = this.blueQuads = this.allQuads = 0;
        // The zone is cleared too, so it must be assigned again before quads are counted.
        this.paintZone = null;
    }

    #endregion
}

public class ColorQuadPool : MonoBehaviour
{
    #region Inspector Fields

    [SerializeField]
    private GameObject colorQuadPrefab;

    #endregion

    #region Private Fields

    private int sceneArea;
    /// <summary>
    /// Starting size of the pool and also its current count; EnlargePool raises it.
    /// </summary>
    private int quadAmount = 512;

    /// <summary>
    /// Shifts a cell to its centre, e.g. cell (3, 2) is drawn at (3.5, 2.5, 1).
    /// </summary>
    private Vector3 offset = new Vector3(0.5f, 0.5f, 1f);
    private Vector3 tempPos = Vector3.zero;

    private List<ColorQuad> quadPool = new List<ColorQuad>();
    /// <summary>
    /// Keyed by full index (layer * sceneArea + cell), so the same cell in different layers gets
    /// separate entries.
    /// </summary>
    private Dictionary<int, ColorQuad> activeQuads = new Dictionary<int, ColorQuad>();
    private Dictionary<int, AreaInfo> areas = new Dictionary<int, AreaInfo>();

    #endregion

    #region Basic Methods

    private void Awake()
    {
        //Pooling
        for (int i = 0; i < quadAmount; ++i)
        {
            quadPool.Add(CreateColorQuad());
        }

        //Areas
        areas.Add(0, new AreaInfo());
        // Keys 0 to 2 are the only zones; UpdateAreaInfo loops over exactly these three.
        areas.Add(1, new AreaInfo());
        areas.Add(2, new AreaInfo());
    }

    private ColorQuad CreateColorQuad()
    {
        GameObject quadGO = GameObject.Instantiate(colorQuadPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        ColorQuad colorQuad = quadGO.GetComponent<ColorQuad>();

        // Quads start hidden and gray; an inactive quad is what GetInactiveColorQuad treats as
        // free.
        colorQuad.SetParent(gameObject.transform);
        colorQuad.SetColor(Color.gray);
        quadGO.SetActive(false);

        return colorQuad;
    }

    private void EnlargePool(int count)
    {
        // Rounds count up to a power of two, e.g. 1024 stays 1024 and 600 becomes 1024; a result
        // not above quadAmount adds nothing.
        int newQuadAmount = (int) Mathf.Pow(2, Mathf.Ceil(Mathf.Log(count, 2)));

        if (newQuadAmount > quadAmount)
        {
            for (int i = quadAmount; i < newQuadAmount; ++i)
            {
                quadPool.Add(CreateColorQuad());
            }

            quadAmount = newQuadAmount;
        }
    }

    #endregion

    #region Public Methods

    public void UpdateAreas(byte[] quadLayers, int size)
    {
        // Every quad is hidden and the index map emptied, so the layers below redraw the grid from
        // scratch.
        activeQuads.Clear();
        foreach (ColorQuad colorQuad in quadPool)
        {
            colorQuad.gameObject.SetActive(false);
        }

        // sceneArea is derived again on each update, so the scene size must be set in Config
        // before this runs.
        sceneArea = (int) Config.sceneSizeX * (int) Config.sceneSizeY;

        // Layer n occupies bytes n*size to (n+1)*size and its indices start at n*sceneArea; bytes
        // 0 to size-1 (layer 0) are never drawn.
        UpdateArea(quadLayers, Color.blue, 1 * sceneArea, 1 * size, 2 * size);
        UpdateArea(quadLayers, Color.red, 2 * sceneArea, 2 * size, 3 * size);
        UpdateArea(quadLayers, Color.gray, 3 * sceneArea, 3 * size, 4 * size);

        // Each zone gets an equal third of all active quads, e.g. 300 active gives 100 per zone,
        // with integer division dropping any remainder.
        areas[0].allQuads = areas[1].allQuads = areas[2].allQuads = activeQuads.Count / 3;
    }

    private void UpdateArea(byte[] area, Color color, int offset, int start, int end)
    {
        const int BIT_COUNT = 8;
        int[] bits = new int[BIT_COUNT];
        List<int> converted = new List<int>();
        for (int i = start; i < end; i++)
        {
            for (int j = 0; j < BIT_COUNT; j++)
            {
                // Bits are unpacked most significant first, so a byte 0x80 at the start marks the
                // first cell and 0x01 marks the eighth.
                bits[BIT_COUNT - 1 - j] = (area[i] & (1 << j)) != 0 ? 1 : 0;
            }

            for (int j = 0; j < BIT_COUNT; j++)
            {
                converted.Add(bits[j]);
            }
        }

        //Nakładanie koloru na obszarze strony
        int index = 0;
        List<int> colorize = new List<int>();
        for (int i = 0; i < converted.Count; i++)
        {
            if (converted[i] == 1)
            {
                // The bit's position within the layer becomes its cell, plus the layer's base
                // offset, e.g. bit 10 of the red layer gives index 2 * sceneArea + 10.
                colorize.Add(index + offset);
            }

            index++;
        }

        for (int i = 0; i < colorize.Count; ++i)
        {
            index = colorize[i];

            ColorQuad quad = GetInactiveColorQuad();
            // If no quad can be had, the cell is skipped and not counted.
            if (quad != null)
            {
                Vector3 pos = ConvertIndexToPosition(index);

                quad.SetLocalPosition(pos);
                quad.SetColor(color);
                quad.gameObject.SetActive(true);

                activeQuads[index] = quad;
                UpdateAreaInfo(pos, index, true);
            }
        }
    }

    private ColorQuad GetInactiveColorQuad()
    {
        int prevQuadAmount = quadAmount;
        for (int i = 0; i < quadAmount; ++i)
        {
            if (!quadPool[i].gameObject.activeSelf)
            {
                return quadPool[i];
            }
        }

        // Reached only when every quad is active; doubling from 512 adds quads 512 to 1023 and
        // returns the first new one.
        EnlargePool(quadAmount * 2);

        return prevQuadAmount < quadAmount ? quadPool[prevQuadAmount] : null;
    }

    private Vector3 ConvertIndexToPosition(int index)
    {
        int remainingIndex = index % sceneArea;

        // x is the column and y the row, e.g. with width 64 cell 130 lands at (2, 2).
        tempPos.x = remainingIndex % Config.sceneSizeX;
        tempPos.y = Mathf.Floor(remainingIndex / Config.sceneSizeX);
        tempPos.z = 0;

        return tempPos + offset;
    }

    private Color GetLayerColor(int index)
    {
        // Layers 1, 2 and 3 map to blue, red and gray; any other layer gives black.
        int layerIndex = index / sceneArea;

        if (layerIndex == 1)
            return Color.blue;
        else if (layerIndex == 2)
            return Color.red;
        else if (layerIndex == 3)
            return Color.gray;

        return Color.black;
    }

    public void RemoveColorQuads(int[] quadsIndexes)
    {
        for (int i = 0; i < quadsIndexes.Length; i++)
        {
            int quadIndex = quadsIndexes[i];

            // Indices below sceneArea belong to layer 0, which this class never draws, so they are
            // skipped.
            if (quadIndex < sceneArea)
            {
                continue;
            }

            ColorQuad colorQuad;
            if (activeQuads.TryGetValue(quadIndex, out colorQuad))
            {
                colorQuad.gameObject.SetActive(false);
                activeQuads.Remove(quadIndex);
                UpdateAreaInfo(colorQuad.transform.position, quadIndex, false);
            }
            else
            {
                // Indices with no active quad are only logged, so removing one twice leaves the
                // counters unchanged.
                Logger.LogWarning("No color quad to remove | index: " + quadIndex);
            }
        }
    }

    public void SetColorQuads(int[] quadsIndexes)
    {
        for (int i = 0; i < quadsIndexes.Length; i++)
        {
            int quadIndex = quadsIndexes[i];

            if (quadIndex < sceneArea)
            {
                continue;
            }

            // Each index takes a free quad; its color follows the layer encoded in the index.
            ColorQuad colorQuad = GetInactiveColorQuad();
            if (colorQuad != null)
            {
                Vector3 pos = ConvertIndexToPosition(quadIndex);

                colorQuad.SetLocalPosition(pos);
                colorQuad.SetColor(GetLayerColor(quadIndex));
                colorQuad.gameObject.SetActive(true);

                activeQuads[quadIndex] = colorQuad;
                UpdateAreaInfo(pos, quadIndex, true);
            }
        }
    }

    private void UpdateAreaInfo(Vector3 position, int index, bool add, bool replaceColors = false)
    {
        for (int i = 0; i < 3; i++)
        {
            // The centre offset is removed so the zone test uses the cell's corner; only the first
            // zone containing it is updated.
            if (areas[i].IsPointIn(position - offset))
            {
                // Layer 1 changes blue and layer 2 red, swapped when replaceColors is set; gray
                // layer 3 changes no counter.
                int colorIndex = index / sceneArea;
                int change = add ? 1 : -1;

                if (colorIndex == 1)
                {
                    if (replaceColors)
                        areas[i].redQuads += change;
                    else
                        areas[i].blueQuads += change;
                }
                else if (colorIndex == 2)
                {
                    if (replaceColors)
                        areas[i].blueQuads += change;
                    else
                        areas[i].redQuads += change;
                }
                return;
            }
        }
    }

    public AreaInfo GetArea(int index)
    {
        AreaInfo areaInfo;
        if (areas.TryGetValue(index, out areaInfo))
        {
            return areaInfo;
        }

        // Returns null for any key other than 0, 1 or 2.
        return null;
    }

    public void Clear()
    {
        if (quadPool != null)
        {
            foreach (ColorQuad colorQuad in quadPool)
            {
                if (colorQuad != null && colorQuad.gameObject != null)
                {
                    // Only quads and zone tallies are reset here; activeQuads keeps its entries
                    // until the next UpdateAreas.
                    colorQuad.gameObject.SetActive(false);
                }
            }
        }

        if (areas != null)
        {
            foreach (AreaInfo areaInfo in areas.Values)
            {
                areaInfo.Clear();
            }
        }
    }

    #endregion
}
