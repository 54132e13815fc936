using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RaldeZo {
    public class TabManager {
        private TabControl tc;
        /// <summary>
        /// Maps page Name to its original index. Duplicate page names make the constructor throw.
        /// </summary>
        private Dictionary<string,int> tabIndexes = new Dictionary<string, int>();

        public TabManager(TabControl tc) {
            this.tc = tc;
            for (int i = 0; i < tc.TabPages.Count; i++) {
                tabIndexes.Add(tc.TabPages[i].Name, i);
            }
        }

        public void HideTabPage(TabPage tp)
        {
            if (tc.TabPages.Contains(tp))
            {
                // As soon as a tab is removed from TabControl, the other tabs are indexed again. 
                // Therefore the first TabPage to be removed, should be the TabPage with the highest index.
                if (!tabIndexes.ContainsKey(tp.Name))
                {
                    tabIndexes.Add(tp.Name, tc.TabPages.IndexOf(tp));
                }
                tc.TabPages.Remove(tp);
            }
        }

        public void ShowTabPage(TabPage tp)
        {
            if (tc.TabPages.Contains(tp))
            {
                return;
            }

            // Reinserts at the recorded index, or appends when that index is past the current
            // count. Example: a page recorded at 3 with two pages showing goes to index 2.
            int supposedNewTabIndex = tc.TabPages.Count;

            if (tabIndexes.ContainsKey(tp.Name) &&
                tabIndexes[tp.Name] < supposedNewTabIndex)
            {
                supposedNewTabIndex = tabIndexes[tp.Name];
            }

            tc.TabPages.Insert(supposedNewTabIndex, tp);
        }
    }
}
