/*
 * Drives a mode-select menu whose chosen mode index is kept in PlayerPrefs under "Mode".
 * SetModeElements turns on the matching group of objects and writes the mode name and a saved
 * record into two labels. Start restores the stored mode, hooks named buttons in the Money Panel
 * and under the Canvas to GGManager.showAD calls, and adds a contact label beside the start
 * button. NextSelectMode advances the stored index and refreshes the display.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon;
using System;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using Photon.ChatDemo;
using HUD;
using Random = UnityEngine.Random;

public class MainScript : MonoBehaviour {

    /// <summary>
    /// Groups objects that are switched on or off together for one mode; ModeElements is indexed by
    /// mode id.
    /// </summary>
    [System.Serializable]
    public class Elements
    {
        public GameObject[] e;

        public void SetActive(bool b)
        {
            for (int i = 0; i < e.Length; i++)
            {
                e[i].SetActive(b);
            }
        }
    }

    public Elements[] ModeElements;
    public Text GameModeText;
    public Text RecordText;
    public Button StartBtn;
    string[] modes = new[] { "Player vs AI", "Battle Royale", "RocketRide", "Infinity Battle", "Building", "Online" };
    public GameObject OnlineAlert;

    // Use this for initialization
    void Start () {
        Debug.Log("lordetec--MainScript--Start:" + gameObject.name);
        // Replaces the field initializer, so the names shown come from this array; indexes 2 and 5
        // are empty strings.
        modes = new[] { "玩家对决机器人", "大乱战", "", "无尽之战", "建筑", "" };
        // On a first run mode 1 is stored, because the second write replaces the first.
        if (!PlayerPrefs.HasKey("Mode"))
        {
            PlayerPrefs.SetInt("Mode", 5);

            PlayerPrefs.SetInt("Mode", 1);
        }
        int id = PlayerPrefs.GetInt("Mode", 1);
        SetModeElements(id);

        GGManager.getwudian();

        UnityEngine.UI.Button[] buts = GameObject.FindObjectsOfType<UnityEngine.UI.Button>();
        for (int i = 0; i < buts.Length; i++)
        {
            // Buttons are matched by their own name and their parent's name, so renaming either in
            // the scene drops the listener.
            if (buts[i].transform.parent.name == "Money Panel")
            {
                if (buts[i].name == "Get More" || buts[i].name == "Daily reward")
                {
                    buts[i].onClick.AddListener(OnClickBtn);
                }
            }
            else if (buts[i].transform.parent.name == "Canvas")
            {
                if (buts[i].name == "Start")
                {
                    buts[i].onClick.AddListener(OnClickBtn2);
                }
            }
        }
        createQQInfo();
    }

    private void SetModeElements(int id)
    {
        // Everything is switched off first so exactly one group stays active; id must be a valid
        // index into both ModeElements and modes.
        for (int i = 0; i < ModeElements.Length; i++)
        {
            ModeElements[i].SetActive(false);
        }
        ModeElements[id].SetActive(true);
        GameModeText.isProcess = true;
        // The second assignment overwrites the first, so only the localized text is shown.
        GameModeText.text = "GameMode: " + modes[id];
        GameModeText.text = "模式: " + modes[id];
        GameModeText.isProcess = false;
        RecordText.isProcess = true;
        // Only modes 2, 3 and 5 write a saved record; for other modes the label keeps whatever
        // text it already had.
        if (id == 2)
        {
            RecordText.text = "Record: " + SaveSystem.GetInt("rocketrecord", 0) + " Score";
            RecordText.text = "记录: " + SaveSystem.GetInt("rocketrecord", 0) + " 分";
        }
        else if (id == 3)
        {
            RecordText.text = "Record: " + SaveSystem.GetInt("infinityrecord", 0) + " Kills";
            RecordText.text = "记录: " + SaveSystem.GetInt("infinityrecord", 0) + " 击败";
        }
        else if (id == 5)
        {
            RecordText.text = "Record: " + SaveSystem.GetInt("multirecord", 0) + " Wins";
            RecordText.text = "记录: " + SaveSystem.GetInt("multirecord", 0) + " 胜利";
        }
        RecordText.isProcess = false;
    }

    public void NextSelectMode()
    {
        // Cycles 0, 1, 3, 4 and back to 0. From 1 the index steps to 2 and is bumped to 3, and
        // from 4 it steps to 5, which wraps to 0.
        var i = PlayerPrefs.GetInt("Mode", 1);
        i++;
        if (i == 2)
            i = 3;
        if (modes.Length == i || i == 5)
            i = 0;
        PlayerPrefs.SetInt("Mode", i);
        SetModeElements(i);
    }

	// Update is called once per frame
	void Update () {
		
	}

    public void OnClickBtn()
    {
        GGManager.showAD(2);
    }

    public void OnClickBtn2()
    {
        GGManager.showAD(5);
    }

    private void createQQInfo()
    {
        GameObject go = new GameObject();
        go.AddComponent<UnityEngine.UI.Text>().font = Resources.GetBuiltinResource<Font>("Arial.ttf");
        // Setting transform.parent keeps the world transform, so the local position, scale and
        // rotation are set afterwards. This places the label 200 units left of the start button at
        // unit scale.
        go.transform.parent = StartBtn.transform.parent;
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(300, 200);
        go.transform.name = "Text";
        go.GetComponent<UnityEngine.UI.Text>().text = "客服QQ:100000001";
        go.GetComponent<UnityEngine.UI.Text>().color = Color.white;

        go.GetComponent<UnityEngine.UI.Text>().alignment = TextAnchor.MiddleCenter;
        go.GetComponent<UnityEngine.UI.Text>().fontSize = 20;
        go.transform.localPosition = StartBtn.transform.localPosition - new Vector3(200, 0, 0);
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;
    }
}
