/*
 * The last woken instance is kept statically, and ShowEvent writes to its sibling Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventDisp : MonoBehaviour
{
    public static EventDisp instance;

    private void Awake()
    {
        instance = this;
    }

    public void ShowEvent(string text)
    {
        GetComponent<Text>().text = text;
    }
}
