/*
 * Builds a short quick-menu tree with one root node, one action entry for entering full
 * programming, and one washing entry per mixer from the VMC data file. Each entry goes into
 * myProgEl at slot pIndex and its node is added under the root in that order, so slot and tree
 * position line up.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Xml.Serialization;

using galneTra.Properties;
using galneTra.Prog;

namespace galneTra.Prog {
    public partial class FormProg01 : FormWithReturnCode {

        private void BuildProgTree_Short() {
            // Both counters restart at zero, so entries fill myProgEl from slot 0.
            L0 = 0;
            pIndex = 0;

            labelProgTree.Text = TRANSLATE(eMsgProg.QuickMenu_Title);
            treeViewProg.Nodes.Add(TRANSLATE(eMsgProg.QuickMenu_Title));
            // Its display number is pIndex + 1, so this entry shows as "(1)".
            myProgEl[pIndex] = new ProgEl(0, "EnterFullProgramming",
                                          0, 0,
                                          String.Format("({0}) {1}", pIndex + 1, TRANSLATE(eMsgProg.QuickMenu_EnterFull)),
                                          "",
                                          0, 0,
                                          ProgEl.eShow.action,
                                          false,
                                          pIndex);
            treeViewProg.Nodes[L0].Nodes.Add(myProgEl[pIndex].pNode);            
            pIndex += 1;

            // With NumMixers = 2 this adds "(2)" and "(3)" in slots 1 and 2. With zero mixers only
            // the first entry exists.
            for (L1 = 0; L1 < this.getVMCDataFile().VMCGen.NumMixers; L1++) {                
                myProgEl[pIndex] = new ProgEl(0, "Washing",
                                              (byte)(L1 + 1), (byte)L1,
                                              String.Format("({0}) {1} {2}", pIndex + 1, TRANSLATE(eMsgProg.QuickMenu_WashingMixer), L1+1),
                                              "",
                                              0, 0,
                                              ProgEl.eShow.action,
                                              false,
                                              pIndex);
                // Index 0 is the same root that L0 addresses.
                treeViewProg.Nodes[0].Nodes.Add(myProgEl[pIndex].pNode);                
                pIndex += 1;
            }

            treeViewProg.ExpandAll();
            treeViewProg.Focus();
            treeViewProg.SelectedNode = treeViewProg.Nodes[0];

            // Total entries equal 1 + NumMixers.
            numTotNodes = pIndex;
        }
    }
}
