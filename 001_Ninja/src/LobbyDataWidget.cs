using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The lobby's data tabs: one leaderboard per tab (global top, league). LobbyView.OnTabClick, wired
/// to the tab buttons, calls TabSelector.TabSelect.
/// </summary>
public class LobbyDataWidget : MonoBehaviourEx
{
    [Serializable]
    public class Tab
    {
        public UIButton Button;
        public GameObject SelectedMark;
        public LobbyBoard Board;
        public LobbyBoard.BoardType Type;
        [NonSerialized] public bool Inited;
    }

    /// <summary>
    /// Selects the tab whose button is being clicked (UIButton.current); with no tab button
    /// clicking, the selected tab (the first at start) is shown again.
    /// </summary>
    [Serializable]
    public class Tabs
    {
        public List<Tab> Items = new List<Tab>();
        [NonSerialized] public int Selected;

        public void TabSelect()
        {
            int clicked = Items.FindIndex(t => t.Button != null && t.Button == UIButton.current);
            if (clicked >= 0)
            {
                Selected = clicked;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                Tab tab = Items[i];
                if (tab.SelectedMark != null)
                {
                    tab.SelectedMark.SetActive(i == Selected);
                }
                if (i != Selected)
                {
                    tab.Board.DeActivate();
                    continue;
                }
                if (!tab.Inited)
                {
                    tab.Inited = true;
                    tab.Board.gameObject.SetActive(true);
                    tab.Board.Init(tab.Type);
                }
                tab.Board.Activate();
            }
        }
    }

    public Tabs TabSelector = new Tabs();

    /// <summary>Hides every board until a tab is selected (after the window has its size).</summary>
    public void Init()
    {
        TabSelector.Selected = 0;
        for (int i = 0; i < TabSelector.Items.Count; i++)
        {
            TabSelector.Items[i].Inited = false;
            TabSelector.Items[i].Board.DeActivate();
        }
    }

    /// <summary>The boards let their rows and pages go (the league rows are kept for next time).</summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        for (int i = 0; i < TabSelector.Items.Count; i++)
        {
            if (TabSelector.Items[i].Inited && TabSelector.Items[i].Board != null)
            {
                TabSelector.Items[i].Board.DeInit();
            }
        }
    }
}
