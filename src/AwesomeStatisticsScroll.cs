/*
 * Lays statistics out as columns of up to three rows, each 595 units wide. Columns are created
 * first, then the container width is set, then names and values are joined with newlines in
 * dictionary enumeration order and handed to each column. DestroyStatistics removes every column
 * so the layout can be rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AwesomeStatisticsScroll : MonoBehaviour {

    [SerializeField]
    private GameObject statisticColumnPrefab;
    private Text statsName;
    private Text statsValue;
    private int totalWidth = 2000;
    private int columnWidth = 595;

    public void CreateStatistics(Dictionary<string, string> statsDictionary)
    {
       
     
        Dictionary<int, StatisticColumn> statColumnDictionary = new Dictionary<int, StatisticColumn>();

        // Creates one column per started group of three: 7 statistics give n = 0, 1, 2, so 3
        // columns.
        for (int n = 0; n * 3 < statsDictionary.Count; n++)
        {
            GameObject statsColumn = Instantiate(statisticColumnPrefab);
            statsColumn.transform.SetParent(transform);
            statsColumn.transform.localPosition = new Vector3(columnWidth * n, 0, 0);
            statsColumn.transform.localScale = Vector3.one;

            StatisticColumn statisticColumn = statsColumn.GetComponent<StatisticColumn>();
            statColumnDictionary.Add(n, statisticColumn);
        }

        // With 7 statistics, 3 × 595 = 1785; with none, the width is 0.
        totalWidth = statColumnDictionary.Count * columnWidth;
        ((RectTransform)gameObject.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, totalWidth);

        string names = string.Empty;
        string values = string.Empty;

        int i = 0;

        foreach (KeyValuePair<string, string> kvp in statsDictionary)
        {
            
            names += kvp.Key + "\n";
            values += kvp.Value + "\n";

            // A column is flushed after its third entry; i = 2 fills column 0 and i = 5 fills
            // column 1.
            if (i % 3 == 2)
            {
                statColumnDictionary[i / 3].SetName(names);
                statColumnDictionary[i / 3].SetValue(values);
                names = string.Empty;
                values = string.Empty;
            }

            i++;
        }

        // if statsDictionary is not dividable by 3, display remaining stats
        if (names.Length > 1)
        {
            // After the loop i equals the count, so 7 statistics put the last one into column 7 /
            // 3 = 2.
            statColumnDictionary[i / 3].SetName(names);
            statColumnDictionary[i / 3].SetValue(values);
        }
    }

    public void DestroyStatistics()
    {
        if (gameObject != null && gameObject.transform != null)
        {
            if (gameObject.transform.childCount > 0)
            {
                for (int i = gameObject.transform.childCount - 1; i >= 0; --i)
                {
                    Transform child = gameObject.transform.GetChild(i);
                    if (child != null && child.gameObject != null)
                    {
                        Destroy(child.gameObject);
                    }
                }
            }
        }
    }
}
