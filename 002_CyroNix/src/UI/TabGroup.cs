/*
 * Keeps at most one tab active in a list. InitializeTabGroup marks the first tab as current and
 * deactivates the rest. SelectTab deactivates the current tab before activating the chosen one.
 */
using CyroNix.UI.Canvas;
using System.Collections.Generic;
using UnityEngine;

namespace CyroNix.UI
{
    public class TabGroup : MonoBehaviour
    {
        [SerializeField]
        private List<TabComponent> tabList;

        public List<TabComponent> TabList { get { return tabList; } }

        private TabComponent currActiveTab;

        /// <summary>
        /// OnValidate runs in the editor whenever inspector values change, so the tabs after the
        /// first are kept deactivated while editing.
        /// </summary>
        private void OnValidate()
        {
            InitializeTabGroup();
        }

        public void SetTabList(List<TabComponent> tabList)
        {
            this.tabList = tabList;
        }

        public void InitializeTabGroup()
        {
            if(tabList.Count > 0)
            {
                if (tabList[0] != null)
                {
                    // The first tab becomes current without ActivateTab being called; it keeps
                    // whatever look it already has.
                    currActiveTab = tabList[0];
                    
                }
                for (int i = 1; i < tabList.Count; i++)
                {
                    tabList[i].DeactivateTab();
                }
            }
        }

        public void SelectTab(int index)
        {
            if(currActiveTab != null)
            {
                currActiveTab.DeactivateTab();
            }
            // An index outside the list makes the List indexer throw after the old tab has already
            // been deactivated.
            currActiveTab = tabList[index];
            currActiveTab.ActivateTab();
        }
    }
}
