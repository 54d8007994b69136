/*
 * A label and value pair for one statistic, each set through its own method.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatisticColumn : MonoBehaviour
{
    [SerializeField] private Text Name;
    [SerializeField] private Text Value;

    public void SetName(string name)
    {
        this.Name.text = name;
    }

    public void SetValue(string value)
    {
        this.Value.text = value;
    }
}
