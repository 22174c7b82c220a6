/*
 * Add and Del move the count by one and rewrite the sibling Text; Del past zero shows negative
 * numbers.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Players still in the round.
/// </summary>
public class PlayerCounterGui : MonoBehaviour
{
    public int count;
    public bool win;

    public void Add()
    {
        count++;
        GetComponent<Text>().text = count.ToString();
    }

    public void Del()
    {
        count--;
        GetComponent<Text>().text = count.ToString();
    }
}
