/*
 * The last woken instance is kept statically, and ShowWinner writes to its sibling Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuiManager : MonoBehaviour
{
    public static GuiManager instance;

    private void Awake()
    {
        instance = this;
    }

    public void ShowWinner(string name)
    {
        GetComponent<Text>().text = name;
    }
}
